/*
 * Read-only contract for a relation name and the related product's record id.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public interface IRelationDto
    {
        string RelationName { get; }

        string RelatedProductRecordId { get; }
    }
}
