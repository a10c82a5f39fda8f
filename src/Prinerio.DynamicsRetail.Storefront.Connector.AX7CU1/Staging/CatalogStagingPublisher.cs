/*
 * Turns catalog change and deletion events into serialized staging documents and saves each one
 * through the staging repository. Non-kit products and kits become one document per configured
 * language. Their images and variant images become media documents with no language. Deletion
 * requests become one document per listing identity. Every document carries the same store id,
 * group and set number, fixed at construction, and each kind uses its own key prefix and staging
 * type.
 */
namespace Prinerio.Storefront.Connector.AX7CU1.Staging
{
    using Prinerio.Storefront.Connector.AX7CU1.Staging.Extensions;
    using Prinerio.Storefront.Connector.Common;
    using Prinerio.Storefront.Connector.Common.Catalog;
    using Prinerio.Storefront.Connector.Common.Staging;
    using Prinerio.Storefront.Connector.Extensions;
    using Microsoft.Dynamics.Commerce.Runtime.DataModel;
    using Microsoft.Dynamics.Retail.Channels;
    using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CatalogStagingPublisher : ICatalogPublisher
    {
        /// <summary>
        /// Receives every document this publisher builds. Each Save call is made as soon as its
        /// document is built, with no batching.
        /// </summary>
        private readonly IStagingRepository _stagingRepository;
        private readonly ISerializer _serializer;
        /// <summary>
        /// The language list drives how many DTOs each product or kit yields: with N languages,
        /// every changed product or kit produces N documents.
        /// </summary>
        private readonly IReadOnlyCollection<string> _languages;
        private readonly string _group;
        /// <summary>
        /// Set number stamped on every staging document, unchanged for the lifetime of this
        /// instance.
        /// </summary>
        private readonly int _nextSet;
        private readonly long _storeId;
        /// <summary>
        /// Property key whose ValueString, when present for a language, replaces the product's base
        /// name in product and kit DTOs.
        /// </summary>
        private const string ProductNameKey = "ProductName";

        public CatalogStagingPublisher(
            IStagingRepository stagingRepository,
            ISerializer serializer,
            IReadOnlyCollection<string> languages,
            long storeId,
            string group,
            int nextSet)
        {
            if (stagingRepository == null)
            {
                throw new ArgumentNullException("stagingRepository");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            if (languages == null)
            {
                throw new ArgumentNullException("languages");
            }

            _stagingRepository = stagingRepository;
            _serializer = serializer;
            _languages = languages;
            _storeId = storeId;
            _group = group;
            _nextSet = nextSet;
        }

        /// <summary>
        /// Counts changed products and kits received across calls, not documents written. Deletions
        /// never add to it.
        /// </summary>
        public int ItemsPublished { get; set; }

        public void OnChangedProductsFound(
            ChangedProductsSearchResult changedProducts,
            int pageNumberInCatalog,
            long catalogId)
        {
            // Both sequences are lazy, so DTO creation and serialization only happen inside the
            // foreach loops below. Results is read again for kits, for media and for the count.
            IEnumerable<ProductDto> productSet = changedProducts.Results
                .Where(x => !x.IsKit)
                .SelectMany(product => CreateProductDtos(product, catalogId.ToString()));

            IEnumerable<ProductKitDto> productKitSet = changedProducts.Results
                .Where(x => x.IsKit)
                .SelectMany(productKit => CreateProductKitDtos(productKit, catalogId.ToString()));

            foreach (var productDto in productSet)
            {
                // With languages "en-us" and "de-de", product 5637 yields two documents. Both have
                // key p_5637 and differ only in the language passed here.
                var stagingDocument = new StagingDocument(
                    string.Format("p_{0}", productDto.RecordId),
                    _serializer.Serialize(productDto),
                    StagingType.Product,
                    _storeId.ToString(),
                    _group,
                    _nextSet,
                    productDto.Language);

                _stagingRepository.Save(stagingDocument);
            }

            foreach (var productKitDto in productKitSet)
            {
                var stagingDocument = new StagingDocument(
                    string.Format("pk_{0}", productKitDto.RecordId),
                    _serializer.Serialize(productKitDto),
                    StagingType.ProductKit,
                    _storeId.ToString(),
                    _group,
                    _nextSet,
                    productKitDto.Language);

                _stagingRepository.Save(stagingDocument);
            }

            // Media is staged for every result, kit or not, after all product and kit documents
            // are saved.
            foreach (var product in changedProducts.Results)
            {
                StageMedia(product);
            }

            ItemsPublished += changedProducts.Results.Count;
        }

        public void OnCatalogReadCompleted(long catalogId, Publisher publisher)
        {
        }

        public void OnDeleteProductsByCatalogIdRequested(Dictionary<string, List<long>> catalogs)
        {
        }

        public void OnDeleteProductsByLanguageIdRequested(Dictionary<string, List<string>> languageIds)
        {
        }

        /// <summary>
        /// Each identity yields one document keyed pd_&lt;ProductId&gt;, carrying the identity's
        /// own language rather than the configured list.
        /// </summary>
        public void OnDeleteIndividualProductsRequested(IList<ListingIdentity> ids)
        {
            foreach (var id in ids)
            {
                var deletionDto = CreateProductDeletionDto(id);
                var stagingDocument = new StagingDocument(
                    string.Format("pd_{0}", deletionDto.RecordId),
                    _serializer.Serialize(deletionDto),
                    StagingType.ProductDeletion,
                    _storeId.ToString(),
                    _group,
                    _nextSet,
                    id.LanguageId);

                _stagingRepository.Save(stagingDocument);
            }
        }

        /// <summary>
        /// The product-level image is staged under the product's record id, with a kit or product
        /// media type. Variant images are then staged under each variant's
        /// DistinctProductVariantId.
        /// </summary>
        private void StageMedia(Product product)
        {
            if (product.Image != null)
            {
                var stagingType = product.IsKit ? StagingType.ProductKitMedia : StagingType.ProductMedia;
                StageMedia(product.RecordId.ToString(), product.Image.Items, stagingType);
            }

            // Images on a variant is itself a collection of location sets. Variants with no Images
            // and null sets are skipped, and each remaining set is saved as its own document.
            foreach (var mediaSet in product.GetVariants()
                .Where(variation => variation.Images != null)
                .SelectMany(
                    variation => variation.Images,
                    (variation, locations) => new { variation, locations })
                .Where(k => k.locations != null)
                .Select(k => new { stagingKey = k.variation.DistinctProductVariantId.ToString(), locations = k.locations.Items }))
            {
                StageMedia(mediaSet.stagingKey, mediaSet.locations, StagingType.VariantMedia);
            }
        }

        /// <summary>
        /// Null locations become an empty sequence through OrEmpty, so a document with an empty
        /// Media array is still saved. URLs are de-duplicated case-insensitively on their raw,
        /// still-escaped form before conversion.
        /// </summary>
        private void StageMedia(string recordId, IEnumerable<RichMediaLocationsRichMediaLocation> locations, StagingType stagingType)
        {
            var mediaDtos = locations
               .OrEmpty()
               .Distinct(x => x.Url, StringComparer.OrdinalIgnoreCase)
               .Select(CreateMediaDto)
               .ToArray();

            var dto = new EntryMediaDto
            {
                RecordId = recordId, Media = mediaDtos
            };

            // Media documents are keyed m_<recordId> and get a null language, so one set of media
            // serves all languages.
            var stagingDocument = new StagingDocument(
                string.Format("m_{0}", recordId),
                _serializer.Serialize(dto),
                stagingType,
                _storeId.ToString(),
                _group,
                _nextSet,
                null);

            _stagingRepository.Save(stagingDocument);
        }

        private static VariationDto CreateVariationDto(ProductVariant variation, string language)
        {
            // When the variant has no properties for this language, an empty dictionary is used,
            // giving an empty property array rather than a failure.
            var properties = variation.IndexedProperties.GetValueOr(language, x => new ProductPropertyDictionary());

            return new VariationDto
            {
                DistinctProductVariantId = variation.DistinctProductVariantId.ToString(),
                ProductNumber = variation.ProductNumber,
                Color = variation.Color,
                Size = variation.Size,
                Style = variation.Style,
                Configuration = variation.Configuration,
                DefaultProductVariationProperties = properties.Values.Select(CreatePropertyDto).ToArray()
            };
        }

        /// <summary>
        /// Projects the product once per configured language. A language missing from
        /// IndexedProductProperties gets an empty dictionary, so the base ProductName and no
        /// properties are used.
        /// </summary>
        private IEnumerable<ProductDto> CreateProductDtos(Product product, string catalogId)
        {
            return _languages.Select(language => new
            {
                language,
                properties = product.IndexedProductProperties.GetValueOr(language, x => new ProductPropertyDictionary())
            }).Select(k => CreateProductDto(product, catalogId, k.properties, k.language, _serializer));
        }

        private IEnumerable<ProductKitDto> CreateProductKitDtos(Product productKit, string catalogId)
        {
            return _languages.Select(language => new
            {
                language,
                properties = productKit.IndexedProductProperties.GetValueOr(language, x => new ProductPropertyDictionary())
            }).Select(k => CreateProductKitDto(productKit, catalogId, k.properties, k.language));
        }

        /// <summary>
        /// The name comes from the language's ProductName property when one exists, even if its
        /// ValueString is empty. Otherwise it is the kit's base name.
        /// </summary>
        private ProductKitDto CreateProductKitDto(Product productKit, string catalogId, ProductPropertyDictionary properties, string language)
        {
            string productKitName = productKit.ProductName;
            var productProperty = properties.GetValueOrDefault(ProductNameKey);
            if (productProperty != null)
            {
                productKitName = productProperty.ValueString;
            }

            return new ProductKitDto
            {
                RecordId = productKit.RecordId.ToString(),
                ProductKitName = productKitName,
                CategoryId = GetValidCategoryId(productKit),
                Categories = productKit.CategoryIds.Select(x => x.ToString()).ToList(),
                ProductKitGroups = GetKitLines(productKit),
                DefaultProductKitProperties = properties.Values.Select(CreatePropertyDto).ToArray(),
                Relations = CreateRelationDtos(productKit),
                Language = language,
                ProductKitToVariationMap = productKit.ExtractVariantMap(),
                CatalogId = catalogId
            };
        }

        private List<ProductKitGroup> GetKitLines(Product productKit)
        {
            var compositionInformation = productKit.CompositionInformation;
            // A kit with no composition information, no definition or no line definitions gets an
            // empty group list rather than null.
            if (compositionInformation == null ||
                compositionInformation.KitDefinition == null ||
                compositionInformation.KitDefinition.KitLineDefinitions == null ||
                !compositionInformation.KitDefinition.KitLineDefinitions.Any())
            {
                return new List<ProductKitGroup>();
            }

            var productKitGroups = new List<ProductKitGroup>();
            // Groups are named by zero-based position. A kit with three line definitions yields
            // groups "0", "1" and "2", each listing that line's substitute product ids as strings.
            int counter = 0;
            foreach (var kitLineDefinition in compositionInformation.KitDefinition.KitLineDefinitions)
            {
                var productKitGroup = new ProductKitGroup
                                          {
                                              GroupName = counter.ToString(),
                                              RecordIds = kitLineDefinition.SubstituteProductIds.Select(x => x.ToString()).ToList()
                                          };

                productKitGroups.Add(productKitGroup);
                counter++;
            }

            return productKitGroups;
        }

        /// <summary>
        /// The method is static, so the serializer is passed in. It is used to embed the filtered
        /// listings as a string inside the DTO, which the caller then serializes again as a whole.
        /// </summary>
        private static ProductDto CreateProductDto(
            Product product,
            string catalogId,
            IDictionary<string, ProductProperty> properties,
            string language,
            ISerializer serializer)
        {
            string productName = product.ProductName;
            var productProperty = properties.GetValueOrDefault(ProductNameKey);
            if (productProperty != null)
            {
                productName = productProperty.ValueString;
            }

            // Listings are matched to the language ignoring case and culture. "EN-US" matches
            // "en-us", and a language with no listings serializes an empty sequence.
            IEnumerable<Listing> languageListings = Listing.GetListings(product)
                .Where(l => l.Locale.Equals(language, StringComparison.InvariantCultureIgnoreCase));
            string listings = serializer.Serialize(languageListings);

            return new ProductDto
            {
                RecordId = product.RecordId.ToString(),
                ProductName = productName,
                CategoryId = GetValidCategoryId(product),
                Categories = product.CategoryIds.Select(x => x.ToString()).ToList(),
                Variations = product.GetVariants()
                    .Select(variation => CreateVariationDto(variation, language))
                    .ToArray(),
                DefaultProductProperties = properties.Values.Select(CreatePropertyDto).ToArray(),
                Relations = CreateRelationDtos(product),
                Language = language,
                SerializedListings = listings,
                CatalogId = catalogId
            };
        }

        /// <summary>
        /// Relations do not depend on language, so every language's DTO repeats the same relation
        /// list.
        /// </summary>
        private static ICollection<IRelationDto> CreateRelationDtos(Product product)
        {
            return product.RelatedProducts.Select(x => new RelationDto
            {
                RelationName = x.RelationName,
                RelatedProductRecordId = x.RelatedProductRecordId.ToString()
            }).ToArray();
        }

        /// <summary>
        /// The property type is converted by enum member name, not numeric value. Enum.Parse throws
        /// ArgumentException if the connector enum lacks a member with that name.
        /// </summary>
        private static PropertyDto CreatePropertyDto(ProductProperty property)
        {
            return new PropertyDto
            {
                KeyName = property.KeyName,
                Value = property.Value,
                PropertyType = (Prinerio.Storefront.Connector.Common.Catalog.PropertyType)Enum.Parse(
                    typeof(Prinerio.Storefront.Connector.Common.Catalog.PropertyType),
                    property.PropertyType.ToString())
            };
        }

        private static ProductDeletionDto CreateProductDeletionDto(ListingIdentity id)
        {
            return new ProductDeletionDto
            {
                RecordId = id.ProductId.ToString(),
                CatalogId = id.CatalogId.ToString(),
                LanguageId = id.LanguageId
            };
        }

        private static MediaDto CreateMediaDto(RichMediaLocationsRichMediaLocation media)
        {
            // The stored URL is unescaped, so "red%20shoe.jpg" becomes "red shoe.jpg".
            return new MediaDto
            {
                AltText = media.AltText,
                Url = Uri.UnescapeDataString(media.Url)
            };
        }

        /// <summary>
        /// A non-zero PrimaryCategoryId wins. Otherwise the first of CategoryIds is used, and an
        /// empty list gives the default 0, so the result is "0". For example, primary 0 with
        /// categories 42 and 7 gives "42".
        /// </summary>
        private static string GetValidCategoryId(Product product)
        {
            var categoryId = product.PrimaryCategoryId != 0 ? product.PrimaryCategoryId : product.CategoryIds.FirstOrDefault();
            return categoryId.ToString();
        }
    }
}
