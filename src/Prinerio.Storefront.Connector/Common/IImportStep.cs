/*
 * Contract for a named import step that runs against a shared ImportContext; the runner passes
 * null for the profiling item.
 */
using Prinerio.Storefront.Connector.Diagnostics;

namespace Prinerio.Storefront.Connector.Common
{
    public interface IImportStep
    {
        string StepName { get; }

        void Execute(ImportContext context, IRuntimeProfilingItem profilingItem);
    }
}
