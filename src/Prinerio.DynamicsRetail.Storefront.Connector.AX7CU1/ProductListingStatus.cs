/*
 * Three outcomes for a product listing: succeeded, failed, or still running.
 */
namespace Prinerio.Storefront.Connector.AX7CU1
{
    public enum ProductListingStatus
    {
        Successful,
        Failed,
        InProgress
    }
}
