/*
 * Carries the store id, group and next set number that a staging run works on.
 */
namespace Prinerio.Storefront.Connector.Common
{
    public class ImportContext
    {
        public string StoreId { get; set; }

        public string Group { get; set; }

        public int NextSet { get; set; }
    }
}
