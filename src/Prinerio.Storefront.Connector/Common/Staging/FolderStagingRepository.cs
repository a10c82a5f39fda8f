/*
 * Writes each staged document as its own JSON file under a root folder, with a path built from the
 * document's fields.
 */
using System.IO;

namespace Prinerio.Storefront.Connector.Common.Staging
{
    /// <summary>
    /// Saves each document as one file: folder/store/group/set/type/[language/]id.json
    /// </summary>
    public class FolderStagingRepository : IStagingRepository
    {
        private readonly string _folder;

        public FolderStagingRepository(string folder)
        {
            _folder = folder;
        }

        public void Save(StagingDocument document)
        {
            // A null Language becomes an empty segment, which Path.Combine skips, so documents
            // without a language sit directly in the type folder.
            var folder = Path.Combine(_folder, document.StoreId, document.Group, document.Set.ToString(), document.Type.ToString(), document.Language ?? string.Empty);
            // Creates any missing parent folders and does nothing if the folder already exists.
            Directory.CreateDirectory(folder);
            // WriteAllText overwrites an existing file, so staging the same id again replaces it.
            File.WriteAllText(Path.Combine(folder, document.Id + ".json"), document.Content);
        }
    }
}
