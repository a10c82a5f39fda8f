/*
 * Builds Commerce Runtime instances from an application configuration object. The constructor runs
 * once and checks for the "commerceRuntime" section and the "StorageLookupDatabase" connection
 * string, throwing if either is missing. It then stores one CommerceRuntimeConfiguration built
 * from both of these and every named connection string. Each GetRuntime call reuses that stored
 * configuration with a principal for the requested channel.
 */
using Microsoft.Dynamics.Commerce.Runtime;
using Microsoft.Dynamics.Commerce.Runtime.Configuration;
using Microsoft.Dynamics.Commerce.Runtime.Data;
using System;
using System.Configuration;
using System.Linq;

namespace Prinerio.Storefront.Connector.AX7CU1
{
    public class CommerceRuntimeFactory : ICommerceRuntimeFactory
    {
        private const string CommerceRuntimeSectionName = "commerceRuntime";
        private const string StorageLookupConnectionStringName = "StorageLookupDatabase";

        private readonly CommerceRuntimeConfiguration _commerceRuntimeConfiguration;

        public CommerceRuntimeFactory(System.Configuration.Configuration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // The cast with "as" yields null both when the section is absent and when it has
            // another type, so both cases raise the same ArgumentException.
            var commerceRuntimeSection = configuration.GetSection(CommerceRuntimeSectionName) as CommerceRuntimeSection;
            if (commerceRuntimeSection == null)
            {
                throw new ArgumentException("Missing commerce runtime configuration section", "configuration");
            }

            var storageLookupDatabase = configuration.ConnectionStrings.ConnectionStrings[StorageLookupConnectionStringName];
            if (storageLookupDatabase == null)
            {
                throw new ArgumentException($"Missing connection string named {StorageLookupConnectionStringName}", "configuration");
            }

            // Keyed by connection string name; ToDictionary throws ArgumentException if two
            // entries share a name.
            var allConnectionStrings = configuration
                .ConnectionStrings
                .ConnectionStrings
                .Cast<ConnectionStringSettings>()
                .ToDictionary(
                    connectionStringSettings => connectionStringSettings.Name,
                    connectionStringSettings => connectionStringSettings.ConnectionString);

            _commerceRuntimeConfiguration = new CommerceRuntimeConfiguration(commerceRuntimeSection, storageLookupDatabase.ConnectionString, allConnectionStrings);
        }

        public CommerceRuntime GetRuntime(long channelId)
        {
            // The identity carries only the channel id plus an empty string array, so the
            // principal is scoped purely by channel.
            var commercePrincipal = new CommercePrincipal(new CommerceIdentity(channelId, new string[0]));
            return CommerceRuntime.Create(_commerceRuntimeConfiguration, commercePrincipal);
        }
    }
}
