// Stand-in for the Dynamics Retail product property type.
namespace Microsoft.Dynamics.Retail.Channels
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
        Image
    }
}
