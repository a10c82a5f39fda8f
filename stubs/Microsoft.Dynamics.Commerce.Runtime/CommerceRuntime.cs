// Stand-in for the Dynamics Retail Commerce Runtime: it only carries the configuration and the channel.
using Microsoft.Dynamics.Commerce.Runtime.Configuration;

namespace Microsoft.Dynamics.Commerce.Runtime
{
    public class CommerceRuntime
    {
        private CommerceRuntime(CommerceRuntimeConfiguration configuration, CommercePrincipal principal)
        {
            Configuration = configuration;
            ChannelId = principal.Identity.ChannelId;
        }

        internal CommerceRuntimeConfiguration Configuration { get; }

        internal long ChannelId { get; }

        public static CommerceRuntime Create(CommerceRuntimeConfiguration configuration, CommercePrincipal principal)
        {
            return new CommerceRuntime(configuration, principal);
        }
    }

    public class CommercePrincipal
    {
        public CommercePrincipal(CommerceIdentity identity)
        {
            Identity = identity;
        }

        internal CommerceIdentity Identity { get; }
    }

    public class CommerceIdentity
    {
        /// <summary>
        /// This stub drops the roles argument and keeps only the channel id, while the runtime's
        /// identity keeps the roles for its role checks.
        /// </summary>
        public CommerceIdentity(long channelId, string[] roles)
        {
            ChannelId = channelId;
        }

        internal long ChannelId { get; }
    }
}
