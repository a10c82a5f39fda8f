/*
 * Wraps Json.NET with one static settings object, so every Serialize and Deserialize call uses the
 * same converters.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Prinerio.Storefront.Connector.Common.Catalog;

namespace Prinerio.Storefront.Connector.Common
{
    public class JsonNetSerializer : ISerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new RelationDtoConverter() }
        };

        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }

        public T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value, Settings);
        }

        /// <summary>
        /// IRelationDto is an interface that Json.NET cannot instantiate, so this converter creates
        /// a RelationDto whenever one is read, such as each item of ProductDto.Relations.
        /// </summary>
        private class RelationDtoConverter : CustomCreationConverter<IRelationDto>
        {
            public override IRelationDto Create(Type objectType)
            {
                return new RelationDto();
            }
        }
    }
}
