/*
 * Holds a fixed list of languages taken from any sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Prinerio.Storefront.Connector.Common
{
    public class LanguageInformation : ILanguageInformation
    {
        public LanguageInformation(IEnumerable<string> languages)
        {
            // ToArray copies the input once, so later changes to the source do not show through,
            // and a lazy sequence is enumerated only here.
            Languages = languages.ToArray();
        }

        public IReadOnlyCollection<string> Languages { get; }
    }
}
