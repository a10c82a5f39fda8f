/*
 * Settable implementation of IRelationDto, holding a relation name and a related record id.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class RelationDto : IRelationDto
    {
        public string RelationName { get; set; }

        public string RelatedProductRecordId { get; set; }
    }
}
