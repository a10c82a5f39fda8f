// Stand-in for the Dynamics Retail channel manager: reads the online channel and the category
// attributes out of the channel database.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Dynamics.Commerce.Runtime.Data;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;

namespace Microsoft.Dynamics.Commerce.Runtime.Client
{
    public class ChannelManager
    {
        private readonly long _channelId;
        private readonly ChannelDatabase _database;

        private ChannelManager(CommerceRuntime runtime)
        {
            _channelId = runtime.ChannelId;
            _database = new ChannelDatabase(runtime.Configuration.StorageLookupConnectionString);
        }

        public static ChannelManager Create(CommerceRuntime runtime)
        {
            return new ChannelManager(runtime);
        }

        public OnlineChannel GetOnlineChannel(long channelId)
        {
            return _database.GetChannel(channelId).ToObject<OnlineChannel>();
        }

        /// <summary>
        /// This stub ignores settings and returns every attribute of the category in one result,
        /// while the runtime's method applies the paging that the settings carry.
        /// </summary>
        public PagedResult<AttributeCategory> GetChannelCategoryAttributes(QueryResultSettings settings, long categoryId)
        {
            var category = _database.Read<List<Category>>(_channelId, "Categories").Single(c => c.RecordId == categoryId);
            return new PagedResult<AttributeCategory>(category.Attributes);
        }
    }
}
