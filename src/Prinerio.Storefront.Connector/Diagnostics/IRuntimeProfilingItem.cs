/*
 * Marker interface with no members, used only to tag a type.
 */
namespace Prinerio.Storefront.Connector.Diagnostics
{
    public interface IRuntimeProfilingItem
    {
    }
}
