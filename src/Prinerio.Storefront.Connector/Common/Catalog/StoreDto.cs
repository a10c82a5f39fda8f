/*
 * Holds a store's display name and its record id.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class StoreDto
    {
        public string Name { get; set; }

        public string RecordId { get; set; }
    }
}
