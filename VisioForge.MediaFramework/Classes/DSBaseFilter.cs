/*
 * Base for filters that are created from a class ID or a device and added to a DirectShow graph,
 * with helpers to find pins and connect an upstream output to this filter's inputs. Init clears
 * any previous filter, creates the new one and adds it under Name. Subclasses either preset
 * ClassID and use Init(graph), or override Init. The indexed pin getters take 1-based indexes.
 * Connect releases the input pin it is given on every path, while the upstream pin stays with the
 * caller.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSBaseFilter : DSSimpleBaseFilter
    {
        /// <summary>
        /// Subclasses such as DSInfTee set this in their constructor so that Init(graph) knows what
        /// to create.
        /// </summary>
        protected Guid ClassID = Guid.Empty;

        public bool Created => Filter != null;

        public bool IsConnected => DSHelper.IsConnected(Filter, PinDirection.Input);

        public virtual bool Init(IFilterGraph2 graph)
        {
            return Init(graph, ClassID);
        }

        public virtual bool Init(IFilterGraph2 graph, Guid clsid)
        {
            Clear();
            // Stored so that a later Init(graph) recreates the same class.
            ClassID = clsid;
            Graph = graph;
            Filter = DSHelper.CreateFilter(clsid) as IBaseFilter;
            if (Filter == null)
            {
                RaiseError("Unable to create filter " + (Name ?? clsid.ToString()));
                return false;
            }

            return AddToGraph(graph);
        }

        public bool InitCLSID(IFilterGraph2 graph, Guid clsid)
        {
            return Init(graph, clsid);
        }

        public virtual bool InitIntf()
        {
            return Filter != null;
        }

        protected bool AddToGraph(IFilterGraph2 graph)
        {
            // Graph is recorded even when adding the filter fails.
            Graph = graph;
            if (graph == null || Filter == null)
            {
                return false;
            }

            int hr = graph.AddFilter(Filter, Name ?? string.Empty);
            if (hr < 0)
            {
                RaiseError("Unable to add filter " + Name + ": " + DsError.GetErrorText(hr));
                return false;
            }

            return true;
        }

        public virtual int ConnectIn(IFilterGraph2 graph, IPin upstreamOut)
        {
            IPin pin = DSHelper.GetFreePin(Filter, PinDirection.Input);
            return Connect(graph, upstreamOut, pin);
        }

        public virtual int ConnectInX(IFilterGraph2 graph, int inputIndex, IPin upstreamOut)
        {
            // inputIndex is 1-based, so 1 selects pin 0.
            return Connect(graph, upstreamOut, DSHelper.GetPin(Filter, PinDirection.Input, inputIndex - 1));
        }

        protected int Connect(IFilterGraph2 graph, IPin upstreamOut, IPin input)
        {
            if (graph == null || upstreamOut == null || input == null)
            {
                DSHelper.ReleaseCOM(input);
                RaiseError("Unable to connect " + Name + ": pin not found");
                // Returns -1 rather than a graph HRESULT, so callers should test for hr < 0.
                return -1;
            }

            int hr = graph.Connect(upstreamOut, input);
            DSHelper.ReleaseCOM(input);
            if (hr < 0)
            {
                RaiseError("Unable to connect " + Name + ": " + DsError.GetErrorText(hr));
            }

            return hr;
        }

        public void GetOut(out IPin pin)
        {
            pin = DSHelper.GetPin(Filter, PinDirection.Output, 0);
        }

        public void GetOutPin(int index, out IPin pin)
        {
            pin = DSHelper.GetPin(Filter, PinDirection.Output, index - 1);
        }

        public void GetInPin(int index, out IPin pin)
        {
            pin = DSHelper.GetPin(Filter, PinDirection.Input, index - 1);
        }

        public void FindOutput(out IPin pin)
        {
            // Prefers an unconnected output and falls back to the first output even if that one is
            // connected.
            pin = DSHelper.GetFreePin(Filter, PinDirection.Output) ?? DSHelper.GetPin(Filter, PinDirection.Output, 0);
        }

        public IPin GetFreePinByMediaType(PinDirection dir, Guid majorType)
        {
            return DSHelper.GetFreePinWithMediaType(Filter, dir, majorType);
        }

        public bool CheckConnection(IFilterGraph2 graph)
        {
            return Filter != null && DSHelper.IsConnected(Filter, PinDirection.Input) && DSHelper.IsConnected(Filter, PinDirection.Output);
        }
    }
}
