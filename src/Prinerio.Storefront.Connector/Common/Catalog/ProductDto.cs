/*
 * Holds one product in one language for a catalog, with its categories, variations, default
 * properties and relations as plain serializable fields.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class ProductDto
    {
        public string RecordId { get; set; }

        public string ProductName { get; set; }

        public string CategoryId { get; set; }

        public List<string> Categories { get; set; }

        public VariationDto[] Variations { get; set; }

        public PropertyDto[] DefaultProductProperties { get; set; }

        public ICollection<IRelationDto> Relations { get; set; }

        public string Language { get; set; }

        /// <summary>
        /// Listings are kept as an already serialized string; the runner's mark command reads this
        /// field from a staged file.
        /// </summary>
        public string SerializedListings { get; set; }

        public string CatalogId { get; set; }
    }
}
