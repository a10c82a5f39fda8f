// Stand-in for the Dynamics Retail e-commerce publishing SDK: its configuration, the publishers that it
// calls and what it hands them.
using System.Collections.Generic;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;

namespace Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing
{
    public class PublishingConfiguration
    {
        public PublishingConfiguration(string storageLookupConnectionString)
        {
            StorageLookupConnectionString = storageLookupConnectionString;
        }

        internal string StorageLookupConnectionString { get; }
    }

    public interface IChannelPublisher
    {
        void OnChannelInformationAvailable(PublishingParameters parameters, bool isPublishingRequested);
    }

    public interface ICatalogPublisher
    {
        void OnChangedProductsFound(ChangedProductsSearchResult changedProducts, int pageNumberInCatalog, long catalogId);

        void OnDeleteIndividualProductsRequested(IList<ListingIdentity> ids);

        void OnCatalogReadCompleted(long catalogId, Publisher publisher);
    }

    public class PublishingParameters
    {
        public IEnumerable<Category> Categories { get; set; }
    }

    public class ChangedProductsSearchResult
    {
        public ChangedProductsSearchResult(List<Product> results)
        {
            Results = results;
        }

        public IReadOnlyCollection<Product> Results { get; }
    }
}
