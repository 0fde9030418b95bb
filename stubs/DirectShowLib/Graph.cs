// Stands in for the DirectShow Filter Graph Manager (quartz.dll) and the Capture Graph Builder 2 (qcap.dll).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using DirectShowLib.StandIn;

namespace DirectShowLib
{
    /// <summary>
    /// Keeps a locked list of filters with names unique in the graph, connects pins directly or
    /// through one converter filter, and moves every filter through the paused, running and stopped
    /// states. A wait handle is reset by Run and released by Stop or the internal Complete call,
    /// which is what ends WaitForCompletion. Enumeration, lookup and ordering work on a snapshot
    /// copy of the list taken under the lock. IVideoWindow calls go to the first filter that
    /// implements that interface.
    /// </summary>
    [Guid("e436ebb3-524f-11ce-9f53-0020af0ba770")]
    public class FilterGraph : IFilterGraph2, IMediaControl, IMediaEvent, IMediaSeeking, IVideoWindow, IObjectWithSite
    {
        private readonly List<IBaseFilter> filters = new List<IBaseFilter>();
        private readonly ManualResetEvent completion = new ManualResetEvent(false);
        private FilterState state;
        private object site;

        private IList<IBaseFilter> Filters
        {
            get
            {
                lock (filters)
                {
                    return filters.ToArray();
                }
            }
        }

        internal void Complete() => completion.Set();

        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            if (pFilter == null)
            {
                return HResult.E_POINTER;
            }

            lock (filters)
            {
                if (filters.Contains(pFilter))
                {
                    return 0;
                }

                if (string.IsNullOrEmpty(pName))
                {
                    pName = pFilter.QueryFilterInfo(out var info) == 0 && !string.IsNullOrEmpty(info.achName) ? info.achName : pFilter.GetType().Name;
                }

                var name = pName;
                for (int i = 1; filters.Any(f => NameOf(f) == name); i++)
                {
                    name = $"{pName} {i:0000}";
                }

                filters.Add(pFilter);
                pFilter.JoinFilterGraph(this, name);
                if (state != FilterState.Stopped)
                {
                    if (state == FilterState.Running)
                    {
                        pFilter.Run(0);
                    }
                    else
                    {
                        pFilter.Pause();
                    }
                }

                return name == pName ? 0 : HResult.VFW_S_DUPLICATE_NAME;
            }
        }

        private static string NameOf(IBaseFilter f) => f.QueryFilterInfo(out var info) == 0 ? info.achName : null;

        public int RemoveFilter(IBaseFilter pFilter)
        {
            lock (filters)
            {
                if (pFilter == null || !filters.Remove(pFilter))
                {
                    return HResult.VFW_E_NOT_FOUND;
                }
            }

            pFilter.Stop();
            foreach (var pin in DsFindPin.Pins(pFilter))
            {
                if (pin.ConnectedTo(out var other) == 0)
                {
                    other.Disconnect();
                    pin.Disconnect();
                }
            }

            pFilter.JoinFilterGraph(null, null);
            return 0;
        }

        public int EnumFilters(out IEnumFilters ppEnum)
        {
            ppEnum = new FilterEnumerator(Filters);
            return 0;
        }

        public int FindFilterByName(string pName, out IBaseFilter ppFilter)
        {
            ppFilter = Filters.FirstOrDefault(f => NameOf(f) == pName);
            return ppFilter != null ? 0 : HResult.VFW_E_NOT_FOUND;
        }

        public int ConnectDirect(IPin ppinOut, IPin ppinIn, AMMediaType pmt)
        {
            if (ppinOut == null || ppinIn == null)
            {
                return HResult.E_POINTER;
            }

            if (ppinOut.QueryDirection(out var d) == 0 && d == PinDirection.Input)
            {
                var t = ppinOut;
                ppinOut = ppinIn;
                ppinIn = t;
            }

            return ppinOut.Connect(ppinIn, pmt);
        }

        public int Disconnect(IPin ppin) => ppin == null ? HResult.E_POINTER : ppin.Disconnect();

        public int Connect(IPin ppinOut, IPin ppinIn)
        {
            int hr = ConnectDirect(ppinOut, ppinIn, null);
            if (hr == 0)
            {
                return 0;
            }

            // Only these four fixed converter classes are tried, one at a time and as a single
            // filter in between, and only CreatedFilter is called back. DirectShow's Intelligent
            // Connect instead searches the registered filters by merit, may chain several of them,
            // and also calls SelectedFilter.
            foreach (var clsid in Converters)
            {
                var conv = ComRegistry.CreateInstance(clsid) as IBaseFilter;
                if (conv == null || (site as IAMGraphBuilderCallback)?.CreatedFilter(conv) < 0)
                {
                    continue;
                }

                AddFilter(conv, null);
                var input = DsFindPin.ByDirection(conv, PinDirection.Input, 0);
                var output = DsFindPin.ByDirection(conv, PinDirection.Output, 0);
                if (ConnectDirect(ppinOut, input, null) == 0)
                {
                    if (ConnectDirect(output, ppinIn, null) == 0)
                    {
                        return 0;
                    }

                    ppinOut.Disconnect();
                    input.Disconnect();
                }

                RemoveFilter(conv);
            }

            return hr;
        }

