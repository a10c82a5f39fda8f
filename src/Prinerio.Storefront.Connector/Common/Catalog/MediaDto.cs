/*
 * One staged media item, with its URL and alternative text.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class MediaDto
    {
        public string AltText { get; set; }

        public string Url { get; set; }
    }
}
