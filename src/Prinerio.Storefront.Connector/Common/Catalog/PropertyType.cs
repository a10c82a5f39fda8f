/*
 * Tags the kind of value a PropertyDto carries; None is the zero default.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public enum PropertyType
    {
        None,
        Text,
        Integer,
        Decimal,
        DateTime,
        Boolean,
        Currency,
        Image,
        TrueFalse,
        ImageUrl
    }
}
