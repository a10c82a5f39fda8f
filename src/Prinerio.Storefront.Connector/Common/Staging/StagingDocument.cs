/*
 * Immutable description of one staged document: its id, serialized content and type, and the
 * store, group and set it belongs to.
 */
namespace Prinerio.Storefront.Connector.Common.Staging
{
    public class StagingDocument
    {
        /// <summary>
        /// language defaults to null for documents that aren't per language, which leaves the
        /// language folder out of the path.
        /// </summary>
        public StagingDocument(string id, string content, StagingType type, string storeId, string group, int set, string language = null)
        {
            Id = id;
            Content = content;
            Type = type;
            StoreId = storeId;
            Group = group;
            Set = set;
            Language = language;
        }

        public string Id { get; }

        public string Content { get; }

        public StagingType Type { get; }

        public string StoreId { get; }

        public string Group { get; }

        public int Set { get; }

        public string Language { get; }
    }
}
