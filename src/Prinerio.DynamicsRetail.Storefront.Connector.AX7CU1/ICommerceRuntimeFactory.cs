/*
 * Supplies a CommerceRuntime for a given channel id.
 */
using Microsoft.Dynamics.Commerce.Runtime;

namespace Prinerio.Storefront.Connector.AX7CU1
{
    public interface ICommerceRuntimeFactory
    {
        CommerceRuntime GetRuntime(long channelId);
    }
}
