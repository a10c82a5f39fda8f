/*
 * Names a product record to delete from one catalog in one language.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class ProductDeletionDto
    {
        public string RecordId { get; set; }

        public string CatalogId { get; set; }

        public string LanguageId { get; set; }
    }
}
