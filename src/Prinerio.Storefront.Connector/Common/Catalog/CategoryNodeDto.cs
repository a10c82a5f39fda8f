/*
 * Holds one catalog category node with its parent link, record id and list of properties.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class CategoryNodeDto
    {
        public string Name { get; set; }

        public string ParentCategory { get; set; }

        public string RecordId { get; set; }

        public PropertyDto[] Properties { get; set; }
    }
}
