/*
 * Exposes the read-only list of languages that import steps work with.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common
{
    public interface ILanguageInformation
    {
        IReadOnlyCollection<string> Languages { get; }
    }
}
