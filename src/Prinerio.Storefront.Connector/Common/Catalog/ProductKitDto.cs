/*
 * Holds one product kit in one language for a catalog, with its categories, groups, default
 * properties and relations as serializable fields.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class ProductKitDto
    {
        public string RecordId { get; set; }

        public string ProductKitName { get; set; }

        public string CategoryId { get; set; }

        public List<string> Categories { get; set; }

        public List<ProductKitGroup> ProductKitGroups { get; set; }

        public PropertyDto[] DefaultProductKitProperties { get; set; }

        /// <summary>
        /// Json.NET cannot create this interface on its own; JsonNetSerializer's converter supplies
        /// a RelationDto for each item it reads.
        /// </summary>
        public ICollection<IRelationDto> Relations { get; set; }

        public string Language { get; set; }

        public IDictionary<long, IEnumerable<long>> ProductKitToVariationMap { get; set; }

        public string CatalogId { get; set; }
    }
}
