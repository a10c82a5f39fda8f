/*
 * Runs the catalog part of an import against Dynamics Retail publishing. It turns the import
 * context's store id into a channel record id, builds a catalog staging publisher that writes into
 * the staging repository, and passes it to the SDK Publisher. The constructor only null-checks and
 * stores its four dependencies. Each Execute builds fresh Publisher and publisher objects, so
 * nothing carries over between runs.
 */
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Diagnostics;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;
using System;
using System.IO;

namespace Prinerio.Storefront.Connector.AX7CU1.Staging
{
    public class CatalogStagingStep : IImportStep
    {
        private readonly PublishingConfiguration _publishingConfiguration;
        private readonly IStagingRepository _stagingRepository;
        private readonly ISerializer _serializer;
        private readonly ILanguageInformation _languageInformation;

        public CatalogStagingStep(
            PublishingConfiguration publishingConfiguration,
            IStagingRepository stagingRepository,
            ISerializer serializer,
            ILanguageInformation languageInformation)
        {
            if (publishingConfiguration == null)
            {
                throw new ArgumentNullException(nameof(publishingConfiguration));
            }

            if (stagingRepository == null)
            {
                throw new ArgumentNullException(nameof(stagingRepository));
            }

            if (serializer == null)
            {
                throw new ArgumentNullException(nameof(serializer));
            }

            if (languageInformation == null)
            {
                throw new ArgumentNullException(nameof(languageInformation));
            }

            _publishingConfiguration = publishingConfiguration;
            _stagingRepository = stagingRepository;
            _serializer = serializer;
            _languageInformation = languageInformation;
        }

        public string StepName { get; set; }

        public void Execute(ImportContext context, IRuntimeProfilingItem profilingItem)
        {
            long storeId;
            // The store id arrives as text. A value such as "42" parses, while null, empty or
            // "abc" fail and stop the step before any publishing starts.
            if (!long.TryParse(context.StoreId, out storeId))
            {
                throw new InvalidDataException("StoreId has to be a long. For AX7 CU1 it should be the online channel record id");
            }

            var publisher = new Publisher(_publishingConfiguration, storeId);

            // Group and NextSet from the context are passed on unchanged, so everything this run
            // stages carries the same group and set.
            var catalogPublisher = new CatalogStagingPublisher(_stagingRepository, _serializer, _languageInformation.Languages, storeId, context.Group, context.NextSet);

            publisher.PublishCatalog(catalogPublisher);
        }
    }
}
