/*
 * Stages online channel data for one store. When publishing reports channel information, it writes
 * a store document, one category tree document per configured language and one media document per
 * category into the staging repository. Each document is serialized and tagged with the store id,
 * group and set number. A ChannelManager, built once from the factory's runtime for the store,
 * answers the channel lookup and the category attribute queries. The other methods only map SDK
 * types to staging DTOs, so OnChannelInformationAvailable is the one place that writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Catalog;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Extensions;
using Microsoft.Dynamics.Commerce.Runtime.Client;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing.DataMappingHelpers;
using CommerceRuntime = Microsoft.Dynamics.Commerce.Runtime.CommerceRuntime;
using Category = Microsoft.Dynamics.Commerce.Runtime.DataModel.Category;

namespace Prinerio.Storefront.Connector.AX7CU1.Staging
{
    public class ChannelStagingPublisher : IChannelPublisher
    {
        private readonly IStagingRepository _stagingRepository;
        private readonly ISerializer _serializer;
        private readonly IReadOnlyCollection<string> _languages;
        private readonly long _storeId;
        private readonly string _group;
        private readonly int _nextSet;
        /// <summary>
        /// Created in the constructor and reused for the channel lookup and for every per-category
        /// attribute query.
        /// </summary>
        private readonly ChannelManager _channelManager;

        public ChannelStagingPublisher(IStagingRepository stagingRepository, ISerializer serializer, IReadOnlyCollection<string> languages, ICommerceRuntimeFactory factory, long storeId, string group, int nextSet)
        {
            if (stagingRepository == null)
            {
                throw new ArgumentNullException(nameof(stagingRepository));
            }

            if (serializer == null)
            {
                throw new ArgumentNullException(nameof(serializer));
            }

            if (languages == null)
            {
                throw new ArgumentNullException(nameof(languages));
            }

            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            _stagingRepository = stagingRepository;
            _serializer = serializer;
            _languages = languages;
            _storeId = storeId;
            _group = group;
            _nextSet = nextSet;

            // The runtime is fetched right away, so a factory failure makes construction fail.
            // Group and nextSet are not checked and go into every staged document as given.
            var commerceRuntime = factory.GetRuntime(_storeId);
            _channelManager = ChannelManager.Create(commerceRuntime);
        }

        public void OnChannelInformationAvailable(PublishingParameters parameters, bool isPublishingRequested)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // Materialized once because the categories are read again for each language and then
            // again for media.
            var categories = parameters.Categories.ToArray();

            // The store document has no language. Its key is the store record id as text, so 42
            // becomes "42".
            var storeDto = CreateOnlineChannelDto(_channelManager.GetOnlineChannel(_storeId));
            var document = new StagingDocument("store", _serializer.Serialize(storeDto), StagingType.Store, _storeId.ToString(), _group, _nextSet);
            _stagingRepository.Save(document);

            // Every language gets the full tree with localized names. Three languages and ten
            // categories give three documents built from thirty nodes, each node with its own
            // attribute query.
            foreach (var language in _languages)
            {
                var categoryTreeDto = new CategoryTreeDto(
                    categories.Select(
                        category =>
                        CreateCategoryDto(category, language)).ToArray());
                document = new StagingDocument("categories", _serializer.Serialize(categoryTreeDto), StagingType.Catalog, _storeId.ToString(), _group, _nextSet, language);
                _stagingRepository.Save(document);
            }

            // Media documents are written once per category, regardless of language.
            foreach (var category in categories)
            {
                StageMedia(category.RecordId,
                           category.Images,
                           StagingType.Category);
            }
        }

        private CategoryNodeDto CreateCategoryDto(Category category, string language)
        {
            // Translations match the language ignoring case, so "en-US" finds "en-us". With no
            // match, the category's default Name is used.
            var localizedName = category.NameTranslations
                                .Where(t => string.Equals(t.Language, language, StringComparison.OrdinalIgnoreCase))
                                .Select(t => t.Text)
                                .FirstOrDefault();

            // Runs once for every category in every language, and its rows become the node's
            // Properties.
            var properties = _channelManager.GetChannelCategoryAttributes(QueryResultSettings.AllRecords, category.RecordId);

            return new CategoryNodeDto
            {
                Name = localizedName ?? category.Name,
                ParentCategory = ParseParentCategory(category.ParentCategory),
                RecordId = category.RecordId.ToString(),
                Properties = properties.Results.Select(CreatePropertyDto).ToArray()
            };
        }

        private string ParseParentCategory(long parentCategory)
        {
            // A parent id of 0 is staged as null, so the DTO carries no parent. Any other id, such
            // as 17, becomes "17".
            if (parentCategory.Equals(0L))
            {
                return null;
            }

            return parentCategory.ToString();
        }

        private StoreDto CreateOnlineChannelDto(OnlineChannel onlineChannel)
        {
            return new StoreDto
            {
                Name = onlineChannel.OnlineChannelName,
                RecordId = onlineChannel.RecordId.ToString()
            };
        }

        private void StageMedia(long recordId, IEnumerable<MediaLocation> locations, StagingType stagingType)
        {
            // Locations whose Uri is equal ignoring case collapse to one, so "A.jpg" and "a.jpg"
            // stage once.
            var mediaDtos =
                locations
                    .OrEmpty()
                    .Distinct(x => x.Uri, StringComparer.OrdinalIgnoreCase)
                    .Select(CreateMediaDto)
                    .ToArray();

            var entryMedia = new EntryMediaDto { RecordId = recordId.ToString(), Media = mediaDtos };
            // The key is "m_" plus the record id, so record 42 gives "m_42". The document is saved
            // even when no media remain.
            _stagingRepository.Save(new StagingDocument($"m_{recordId}", _serializer.Serialize(entryMedia), stagingType, _storeId.ToString(), _group, _nextSet));
        }

        private static MediaDto CreateMediaDto(MediaLocation media)
        {
            // Stored URLs are percent-decoded, so "a%20b.jpg" becomes "a b.jpg".
            return new MediaDto { AltText = media.AltText, Url = Uri.UnescapeDataString(media.Uri) };
        }

        private static PropertyDto CreatePropertyDto(AttributeCategory property)
        {
            return new PropertyDto
            {
                KeyName = property.KeyName,
                Value = ParsePropertyValue(property.CategoryAttributeValue),
                PropertyType = ParsePropertyType(property)
            };
        }

        /// <summary>
        /// Unwraps each known attribute value type to its raw payload for serialization. Checks run
        /// in order and stop at the first matching type.
        /// </summary>
        private static object ParsePropertyValue(AttributeValueBase value)
        {
            if (value is AttributeCurrencyValue)
            {
                return (value as AttributeCurrencyValue).CurrencyValue;
            }

            if (value is AttributeDateTimeOffsetValue)
            {
                return (value as AttributeDateTimeOffsetValue).Value;
            }

            if (value is AttributeFloatValue)
            {
                return (value as AttributeFloatValue).Value;
            }

            if (value is AttributeIntValue)
            {
                return (value as AttributeIntValue).Value;
            }

            if (value is AttributeTextValue)
            {
                return (value as AttributeTextValue).TextValue;
            }

            if (value is AttributeBooleanValue)
            {
                return (value as AttributeBooleanValue).Value;
            }

            if (value is AttributeMediaLocationValue)
            {
                return (value as AttributeMediaLocationValue).Value;
            }

            // Unknown subtypes come back as the wrapper object itself. A null value fails every is
            // check and comes back as null.
            return value;
        }

        private static PropertyType ParsePropertyType(AttributeCategory property)
        {
            // Media location attributes are mapped to ImageUrl here. Every other data type needs a
            // PropertyType member with the same name, or Enum.Parse throws ArgumentException.
            if (property.DataType == AttributeDataType.AttributeMediaLocation)
            {
                return PropertyType.ImageUrl;
            }

            return (PropertyType)Enum.Parse(typeof(PropertyType), property.DataType.ToString());
        }

        /// <summary>
        /// Required by IChannelPublisher. The empty body stages nothing and raises nothing for the
        /// attributes passed in.
        /// </summary>
        public void OnValidateProductAttributes(IEnumerable<AttributeProduct> attributes)
        {
        }
    }
}
