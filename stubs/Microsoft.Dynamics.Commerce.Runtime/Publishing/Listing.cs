// Stand-in for the Dynamics Retail e-commerce listings: a listing per language of a product in a catalog,
// with the publishing status that the channel database holds for it.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;

namespace Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing
{
    public class Listing
    {
        public long ProductId { get; set; }

        public long CatalogId { get; set; }

        public string Locale { get; set; }

        public string Status { get; set; }

        public string StatusMessage { get; set; }

        public static IEnumerable<Listing> GetListings(Product product)
        {
            return product.IndexedProductProperties.Keys.Select(locale =>
            {
                var status = product.ListingStatuses.FirstOrDefault(s => s.IsFor(product.RecordId, product.CatalogId, locale));
                return new Listing
                {
                    ProductId = product.RecordId,
                    CatalogId = product.CatalogId,
                    Locale = locale,
                    Status = status?.Status,
                    StatusMessage = status?.Message
                };
            });
        }

        public ListingPublishStatus CreateStatusSuccessfullyPublished()
        {
            return CreateStatus("Successful", null);
        }

        public ListingPublishStatus CreateStatusPublishInProgress()
        {
            return CreateStatus("InProgress", null);
        }

        public ListingPublishStatus CreateStatusFailedToPublish(string message)
        {
            return CreateStatus("Failed", message);
        }

        private ListingPublishStatus CreateStatus(string status, string message)
        {
            return new ListingPublishStatus { ProductId = ProductId, CatalogId = CatalogId, Locale = Locale, Status = status, Message = message };
        }
    }

    public class ListingIdentity
    {
        public long ProductId { get; set; }

        public long CatalogId { get; set; }

        public string LanguageId { get; set; }

        public string Tag { get; set; }
    }

    public class ListingPublishStatus
    {
        public long ProductId { get; set; }

        public long CatalogId { get; set; }

        public string Locale { get; set; }

        public string Status { get; set; }

        public string Message { get; set; }

        internal bool IsFor(long productId, long catalogId, string locale)
        {
            return ProductId == productId && CatalogId == catalogId && string.Equals(Locale, locale, StringComparison.OrdinalIgnoreCase);
        }
    }
}
