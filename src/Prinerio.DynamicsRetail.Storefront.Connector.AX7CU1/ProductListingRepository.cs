/*
 * Records product listing publishing state for one channel through the Retail SDK Publisher. The
 * constructor turns the configured store id into the channel record id that the Publisher is bound
 * to. StorePublishedIds reports which products were published for a catalog and language. The
 * three Mark methods each deserialize listing batches and pass them to one shared status update,
 * differing only in the status chosen. Every string id goes through the same long parse, which
 * throws InvalidDataException on bad input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prinerio.Storefront.Connector.Catalog;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Settings;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;
using Microsoft.Dynamics.Retail.Channels;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;

namespace Prinerio.Storefront.Connector.AX7CU1
{
    public class ProductListingRepository : IProductListingRepository
    {
        private readonly ISerializer _serializer;
        private readonly Publisher _publisher;

        public ProductListingRepository(PublishingConfiguration publishingConfiguration, IChannelConfiguration channelConfiguration, ISerializer serializer)
        {
            _serializer = serializer;

            if (publishingConfiguration == null)
            {
                throw new ArgumentNullException(nameof(publishingConfiguration));
            }

            if (channelConfiguration == null)
            {
                throw new ArgumentNullException(nameof(channelConfiguration));
            }

            if (serializer == null)
            {
                throw new ArgumentNullException(nameof(serializer));
            }

            // Parsing here makes a non-numeric StoreId fail at construction rather than on first
            // use.
            var channelId = ParseStoreId(channelConfiguration.StoreId);
            _publisher = new Publisher(publishingConfiguration, channelId);
        }

        public void StorePublishedIds(string catalogId, string language, IEnumerable<string> products)
        {
            // Select is lazy, so each product id and the catalog id are parsed only when the
            // Publisher enumerates the sequence. An unparsable id therefore throws inside
            // StorePublishedIds, and the catalog id is parsed once per product.
            var listingIdentities = products.Select(product => new ListingIdentity()
            {
                CatalogId = ParseCatalogId(catalogId),
                LanguageId = language,
                ProductId = ParseProductId(product),
                Tag = string.Empty
            });

            _publisher.StorePublishedIds(listingIdentities);
        }

        public void MarkListingsAsInProgress(params string[] serializedListings)
        {
            // Each argument holds one serialized Listing array, and SelectMany flattens the
            // batches. For example, two strings holding 3 and 2 listings yield 5 status records.
            var listings = serializedListings.SelectMany(x => _serializer.Deserialize<Listing[]>(x));
            UpdateListingPublishingStatus(listings, ProductListingStatus.InProgress);
        }

        public void MarkListingsAsFailed(string errorMessage, params string[] serializedListings)
        {
            var listings = serializedListings.SelectMany(x => _serializer.Deserialize<Listing[]>(x));
            UpdateListingPublishingStatus(listings, ProductListingStatus.Failed, errorMessage);
        }

        public void MarkListingsAsSuccess(params string[] serializedListings)
        {
            var listings = serializedListings.SelectMany(x => _serializer.Deserialize<Listing[]>(x));
            UpdateListingPublishingStatus(listings, ProductListingStatus.Successful);
        }

        /// <summary>
        /// The list is built eagerly, so deserialization and status creation finish before the
        /// single Publisher call. errorMessage is read only for Failed. A status outside the three
        /// cases adds no record, and the Publisher then receives an empty list.
        /// </summary>
        private void UpdateListingPublishingStatus(IEnumerable<Listing> listings, ProductListingStatus status, string errorMessage = null)
        {
            var statusToBePublished = new List<ListingPublishStatus>();
            foreach (var listing in listings)
            {
                switch (status)
                {
                    case ProductListingStatus.Successful:
                        statusToBePublished.Add(listing.CreateStatusSuccessfullyPublished());
                        break;
                    case ProductListingStatus.Failed:
                        statusToBePublished.Add(listing.CreateStatusFailedToPublish(errorMessage));
                        break;
                    case ProductListingStatus.InProgress:
                        statusToBePublished.Add(listing.CreateStatusPublishInProgress());
                        break;
                }
            }
            _publisher.UpdateListingPublishingStatus(statusToBePublished);
        }

        private long ParseStoreId(string storeId)
        {
            return Parse(storeId, "StoreId has to be a long. For AX7 CU1 it should be the online channel record id");
        }

        private long ParseProductId(string productId)
        {
            return Parse(productId, "ProductId has to be a long in AX7 CU1");
        }

        private long ParseCatalogId(string catalogId)
        {
            return Parse(catalogId, "CatalogId has to be a long in AX7 CU1");
        }

        /// <summary>
        /// long.TryParse returns false for null, non-numeric text and values outside the long
        /// range, and each of these becomes an InvalidDataException carrying the caller's message.
        /// For example, "5637144576" parses to 5637144576, while "abc" throws.
        /// </summary>
        private long Parse(string toParse, string message)
        {
            long result;
            if (!long.TryParse(toParse, out result))
            {
                throw new InvalidDataException(message);
            }
            return result;
        }
    }
}
