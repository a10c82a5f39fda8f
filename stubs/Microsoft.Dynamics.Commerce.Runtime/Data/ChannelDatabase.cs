// Stand-in for the Dynamics Retail channel database: one JSON file with a "Channels" array. Each channel
// holds its RecordId, OnlineChannelName, Categories, Catalogs (each with its Products), the
// PublishedListings and the ListingStatuses.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Dynamics.Commerce.Runtime.Data
{
    public class ChannelDatabase
    {
        private readonly string _path;
        private readonly JObject _database;

        public ChannelDatabase(string path)
        {
            _path = path;
            using (var reader = new JsonTextReader(File.OpenText(path)) { DateParseHandling = DateParseHandling.None })
            {
                _database = JObject.Load(reader);
            }
        }

        public JObject GetChannel(long channelId)
        {
            var channel = _database["Channels"].Children<JObject>().FirstOrDefault(c => (long)c["RecordId"] == channelId);
            if (channel == null)
            {
                throw new InvalidOperationException($"The channel database {_path} holds no channel {channelId}");
            }

            return channel;
        }

        public T Read<T>(long channelId, string name) where T : new()
        {
            var value = GetChannel(channelId)[name];
            return value == null ? new T() : value.ToObject<T>();
        }

        public void Write(long channelId, string name, object value)
        {
            GetChannel(channelId)[name] = JToken.FromObject(value);
            File.WriteAllText(_path, _database.ToString());
        }
    }
}
