/*
 * Turns objects into strings and strings back into objects of a requested type.
 */
namespace Prinerio.Storefront.Connector.Common
{
    public interface ISerializer
    {
        string Serialize(object value);

        T Deserialize<T>(string value);
    }
}
