// Stand-in for the Dynamics Retail product data model, read out of the channel database.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Dynamics.Retail.Channels;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;
using Newtonsoft.Json;

namespace Microsoft.Dynamics.Commerce.Runtime.DataModel
{
    public class Product
    {
        public long RecordId { get; set; }

        public string ProductName { get; set; }

        public bool IsKit
        {
            get { return CompositionInformation?.KitDefinition != null; }
        }

        public long PrimaryCategoryId { get; set; }

        public List<long> CategoryIds { get; set; } = new List<long>();

        public RichMediaLocations Image { get; set; }

        public Dictionary<string, ProductPropertyDictionary> IndexedProductProperties { get; set; } = new Dictionary<string, ProductPropertyDictionary>();

        public ProductCompositionInformation CompositionInformation { get; set; }

        public List<RelatedProduct> RelatedProducts { get; set; } = new List<RelatedProduct>();

        [JsonProperty]
        internal List<ProductVariant> Variants { get; set; } = new List<ProductVariant>();

        /// <summary>
        /// CatalogId and ListingStatuses exist only in this stub, and the runtime's product carries
        /// neither of them. This stub's publisher sets both on each product it reads, and
        /// Listing.GetListings uses them to find the stored status of each listing.
        /// </summary>
        internal long CatalogId { get; set; }

        internal List<ListingPublishStatus> ListingStatuses { get; set; } = new List<ListingPublishStatus>();

        public IEnumerable<ProductVariant> GetVariants()
        {
            return Variants;
        }
    }

    public class ProductVariant
    {
        public long DistinctProductVariantId { get; set; }

        public string ProductNumber { get; set; }

        public string Color { get; set; }

        public string Size { get; set; }

        public string Style { get; set; }

        public string Configuration { get; set; }

        public List<RichMediaLocations> Images { get; set; }

        public Dictionary<string, ProductPropertyDictionary> IndexedProperties { get; set; } = new Dictionary<string, ProductPropertyDictionary>();
    }

    public class ProductPropertyDictionary : Dictionary<string, ProductProperty>
    {
    }

    public class ProductProperty
    {
        public string KeyName { get; set; }

        public object Value { get; set; }

        public string ValueString
        {
            get { return Convert.ToString(Value, CultureInfo.InvariantCulture); }
        }

        public PropertyType PropertyType { get; set; }
    }

    public class RichMediaLocations
    {
        public RichMediaLocationsRichMediaLocation[] Items { get; set; }
    }

    public class RichMediaLocationsRichMediaLocation
    {
        public string Url { get; set; }

        public string AltText { get; set; }
    }

    public class RelatedProduct
    {
        public string RelationName { get; set; }

        public long RelatedProductRecordId { get; set; }
    }

    public class ProductCompositionInformation
    {
        public KitDefinition KitDefinition { get; set; }
    }

    public class KitDefinition
    {
        public List<KitLineDefinition> KitLineDefinitions { get; set; }

        public List<KitVariantContent> KitVariantToComponentMap { get; set; }
    }

    public class KitLineDefinition
    {
        public List<long> SubstituteProductIds { get; set; }
    }

    public class KitVariantContent
    {
        public long KitVariantId { get; set; }

        public List<KitComponentKey> KitComponentKeyList { get; set; }
    }

    public class KitComponentKey
    {
        public long DistinctProductId { get; set; }
    }
}
