// Stand-in for the Dynamics Retail Commerce Runtime configuration: the channel database is the
// JSON file that the storage lookup connection string names.
using System.Collections.Generic;
using System.Configuration;

namespace Microsoft.Dynamics.Commerce.Runtime.Configuration
{
    public class CommerceRuntimeSection : ConfigurationSection
    {
    }

    public class CommerceRuntimeConfiguration
    {
        public CommerceRuntimeConfiguration(CommerceRuntimeSection section, string storageLookupConnectionString, IDictionary<string, string> connectionStrings)
        {
            StorageLookupConnectionString = storageLookupConnectionString;
        }

        internal string StorageLookupConnectionString { get; }
    }
}
