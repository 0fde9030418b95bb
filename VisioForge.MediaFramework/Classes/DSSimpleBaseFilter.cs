/*
 * Holds a DirectShow filter together with the graph it lives in, and reports errors through the
 * OnError event. Clear, which Dispose also runs, takes the filter out of its graph, releases it
 * and forgets both references.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSSimpleBaseFilter : IDisposable
    {
        public IBaseFilter Filter;

        protected IFilterGraph2 Graph;

        public string Name { get; set; }

        public event EventHandler<ErrorsEventArgs> OnError;

        protected void RaiseError(string message)
        {
            OnError?.Invoke(this, new ErrorsEventArgs(message));
        }

        public virtual void Clear()
        {
            if (Filter != null)
            {
                try
                {
                    IFilterGraph graph = Graph;
                    // When Graph was never set, the graph is taken from the filter's own info, so
                    // the filter is still removed from wherever it was added.
                    if (graph == null && Filter.QueryFilterInfo(out FilterInfo info) == 0)
                    {
                        graph = info.pGraph;
                    }

                    graph?.RemoveFilter(Filter);
                }
                catch
                {
                }

                // The release runs even when removal threw, because the empty catch swallows the
                // error.
                DSHelper.ReleaseCOM(Filter);
                Filter = null;
            }

            Graph = null;
        }

        public virtual void Dispose()
        {
            Clear();
        }
    }
}
