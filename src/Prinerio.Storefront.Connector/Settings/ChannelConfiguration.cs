/*
 * Carries the store id of the channel being worked on; the runner reads it from the StoreId
 * setting.
 */
namespace Prinerio.Storefront.Connector.Settings
{
    public class ChannelConfiguration : IChannelConfiguration
    {
        public ChannelConfiguration(string storeId)
        {
            StoreId = storeId;
        }

        public string StoreId { get; }
    }
}
