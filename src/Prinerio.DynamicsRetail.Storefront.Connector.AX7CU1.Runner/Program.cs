/*
 * Runs one console command against a Dynamics Retail store: it stages channel and catalog data
 * into a folder, stores published product ids, or marks a staged product document's listings with
 * a status. Main opens the exe configuration and hands it to Run. Run builds the shared runtime
 * factory, publishing configuration, serializer and store-scoped channel configuration before it
 * reads the command. A missing StoreId setting or StorageLookupDatabase connection string
 * therefore exits with 1, even for a bad command line. The exit codes are 0 on success, 2 for
 * usage and 1 for any exception.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;
using Prinerio.Storefront.Connector.AX7CU1.Staging;
using Prinerio.Storefront.Connector.Catalog;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Catalog;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Settings;

namespace Prinerio.Storefront.Connector.AX7CU1
{
    public static class Program
    {
        private const string Usage =
            "usage: stage <group> <set>\n" +
            "       published <catalogId> <language> <productId>...\n" +
            "       mark <Successful|InProgress|Failed> <staged product document> [error message]";

        public static int Main(string[] args)
        {
            return Run(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), args);
        }

        /// <summary>
        /// Takes the configuration as a parameter, so any Configuration object can drive it, not
        /// only the exe's own.
        /// </summary>
        public static int Run(System.Configuration.Configuration configuration, string[] args)
        {
            try
            {
                var factory = new CommerceRuntimeFactory(configuration);
                var settings = configuration.AppSettings.Settings;
                var publishingConfiguration = new PublishingConfiguration(configuration.ConnectionStrings.ConnectionStrings["StorageLookupDatabase"].ConnectionString);
                var serializer = new JsonNetSerializer();
                var channelConfiguration = new ChannelConfiguration(settings["StoreId"].Value);
                var command = args.FirstOrDefault();
                ProductListingStatus status;

                // Needs exactly three arguments. For example, "stage weekly 5" gives Group
                // "weekly" and NextSet 5; a non-numeric set makes int.Parse throw, which exits
                // with 1.
                if (command == "stage" && args.Length == 3)
                {
                    var stagingRepository = new FolderStagingRepository(settings["StagingFolder"].Value);
                    // The split does no trimming, so "en-us, de-de" yields a second language of "
                    // de-de" with a leading space.
                    var languageInformation = new LanguageInformation(settings["Languages"].Value.Split(','));
                    var context = new ImportContext { StoreId = channelConfiguration.StoreId, Group = args[1], NextSet = int.Parse(args[2]) };
                    // Both steps share one context and get a null profiling item; the channel step
                    // runs first.
                    new ChannelStagingStep(publishingConfiguration, stagingRepository, serializer, languageInformation, factory).Execute(context, null);
                    new CatalogStagingStep(publishingConfiguration, stagingRepository, serializer, languageInformation).Execute(context, null);
                    Console.WriteLine($"Staged store {context.StoreId}, group {context.Group}, set {context.NextSet} into {Path.GetFullPath(settings["StagingFolder"].Value)}");
                }
                else if (command == "published" && args.Length >= 4)
                {
                    IProductListingRepository listingRepository = new ProductListingRepository(publishingConfiguration, channelConfiguration, serializer);
                    listingRepository.StorePublishedIds(args[1], args[2], args.Skip(3));
                    // The count is args.Length minus 3: "published 42 en-us 7 8" reports 2.
                    Console.WriteLine($"Stored {args.Length - 3} published product(s) of catalog {args[1]} in {args[2]}");
                }
                else if (command == "mark" && args.Length >= 3 && Enum.TryParse(args[1], out status))
                {
                    IProductListingRepository listingRepository = new ProductListingRepository(publishingConfiguration, channelConfiguration, serializer);
                    // Only the SerializedListings string of the staged product file is used, and
                    // it is passed to the repository as is.
                    var listings = serializer.Deserialize<ProductDto>(File.ReadAllText(args[2])).SerializedListings;
                    switch (status)
                    {
                        case ProductListingStatus.Successful:
                            listingRepository.MarkListingsAsSuccess(listings);
                            break;
                        case ProductListingStatus.InProgress:
                            listingRepository.MarkListingsAsInProgress(listings);
                            break;
                        case ProductListingStatus.Failed:
                            // The error message is the optional fourth argument;
                            // ElementAtOrDefault gives null when it is absent.
                            listingRepository.MarkListingsAsFailed(args.ElementAtOrDefault(3), listings);
                            break;
                    }

                    Console.WriteLine($"Marked the listings of {args[2]} as {status}");
                }
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }

                return 0;
            }
            catch (Exception exception)
            {
                // Only the message is printed, without the stack trace.
                Console.Error.WriteLine(exception.Message);
                return 1;
            }
        }
    }
}
