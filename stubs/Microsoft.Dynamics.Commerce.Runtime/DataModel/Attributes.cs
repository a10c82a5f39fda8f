// Stand-in for the Dynamics Retail attribute data model: a category attribute is stored in the channel
// database with its KeyName, DataType and Value, and read as the Attribute*Value of its data type.
using System;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing.DataMappingHelpers;
using Newtonsoft.Json;

namespace Microsoft.Dynamics.Commerce.Runtime.DataModel
{
    public enum AttributeDataType
    {
        None,
        Currency,
        DateTime,
        Decimal,
        Integer,
        Text,
        TrueFalse,
        AttributeMediaLocation
    }

    public class AttributeCategory
    {
        public string KeyName { get; set; }

        public AttributeDataType DataType { get; set; }

        [JsonProperty]
        internal object Value { get; set; }

        public AttributeValueBase CategoryAttributeValue
        {
            get { return AttributeValueMapping.ToAttributeValue(DataType, Value); }
        }
    }

    /// <summary>
    /// This stub declares no members, unlike the runtime's product attribute type, which carries
    /// the attribute's data.
    /// </summary>
    public class AttributeProduct
    {
    }

    public abstract class AttributeValueBase
    {
    }

    public class AttributeCurrencyValue : AttributeValueBase
    {
        public decimal CurrencyValue { get; set; }
    }

    public class AttributeDateTimeOffsetValue : AttributeValueBase
    {
        public DateTimeOffset Value { get; set; }
    }

    public class AttributeFloatValue : AttributeValueBase
    {
        public decimal Value { get; set; }
    }

    public class AttributeIntValue : AttributeValueBase
    {
        public int Value { get; set; }
    }

    public class AttributeTextValue : AttributeValueBase
    {
        public string TextValue { get; set; }
    }

    public class AttributeBooleanValue : AttributeValueBase
    {
        public bool Value { get; set; }
    }

    public class AttributeMediaLocationValue : AttributeValueBase
    {
        public string Value { get; set; }
    }
}
