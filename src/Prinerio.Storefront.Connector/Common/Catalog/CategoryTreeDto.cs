/*
 * Holds the category nodes of one staged category tree, set once when built.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class CategoryTreeDto
    {
        public CategoryTreeDto(CategoryNodeDto[] categories)
        {
            Categories = categories;
        }

        public CategoryNodeDto[] Categories { get; }
    }
}
