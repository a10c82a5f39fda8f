// Stand-in for the Dynamics Retail e-commerce publisher: hands the channel's categories and each catalog's
// products and deletions to the connector's publishers, and stores the published listings and their
// publishing status, all in the channel database.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Dynamics.Commerce.Runtime.Data;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;

namespace Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing
{
    public class Publisher
    {
        private const string PublishedListings = "PublishedListings";
        private const string ListingStatuses = "ListingStatuses";

        private readonly PublishingConfiguration _configuration;
        private readonly long _channelId;

        public Publisher(PublishingConfiguration configuration, long channelId)
        {
            _configuration = configuration;
            _channelId = channelId;
        }

        public void PublishChannel(IChannelPublisher channelPublisher)
        {
            var categories = Open().Read<List<Category>>(_channelId, "Categories");
            channelPublisher.OnChannelInformationAvailable(new PublishingParameters { Categories = categories }, true);
        }

        public void PublishCatalog(ICatalogPublisher catalogPublisher)
        {
            var database = Open();
            var published = database.Read<List<ListingIdentity>>(_channelId, PublishedListings);
            var statuses = database.Read<List<ListingPublishStatus>>(_channelId, ListingStatuses);
            foreach (var catalog in database.Read<List<ChannelCatalog>>(_channelId, "Catalogs"))
            {
                foreach (var product in catalog.Products)
                {
                    product.CatalogId = catalog.RecordId;
                    product.ListingStatuses = statuses;
                }

                // This stub hands over every product in the catalog as changed, always as page 1.
                // The runtime's publisher hands over only products changed since its last run,
                // page by page.
                catalogPublisher.OnChangedProductsFound(new ChangedProductsSearchResult(catalog.Products), 1, catalog.RecordId);

                var deletions = published
                    .Where(id => id.CatalogId == catalog.RecordId && catalog.Products.All(product => product.RecordId != id.ProductId))
                    .ToList();
                if (deletions.Any())
                {
                    catalogPublisher.OnDeleteIndividualProductsRequested(deletions);
                }

                catalogPublisher.OnCatalogReadCompleted(catalog.RecordId, this);
            }
        }

        public void StorePublishedIds(IEnumerable<ListingIdentity> ids)
        {
            var database = Open();
            var published = database.Read<List<ListingIdentity>>(_channelId, PublishedListings);
            foreach (var id in ids)
            {
                if (!published.Any(p => p.ProductId == id.ProductId && p.CatalogId == id.CatalogId && string.Equals(p.LanguageId, id.LanguageId, StringComparison.OrdinalIgnoreCase)))
                {
                    published.Add(id);
                }
            }

            database.Write(_channelId, PublishedListings, published);
        }

        public void UpdateListingPublishingStatus(IEnumerable<ListingPublishStatus> statuses)
        {
            var database = Open();
            var stored = database.Read<List<ListingPublishStatus>>(_channelId, ListingStatuses);
            foreach (var status in statuses)
            {
                stored.RemoveAll(s => s.IsFor(status.ProductId, status.CatalogId, status.Locale));
                stored.Add(status);
            }

            database.Write(_channelId, ListingStatuses, stored);
        }

        private ChannelDatabase Open()
        {
            return new ChannelDatabase(_configuration.StorageLookupConnectionString);
        }

        private class ChannelCatalog
        {
            public long RecordId { get; set; }

            public List<Product> Products { get; set; } = new List<Product>();
        }
    }
}
