/*
 * Kinds of staged documents; FolderStagingRepository uses each member's name as a folder name.
 */
namespace Prinerio.Storefront.Connector.Common.Staging
{
    public enum StagingType
    {
        Product,
        ProductKit,
        ProductDeletion,
        ProductMedia,
        ProductKitMedia,
        VariantMedia,
        Store,
        Catalog,
        Category
    }
}
