/*
 * Saves one staging document per call to Save.
 */
namespace Prinerio.Storefront.Connector.Common.Staging
{
    public interface IStagingRepository
    {
        void Save(StagingDocument document);
    }
}
