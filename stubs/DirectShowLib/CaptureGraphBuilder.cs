// Stands in for the DirectShow Capture Graph Builder 2 (qcap.dll): finds pins and interfaces, renders streams through the
// filters it is given, adds upstream crossbar/tuner filters of WDM devices and creates AVI mux + file writer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DirectShowLib.StandIn;

namespace DirectShowLib
{
    public interface IUpstreamProvider
    {
        void AddUpstream(IFilterGraph2 graph);
    }

    [Guid("BF87B6E1-8C27-11d0-B3F0-00AA003761C5")]
    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        private IGraphBuilder graph;

        public int SetFiltergraph(IGraphBuilder pfg)
        {
            graph = pfg;
            return 0;
        }

        public int SetOutputFileName(Guid pType, string lpstrFile, out IBaseFilter ppbf, out IFileSinkFilter ppSink)
        {
            var g = graph ?? (graph = new FilterGraph());
            ppbf = null;
            ppSink = null;
            if (pType == MediaSubType.Asf)
            {
                var asf = new WMAsfWriter();
                g.AddFilter(asf, "WM ASF Writer");
                asf.SetFileName(lpstrFile, null);
                ppbf = asf;
                ppSink = asf;
                return 0;
            }

            var mux = (pType == MediaSubType.Avi ? new AviDest() : ComRegistry.CreateInstance(pType)) as IBaseFilter;
            if (mux == null)
            {
                return HResult.E_INVALIDARG;
            }

            var writer = new FileWriter();
            g.AddFilter(mux, pType == MediaSubType.Avi ? "AVI Mux" : null);
            g.AddFilter(writer, "File writer");
            writer.SetFileName(lpstrFile, null);
            int hr = g.ConnectDirect(DsFindPin.ByDirection(mux, PinDirection.Output, 0), writer.Input, null);
            ppbf = mux;
            ppSink = writer;
            return hr;
        }

        /// <summary>
        /// Interfaces are found by comparing riid with the GUIDs of the interfaces that the
        /// object's managed class implements. The real Capture Graph Builder asks the object
        /// through COM QueryInterface instead.
        /// </summary>
        private static bool HasInterface(object o, Guid riid) => o != null && o.GetType().GetInterfaces().Any(i => i.GUID == riid);

        private static IBaseFilter Neighbour(IPin pin)
        {
            return pin.ConnectedTo(out var other) == 0 && other.QueryPinInfo(out var info) == 0 ? info.filter : null;
        }

        private static IEnumerable<IBaseFilter> Walk(IBaseFilter start, PinDirection dir)
        {
            var seen = new HashSet<IBaseFilter> { start };
            var queue = new Queue<IBaseFilter>();
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                foreach (var pin in DsFindPin.Pins(queue.Dequeue()))
                {
                    var n = pin.QueryDirection(out var d) == 0 && d == dir ? Neighbour(pin) : null;
                    if (n != null && seen.Add(n))
                    {
                        queue.Enqueue(n);
                        yield return n;
                    }
                }
            }
        }

        private static bool PinMatches(IPin pin, Guid category, Guid type)
        {
            return (category == Guid.Empty || DsUtils.GetPinCategory(pin) == category)
                && (type == Guid.Empty || DsUtils.PinMajorTypes(pin).Contains(type));
        }

        private void AddUpstream(IBaseFilter filter)
        {
            var provider = filter as IUpstreamProvider;
            var g = filter.QueryFilterInfo(out var info) == 0 ? info.pGraph as IFilterGraph2 : null;
            if (provider != null && g != null)
            {
                provider.AddUpstream(g);
            }
        }

        public int FindInterface(DsGuid pCategory, DsGuid pType, IBaseFilter pbf, Guid riid, out object ppint)
        {
            ppint = null;
            if (pbf == null)
            {
                return HResult.E_POINTER;
            }

            Guid cat = pCategory, type = pType;
            // Upstream filters are added only for filters that implement IUpstreamProvider. The
            // real builder finds and adds a WDM capture device's crossbar and tuner filters by
            // itself.
            AddUpstream(pbf);
            bool up = cat == FindDirection.UpstreamOnly, down = cat == FindDirection.DownstreamOnly;
            var candidates = new List<object>();
            if (up || down)
            {
                foreach (var f in Walk(pbf, up ? PinDirection.Input : PinDirection.Output))
                {
                    candidates.Add(f);
                    candidates.AddRange(DsFindPin.Pins(f));
                }
            }
            else
            {
                var pins = DsFindPin.Pins(pbf).Where(p => PinMatches(p, cat, type)).Cast<object>().ToList();
                candidates.AddRange(cat != Guid.Empty ? pins : new List<object>());
                candidates.Add(pbf);
                candidates.AddRange(cat == Guid.Empty ? pins : new List<object>());
                foreach (var f in Walk(pbf, PinDirection.Input).Concat(Walk(pbf, PinDirection.Output)))
                {
                    candidates.Add(f);
                    candidates.AddRange(DsFindPin.Pins(f));
                }
            }

            ppint = candidates.FirstOrDefault(o => HasInterface(o, riid));
            return ppint != null ? 0 : HResult.E_NOINTERFACE;
        }
    }
}
