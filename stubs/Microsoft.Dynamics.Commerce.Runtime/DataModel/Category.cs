// Stand-in for the Dynamics Retail channel data model: the online channel, its categories, read out of
// the channel database, and the paged results.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Microsoft.Dynamics.Commerce.Runtime.DataModel
{
    public class OnlineChannel
    {
        public long RecordId { get; set; }

        public string OnlineChannelName { get; set; }
    }

    public class Category
    {
        public long RecordId { get; set; }

        public string Name { get; set; }

        public long ParentCategory { get; set; }

        public List<TextValueTranslation> NameTranslations { get; set; } = new List<TextValueTranslation>();

        public List<MediaLocation> Images { get; set; }

        [JsonProperty]
        internal List<AttributeCategory> Attributes { get; set; } = new List<AttributeCategory>();
    }

    public class TextValueTranslation
    {
        public string Language { get; set; }

        public string Text { get; set; }
    }

    public class MediaLocation
    {
        public string Uri { get; set; }

        public string AltText { get; set; }
    }

    /// <summary>
    /// This stub's settings carry no paging or sorting, unlike the runtime's, so AllRecords only
    /// marks the argument here.
    /// </summary>
    public class QueryResultSettings
    {
        public static readonly QueryResultSettings AllRecords = new QueryResultSettings();
    }

    public class PagedResult<T>
    {
        public PagedResult(IEnumerable<T> results)
        {
            Results = results;
        }

        public IEnumerable<T> Results { get; }
    }
}
