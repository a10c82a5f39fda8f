// Stand-in for the Dynamics Retail publishing SDK's data mapping: turns a stored attribute value into
// the Attribute*Value of its data type.
using System;
using System.Globalization;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;

namespace Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing.DataMappingHelpers
{
    public static class AttributeValueMapping
    {
        public static AttributeValueBase ToAttributeValue(AttributeDataType dataType, object value)
        {
            var culture = CultureInfo.InvariantCulture;
            switch (dataType)
            {
                case AttributeDataType.Currency:
                    return new AttributeCurrencyValue { CurrencyValue = Convert.ToDecimal(value, culture) };
                case AttributeDataType.DateTime:
                    return new AttributeDateTimeOffsetValue { Value = DateTimeOffset.Parse(Convert.ToString(value, culture), culture) };
                case AttributeDataType.Decimal:
                    return new AttributeFloatValue { Value = Convert.ToDecimal(value, culture) };
                case AttributeDataType.Integer:
                    return new AttributeIntValue { Value = Convert.ToInt32(value, culture) };
                case AttributeDataType.Text:
                    return new AttributeTextValue { TextValue = Convert.ToString(value, culture) };
                case AttributeDataType.TrueFalse:
                    return new AttributeBooleanValue { Value = Convert.ToBoolean(value, culture) };
                case AttributeDataType.AttributeMediaLocation:
                    return new AttributeMediaLocationValue { Value = Convert.ToString(value, culture) };
                default:
                    return null;
            }
        }
    }
}
