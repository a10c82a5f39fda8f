/*
 * Pairs a record id with the media staged for that record.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class EntryMediaDto
    {
        public string RecordId { get; set; }

        public MediaDto[] Media { get; set; }
    }
}
