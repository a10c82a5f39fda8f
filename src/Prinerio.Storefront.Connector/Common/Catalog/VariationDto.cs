/*
 * One product variant, with its number, its color, size, style and configuration as strings, and
 * its own default properties.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class VariationDto
    {
        public string DistinctProductVariantId { get; set; }

        public string ProductNumber { get; set; }

        public string Color { get; set; }

        public string Size { get; set; }

        public string Style { get; set; }

        public string Configuration { get; set; }

        public PropertyDto[] DefaultProductVariationProperties { get; set; }
    }
}
