/*
 * One named property whose untyped value is described by a PropertyType tag.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class PropertyDto
    {
        public string KeyName { get; set; }

        public object Value { get; set; }

        public PropertyType PropertyType { get; set; }
    }
}