        internal static readonly Guid[] Converters = { typeof(Colour).GUID, typeof(AVIDec).GUID, typeof(DVVideoCodec).GUID, typeof(ACMWrapper).GUID };

        public int AddSourceFilterForMoniker(IMoniker pMoniker, IBindCtx pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter)
        {
            ppFilter = null;
            if (pMoniker == null)
            {
                return HResult.E_POINTER;
            }

            object o;
            var dm = pMoniker as DsMoniker;
            if (dm != null)
            {
                o = dm.CreateObject();
            }
            else
            {
                var iid = typeof(IBaseFilter).GUID;
                pMoniker.BindToObject(pCtx, null, ref iid, out o);
            }

            ppFilter = o as IBaseFilter;
            if (ppFilter == null)
            {
                return HResult.E_FAIL;
            }

            return AddFilter(ppFilter, lpcwstrFilterName) >= 0 ? 0 : HResult.E_FAIL;
        }

        private List<IBaseFilter> Ordered(bool sourcesFirst)
        {
            var list = Filters.ToList();
            Func<IBaseFilter, int> depth = null;
            var cache = new Dictionary<IBaseFilter, int>();
            depth = f =>
            {
                if (cache.TryGetValue(f, out var d))
                {
                    return d;
                }

                cache[f] = 0;
                d = 0;
                foreach (var pin in DsFindPin.Pins(f))
                {
                    if (pin.QueryDirection(out var dir) == 0 && dir == PinDirection.Input && pin.ConnectedTo(out var up) == 0
                        && up.QueryPinInfo(out var info) == 0 && info.filter != null)
                    {
                        d = Math.Max(d, depth(info.filter) + 1);
                    }
                }

                return cache[f] = d;
            };
            var sorted = list.OrderBy(depth).ToList();
            if (!sourcesFirst)
            {
                sorted.Reverse();
            }

            return sorted;
        }

        public int Run()
        {
            if (state == FilterState.Running)
            {
                return 0;
            }

            int hr = state == FilterState.Stopped ? Pause() : 0;
            if (hr < 0)
            {
                return hr;
            }

            completion.Reset();
            state = FilterState.Running;
            foreach (var f in Ordered(false))
            {
                hr = Math.Min(hr, f.Run(0));
            }

            // A failing filter's HRESULT comes back to the caller, as from the real graph manager.
            return hr;
        }

        public int Pause()
        {
            int hr = 0;
            state = FilterState.Paused;
            // Pause and Stop go from the sources downstream here, unlike DirectShow's Filter Graph
            // Manager, which changes the state of filters from the renderers upstream.
            foreach (var f in Ordered(true))
            {
                hr = Math.Min(hr, f.Pause());
            }

            return hr;
        }

        public int Stop()
        {
            state = FilterState.Stopped;
            foreach (var f in Ordered(true))
            {
                f.Stop();
            }

            completion.Set();
            return 0;
        }

        public int GetState(int msTimeout, out FilterState pfs)
        {
            // The timeout is ignored and the stored state comes back at once with S_OK, where
            // DirectShow can report a transition that is still in progress.
            pfs = state;
            return 0;
        }

        public int WaitForCompletion(int msTimeout, out EventCode pEvCode)
        {
            pEvCode = EventCode.None;
            if (state != FilterState.Running)
            {
                return HResult.VFW_E_WRONG_STATE;
            }

            if (!completion.WaitOne(msTimeout < 0 ? Timeout.Infinite : msTimeout))
            {
                return HResult.E_ABORT;
            }

            pEvCode = state == FilterState.Running ? EventCode.Complete : EventCode.UserAbort;
            return 0;
        }

        public int SetSite(object pUnkSite)
        {
            site = pUnkSite;
            return 0;
        }

        private int Fwd(Func<IVideoWindow, int> call)
        {
            var w = Filters.OfType<IVideoWindow>().FirstOrDefault();
            return w != null ? call(w) : HResult.E_NOINTERFACE;
        }

        public int put_WindowStyle(WindowStyle windowStyle) => Fwd(w => w.put_WindowStyle(windowStyle));

        public int put_Visible(OABool visible) => Fwd(w => w.put_Visible(visible));

        public int put_Owner(IntPtr owner) => Fwd(w => w.put_Owner(owner));

        public int SetWindowPosition(int left, int top, int width, int height) => Fwd(w => w.SetWindowPosition(left, top, width, height));

        private class FilterEnumerator : Enumerator<IBaseFilter>, IEnumFilters
        {
            public FilterEnumerator(IEnumerable<IBaseFilter> items) : base(items)
            {
            }
        }
    }
}
