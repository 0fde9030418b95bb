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
    [Guid("e436ebb3-524f-11ce-9f53-0020af0ba770")]
    public class FilterGraph : IFilterGraph2, IMediaControl, IMediaEventEx, IMediaSeeking, IMediaFilter, IBasicAudio, IVideoWindow, IObjectWithSite
    {
        private readonly List<IBaseFilter> filters = new List<IBaseFilter>();
        private readonly Queue<Tuple<EventCode, IntPtr, IntPtr>> events = new Queue<Tuple<EventCode, IntPtr, IntPtr>>();
        private readonly ManualResetEvent eventSignal = new ManualResetEvent(false);
        private readonly ManualResetEvent completion = new ManualResetEvent(false);
        private IReferenceClock clock;
        private FilterState state;
        private DateTime runStart;
        private long runOffset;
        private double rate = 1;
        private NotifyFlags notifyFlags;
        private object site;

        public IList<IBaseFilter> Filters
        {
            get
            {
                lock (filters)
                {
                    return filters.ToArray();
                }
            }
        }

        public FilterState State => state;

        public void PostEvent(EventCode code, IntPtr p1, IntPtr p2)
        {
            if (code == EventCode.Complete || code == EventCode.ErrorAbort || code == EventCode.UserAbort)
            {
                completion.Set();
            }

            if ((notifyFlags & NotifyFlags.NoNotify) != 0)
            {
                return;
            }

            lock (events)
            {
                events.Enqueue(Tuple.Create(code, p1, p2));
                eventSignal.Set();
            }
        }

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
            ppEnum = new FilterEnumerator(Filters.ToArray());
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

        public int Reconnect(IPin ppin) => ReconnectEx(ppin, null);

        public int ReconnectEx(IPin ppin, AMMediaType pmt)
        {
            if (ppin == null || ppin.ConnectedTo(out var other) != 0)
            {
                return HResult.VFW_E_NOT_CONNECTED;
            }

            var current = new AMMediaType();
            ppin.ConnectionMediaType(current);
            ppin.Disconnect();
            other.Disconnect();
            int hr = ConnectDirect(ppin, other, pmt ?? current);
            return hr == 0 ? 0 : ConnectDirect(ppin, other, null);
        }

        public int Disconnect(IPin ppin) => ppin == null ? HResult.E_POINTER : ppin.Disconnect();

        public int SetDefaultSyncSource() => 0;

        public int Connect(IPin ppinOut, IPin ppinIn)
        {
            int hr = ConnectDirect(ppinOut, ppinIn, null);
            if (hr == 0)
            {
                return 0;
            }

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

        public int Render(IPin ppinOut)
        {
            if (ppinOut == null)
            {
                return HResult.E_POINTER;
            }

            var majors = DsUtils.PinMajorTypes(ppinOut);
            Guid clsid;
            if (majors.Contains(MediaType.Video))
            {
                clsid = typeof(VideoRendererDefault).GUID;
            }
            else if (majors.Contains(MediaType.Audio))
            {
                clsid = typeof(DSoundRender).GUID;
            }
            else if (majors.Contains(MediaType.Interleaved))
            {
                var splitter = new DVSplitter();
                AddFilter(splitter, null);
                if (ConnectDirect(ppinOut, splitter.Inputs.First(), null) != 0)
                {
                    RemoveFilter(splitter);
                    return HResult.VFW_E_CANNOT_RENDER;
                }

                return splitter.Outputs.ToList().Select(Render).ToList().Any(r => r == 0) ? 0 : HResult.VFW_E_CANNOT_RENDER;
            }
            else
            {
                return HResult.VFW_E_CANNOT_RENDER;
            }

            var renderer = ComRegistry.CreateInstance(clsid) as IBaseFilter;
            if ((site as IAMGraphBuilderCallback)?.CreatedFilter(renderer) < 0)
            {
                return HResult.VFW_E_CANNOT_RENDER;
            }

            AddFilter(renderer, null);
            int hr = Connect(ppinOut, DsFindPin.ByDirection(renderer, PinDirection.Input, 0));
            if (hr != 0)
            {
                RemoveFilter(renderer);
                return HResult.VFW_E_CANNOT_RENDER;
            }

            return 0;
        }

        public int RenderEx(IPin pPinOut, AMRenderExFlags dwFlags, IntPtr pvContext) => Render(pPinOut);

        public int RenderFile(string lpcwstrFile, string lpcwstrPlayList) => HResult.E_NOTIMPL;

        public int AddSourceFilter(string lpcwstrFileName, string lpcwstrFilterName, out IBaseFilter ppFilter)
        {
            ppFilter = null;
            return HResult.E_NOTIMPL;
        }

        public int SetLogFile(IntPtr hFile) => 0;

        public int Abort() => 0;

        public int ShouldOperationContinue() => 0;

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

            if (state == FilterState.Stopped)
            {
                Pause();
            }

            completion.Reset();
            runStart = DateTime.UtcNow;
            state = FilterState.Running;
            foreach (var f in Ordered(false))
            {
                f.Run(0);
            }

            return 0;
        }

        public int Pause()
        {
            if (state == FilterState.Running)
            {
                runOffset += (DateTime.UtcNow - runStart).Ticks;
            }

            state = FilterState.Paused;
            foreach (var f in Ordered(true))
            {
                f.Pause();
            }

            return 0;
        }

        public int Stop()
        {
            state = FilterState.Stopped;
            runOffset = 0;
            foreach (var f in Ordered(true))
            {
                f.Stop();
            }

            completion.Set();
            return 0;
        }

        public int Run(long tStart) => Run();

        public int GetState(int msTimeout, out FilterState pfs)
        {
            pfs = state;
            return 0;
        }

        public int StopWhenReady() => Stop();

        public int RenderFile(string strFilename) => HResult.E_NOTIMPL;

        public int AddSourceFilter(string strFilename, out object ppUnk)
        {
            ppUnk = null;
            return HResult.E_NOTIMPL;
        }

        public int get_FilterCollection(out object ppUnk)
        {
            ppUnk = Filters;
            return 0;
        }

        public int get_RegFilterCollection(out object ppUnk)
        {
            ppUnk = null;
            return HResult.E_NOTIMPL;
        }

        public int GetClassID(out Guid pClassID)
        {
            pClassID = typeof(FilterGraph).GUID;
            return 0;
        }

        public int SetSyncSource(IReferenceClock pClock)
        {
            clock = pClock;
            return 0;
        }

        public int GetSyncSource(out IReferenceClock pClock)
        {
            pClock = clock;
            return 0;
        }

        public int GetEventHandle(out IntPtr hEvent)
        {
            hEvent = eventSignal.SafeWaitHandle.DangerousGetHandle();
            return 0;
        }

        public int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout)
        {
            lEventCode = EventCode.None;
            lParam1 = lParam2 = IntPtr.Zero;
            if (!eventSignal.WaitOne(msTimeout < 0 ? Timeout.Infinite : msTimeout))
            {
                return HResult.E_ABORT;
            }

            lock (events)
            {
                if (events.Count == 0)
                {
                    eventSignal.Reset();
                    return HResult.E_ABORT;
                }

                var e = events.Dequeue();
                if (events.Count == 0)
                {
                    eventSignal.Reset();
                }

                lEventCode = e.Item1;
                lParam1 = e.Item2;
                lParam2 = e.Item3;
                return 0;
            }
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

        public int CancelDefaultHandling(EventCode lEvCode) => 0;

        public int RestoreDefaultHandling(EventCode lEvCode) => 0;

        public int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2) => 0;

        public int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData) => 0;

        public int SetNotifyFlags(NotifyFlags lNoNotifyFlags)
        {
            notifyFlags = lNoNotifyFlags;
            return 0;
        }

        public int GetNotifyFlags(out NotifyFlags lplNoNotifyFlags)
        {
            lplNoNotifyFlags = notifyFlags;
            return 0;
        }

        public int GetCapabilities(out AMSeekingSeekingCapabilities pCapabilities)
        {
            pCapabilities = AMSeekingSeekingCapabilities.CanGetCurrentPos;
            return 0;
        }

        public int CheckCapabilities(ref AMSeekingSeekingCapabilities pCapabilities)
        {
            pCapabilities &= AMSeekingSeekingCapabilities.CanGetCurrentPos;
            return pCapabilities != 0 ? 0 : HResult.E_FAIL;
        }

        public int IsFormatSupported(Guid pFormat) => pFormat == TimeFormat.MediaTime ? 0 : 1;

        public int QueryPreferredFormat(out Guid pFormat)
        {
            pFormat = TimeFormat.MediaTime;
            return 0;
        }

        public int GetTimeFormat(out Guid pFormat) => QueryPreferredFormat(out pFormat);

        public int IsUsingTimeFormat(Guid pFormat) => IsFormatSupported(pFormat);

        public int SetTimeFormat(Guid pFormat) => IsFormatSupported(pFormat) == 0 ? 0 : HResult.E_INVALIDARG;

        public int GetDuration(out long pDuration)
        {
            pDuration = 0;
            return HResult.E_NOTIMPL;
        }

        public int GetStopPosition(out long pStop)
        {
            pStop = 0;
            return HResult.E_NOTIMPL;
        }

        public int GetCurrentPosition(out long pCurrent)
        {
            pCurrent = runOffset + (state == FilterState.Running ? (DateTime.UtcNow - runStart).Ticks : 0);
            return 0;
        }

        public int ConvertTimeFormat(out long pTarget, DsGuid pTargetFormat, long Source, DsGuid pSourceFormat)
        {
            pTarget = Source;
            return 0;
        }

        public int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags) => HResult.E_NOTIMPL;

        public int GetPositions(out long pCurrent, out long pStop)
        {
            GetCurrentPosition(out pCurrent);
            pStop = 0;
            return 0;
        }

        public int GetAvailable(out long pEarliest, out long pLatest)
        {
            pEarliest = 0;
            return GetCurrentPosition(out pLatest);
        }

        public int SetRate(double dRate)
        {
            rate = dRate;
            return 0;
        }

        public int GetRate(out double pdRate)
        {
            pdRate = rate;
            return 0;
        }

        public int GetPreroll(out long pllPreroll)
        {
            pllPreroll = 0;
            return 0;
        }

        public int SetSite(object pUnkSite)
        {
            site = pUnkSite;
            return 0;
        }

        public int GetSite(Guid riid, out object ppvSite)
        {
            ppvSite = site;
            return site != null ? 0 : HResult.E_FAIL;
        }

        private T Find<T>() where T : class => Filters.OfType<T>().FirstOrDefault();

        private int Fwd<T>(Func<T, int> call) where T : class
        {
            var t = Find<T>();
            return t != null ? call(t) : HResult.E_NOINTERFACE;
        }

        private int Get<T, TV>(Func<T, Tuple<int, TV>> call, out TV value) where T : class
        {
            var t = Find<T>();
            if (t == null)
            {
                value = default(TV);
                return HResult.E_NOINTERFACE;
            }

            var r = call(t);
            value = r.Item2;
            return r.Item1;
        }

        public int put_Volume(int lVolume) => Fwd<IBasicAudio>(a => a.put_Volume(lVolume));

        public int get_Volume(out int plVolume) => Get<IBasicAudio, int>(a => Tuple.Create(a.get_Volume(out var v), v), out plVolume);

        public int put_Balance(int lBalance) => Fwd<IBasicAudio>(a => a.put_Balance(lBalance));

        public int get_Balance(out int plBalance) => Get<IBasicAudio, int>(a => Tuple.Create(a.get_Balance(out var v), v), out plBalance);

        public int put_Caption(string caption) => Fwd<IVideoWindow>(w => w.put_Caption(caption));

        public int get_Caption(out string caption) => Get<IVideoWindow, string>(w => Tuple.Create(w.get_Caption(out var v), v), out caption);

        public int put_WindowStyle(WindowStyle windowStyle) => Fwd<IVideoWindow>(w => w.put_WindowStyle(windowStyle));

        public int get_WindowStyle(out WindowStyle windowStyle) => Get<IVideoWindow, WindowStyle>(w => Tuple.Create(w.get_WindowStyle(out var v), v), out windowStyle);

        public int put_WindowStyleEx(WindowStyleEx windowStyleEx) => Fwd<IVideoWindow>(w => w.put_WindowStyleEx(windowStyleEx));

        public int get_WindowStyleEx(out WindowStyleEx windowStyleEx) => Get<IVideoWindow, WindowStyleEx>(w => Tuple.Create(w.get_WindowStyleEx(out var v), v), out windowStyleEx);

        public int put_AutoShow(OABool autoShow) => Fwd<IVideoWindow>(w => w.put_AutoShow(autoShow));

        public int get_AutoShow(out OABool autoShow) => Get<IVideoWindow, OABool>(w => Tuple.Create(w.get_AutoShow(out var v), v), out autoShow);

        public int put_WindowState(WindowState windowState) => Fwd<IVideoWindow>(w => w.put_WindowState(windowState));

        public int get_WindowState(out WindowState windowState) => Get<IVideoWindow, WindowState>(w => Tuple.Create(w.get_WindowState(out var v), v), out windowState);

        public int put_Visible(OABool visible) => Fwd<IVideoWindow>(w => w.put_Visible(visible));

        public int get_Visible(out OABool visible) => Get<IVideoWindow, OABool>(w => Tuple.Create(w.get_Visible(out var v), v), out visible);

        public int put_Left(int left) => Fwd<IVideoWindow>(w => w.put_Left(left));

        public int get_Left(out int left) => Get<IVideoWindow, int>(w => Tuple.Create(w.get_Left(out var v), v), out left);

        public int put_Width(int width) => Fwd<IVideoWindow>(w => w.put_Width(width));

        public int get_Width(out int width) => Get<IVideoWindow, int>(w => Tuple.Create(w.get_Width(out var v), v), out width);

        public int put_Top(int top) => Fwd<IVideoWindow>(w => w.put_Top(top));

        public int get_Top(out int top) => Get<IVideoWindow, int>(w => Tuple.Create(w.get_Top(out var v), v), out top);

        public int put_Height(int height) => Fwd<IVideoWindow>(w => w.put_Height(height));

        public int get_Height(out int height) => Get<IVideoWindow, int>(w => Tuple.Create(w.get_Height(out var v), v), out height);

        public int put_Owner(IntPtr owner) => Fwd<IVideoWindow>(w => w.put_Owner(owner));

        public int get_Owner(out IntPtr owner) => Get<IVideoWindow, IntPtr>(w => Tuple.Create(w.get_Owner(out var v), v), out owner);

        public int put_MessageDrain(IntPtr drain) => Fwd<IVideoWindow>(w => w.put_MessageDrain(drain));

        public int get_MessageDrain(out IntPtr drain) => Get<IVideoWindow, IntPtr>(w => Tuple.Create(w.get_MessageDrain(out var v), v), out drain);

        public int get_BorderColor(out int color) => Get<IVideoWindow, int>(w => Tuple.Create(w.get_BorderColor(out var v), v), out color);

        public int put_BorderColor(int color) => Fwd<IVideoWindow>(w => w.put_BorderColor(color));

        public int get_FullScreenMode(out OABool fullScreenMode) => Get<IVideoWindow, OABool>(w => Tuple.Create(w.get_FullScreenMode(out var v), v), out fullScreenMode);

        public int put_FullScreenMode(OABool fullScreenMode) => Fwd<IVideoWindow>(w => w.put_FullScreenMode(fullScreenMode));

        public int SetWindowForeground(OABool focus) => Fwd<IVideoWindow>(w => w.SetWindowForeground(focus));

        public int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam) => Fwd<IVideoWindow>(w => w.NotifyOwnerMessage(hwnd, msg, wParam, lParam));

        public int SetWindowPosition(int left, int top, int width, int height) => Fwd<IVideoWindow>(w => w.SetWindowPosition(left, top, width, height));

        public int GetWindowPosition(out int left, out int top, out int width, out int height)
        {
            var w = Find<IVideoWindow>();
            if (w == null)
            {
                left = top = width = height = 0;
                return HResult.E_NOINTERFACE;
            }

            return w.GetWindowPosition(out left, out top, out width, out height);
        }

        public int HideCursor(OABool hideCursor) => Fwd<IVideoWindow>(w => w.HideCursor(hideCursor));

        public int IsCursorHidden(out OABool hideCursor) => Get<IVideoWindow, OABool>(w => Tuple.Create(w.IsCursorHidden(out var v), v), out hideCursor);

        private class FilterEnumerator : IEnumFilters
        {
            private readonly IBaseFilter[] items;
            private int index;

            public FilterEnumerator(IBaseFilter[] items)
            {
                this.items = items;
            }

            public int Next(int cFilters, IBaseFilter[] ppFilter, IntPtr pcFetched)
            {
                int n = 0;
                while (n < cFilters && index < items.Length)
                {
                    ppFilter[n++] = items[index++];
                }

                if (pcFetched != IntPtr.Zero)
                {
                    Marshal.WriteInt32(pcFetched, n);
                }

                return n == cFilters ? 0 : 1;
            }

            public int Skip(int cFilters)
            {
                index += cFilters;
                return index <= items.Length ? 0 : 1;
            }

            public int Reset()
            {
                index = 0;
                return 0;
            }

            public int Clone(out IEnumFilters ppEnum)
            {
                ppEnum = new FilterEnumerator(items) { index = index };
                return 0;
            }
        }
    }
}
