/*
 * Runs the channel part of an import. It parses the import context's store id as a channel record
 * id, builds a ChannelStagingPublisher with the repository, serializer, language list and runtime
 * factory, and hands it to Publisher.PublishChannel. The publisher's OnChannelInformationAvailable
 * callback is where the store, category tree and media documents get written. Dependencies are
 * null-checked once in the constructor, and each Execute creates new Publisher and publisher
 * objects.
 */
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Catalog;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Diagnostics;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;
using System;
using System.IO;

namespace Prinerio.Storefront.Connector.AX7CU1.Staging
{
    public class ChannelStagingStep : IImportStep
    {
        private readonly PublishingConfiguration _publishingConfiguration;
        private readonly IStagingRepository _stagingRepository;
        private readonly ISerializer _serializer;
        private readonly ILanguageInformation _languageInformation;
        /// <summary>
        /// Passed through to each publisher, which asks it for a runtime for the parsed store id.
        /// </summary>
        private readonly ICommerceRuntimeFactory _factory;

        public ChannelStagingStep(
            PublishingConfiguration publishingConfiguration,
            IStagingRepository stagingRepository,
            ISerializer serializer,
            ILanguageInformation languageInformation,
            ICommerceRuntimeFactory factory)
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

            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            _publishingConfiguration = publishingConfiguration;
            _stagingRepository = stagingRepository;
            _serializer = serializer;
            _languageInformation = languageInformation;
            _factory = factory;
        }

        public string StepName { get; set; }

        public void Execute(ImportContext context, IRuntimeProfilingItem profilingItem)
        {
            long storeId;
            // An id such as "42" parses. A null, blank or non-numeric id throws
            // InvalidDataException before any runtime or publisher is created.
            if (!long.TryParse(context.StoreId, out storeId))
            {
                throw new InvalidDataException("StoreId has to be a long. For AX7 CU1 it should be the online channel record id");
            }

            var publisher = new Publisher(_publishingConfiguration, storeId);

            // The publisher's constructor calls the factory for this store id at once, so a
            // runtime failure surfaces here rather than inside PublishChannel.
            var channelPublisher = new ChannelStagingPublisher(_stagingRepository, _serializer, _languageInformation.Languages, _factory, storeId, context.Group, context.NextSet);

            publisher.PublishChannel(channelPublisher);
        }
    }
}
