// Stands in for Media Foundation's Enhanced Video Renderer (evr.dll) as seen through MediaFoundation.NET: IMFGetService,
// the EVR display control and the EVR mixer bitmap, which keeps the alpha bitmap it is given. Nothing is shown.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.DirectX;
using MediaFoundation.EVR;
using MediaFoundation.Misc;

namespace MediaFoundation
{
    public static class MFServices
    {
        public static readonly Guid MR_VIDEO_RENDER_SERVICE = new Guid("1092a86c-ab1a-459a-a336-831fbc4d11ff");
        public static readonly Guid MR_VIDEO_MIXER_SERVICE = new Guid("073cd2fc-6cf4-40b7-8859-e89552c841f8");
        public static readonly Guid MR_VIDEO_ACCELERATION_SERVICE = new Guid("efef5175-5c7d-4ce2-bbbd-34ff8bca6554");
    }

    [Guid("fa993888-4383-415a-a930-dd472a8cf6f7")]
    public interface IMFGetService
    {
        int GetService(Guid guidService, Guid riid, out object ppvObject);
    }
}

namespace MediaFoundation.Misc
{
    [StructLayout(LayoutKind.Sequential)]
    public class MFRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public MFRect()
        {
        }

        public MFRect(int l, int t, int r, int b)
        {
            left = l;
            top = t;
            right = r;
            bottom = b;
        }

        public MFRect(Rectangle rectangle) : this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom)
        {
        }

        public Rectangle ToRectangle() => new Rectangle(left, top, right - left, bottom - top);
    }

    [StructLayout(LayoutKind.Sequential)]
    public class MFVideoNormalizedRect
    {
        public float left;
        public float top;
        public float right;
        public float bottom;

        public MFVideoNormalizedRect()
        {
        }

        public MFVideoNormalizedRect(float l, float t, float r, float b)
        {
            left = l;
            top = t;
            right = r;
            bottom = b;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public class MFSize
    {
        public int cx;
        public int cy;

        public MFSize()
        {
        }

        public MFSize(int width, int height)
        {
            cx = width;
            cy = height;
        }
    }
}

namespace MediaFoundation.EVR
{
    [Flags]
    public enum MFVideoAlphaBitmapFlags { None = 0, EntireDDS = 0x1, SrcColorKey = 0x2, SrcRect = 0x4, DestRect = 0x8, FilterMode = 0x10, Alpha = 0x20, BitMask = 0x3f }

    [Flags]
    public enum MFVideoAspectRatioMode { None = 0, PreservePicture = 1, PreservePixel = 2, NonLinearStretch = 4, Mask = 7 }

    [Flags]
    public enum MFVideoRenderPrefs { None = 0, DoNotRenderBorder = 1, DoNotClipToDevice = 2, AllowOutputThrottling = 4, ForceOutputThrottling = 8, ForceBatching = 0x10, AllowBatching = 0x20, ForceScaling = 0x40, AllowScaling = 0x80, DoNotRepaintOnStop = 0x100, Mask = 0x1ff }

    public class MFVideoAlphaBitmapParams
    {
        public MFVideoAlphaBitmapFlags dwFlags;
        public int clrSrcKey;
        public MFRect rcSrc;
        public MFVideoNormalizedRect nrcDest;
        public float fAlpha;
        public uint dwFilterMode;
    }

    public class MFVideoAlphaBitmap
    {
        public bool GetBitmapFromDC;
        public IntPtr hdc;
        public IDirect3DSurface9 surface;
        public MFVideoAlphaBitmapParams paras;
    }

    [Guid("814C7B20-0FDB-4eec-AF8F-F957C8F69EDC")]
    public interface IMFVideoMixerBitmap
    {
        int SetAlphaBitmap(MFVideoAlphaBitmap pBmpParms);
        int ClearAlphaBitmap();
        int UpdateAlphaBitmapParameters(MFVideoAlphaBitmapParams pBmpParms);
        int GetAlphaBitmapParameters(MFVideoAlphaBitmapParams pBmpParms);
    }

    [Guid("a490b1e4-ab84-4d31-a1b2-181e03b1077a")]
    public interface IMFVideoDisplayControl
    {
        int GetNativeVideoSize(MFSize pszVideo, MFSize pszARVideo);
        int GetIdealVideoSize(MFSize pszMin, MFSize pszMax);
        int SetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest);
        int GetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest);
        int SetAspectRatioMode(MFVideoAspectRatioMode dwAspectRatioMode);
        int GetAspectRatioMode(out MFVideoAspectRatioMode pdwAspectRatioMode);
        int SetVideoWindow(IntPtr hwndVideo);
        int GetVideoWindow(out IntPtr phwndVideo);
        int RepaintVideo();
        int SetBorderColor(int Clr);
        int GetBorderColor(out int pClr);
        int SetRenderingPrefs(MFVideoRenderPrefs dwRenderFlags);
        int GetRenderingPrefs(out MFVideoRenderPrefs pdwRenderFlags);
        int SetFullscreen(bool fFullscreen);
        int GetFullscreen(out bool pfFullscreen);
    }

    [Guid("83E91E85-82C1-4ea7-801D-85DC50B75086")]
    public interface IEVRFilterConfig
    {
        int SetNumberOfStreams(int dwMaxStreams);
        int GetNumberOfStreams(out int pdwMaxStreams);
    }

    [Guid("fa10746c-9b63-4b6c-bc49-fc300ea5f256")]
    [StandInFilter("Enhanced Video Renderer", "083863f1-70de-11d0-bd40-00a0c911ce86")]
    public class EnhancedVideoRenderer : VideoRendererBase, IMFGetService, IMFVideoDisplayControl, IMFVideoMixerBitmap, IEVRFilterConfig
    {
        private readonly MFVideoNormalizedRect source = new MFVideoNormalizedRect(0, 0, 1, 1);
        private readonly MFRect destination = new MFRect();
        private MFVideoAspectRatioMode aspect = MFVideoAspectRatioMode.PreservePicture;
        private MFVideoRenderPrefs prefs;
        private IntPtr window;
        private int border;
        private bool fullscreen;
        private int streams = 1;

        public EnhancedVideoRenderer() : base("Enhanced Video Renderer")
        {
        }

        public MFVideoAlphaBitmap AlphaBitmap { get; private set; }

        public IntPtr VideoWindow => window;

        public int GetService(Guid guidService, Guid riid, out object ppvObject)
        {
            ppvObject = Array.Exists(GetType().GetInterfaces(), i => i.GUID == riid) ? this : null;
            return ppvObject != null ? 0 : HResult.E_NOINTERFACE;
        }

        public int GetNativeVideoSize(MFSize pszVideo, MFSize pszARVideo)
        {
            GetVideoSize(out var w, out var h);
            foreach (var s in new[] { pszVideo, pszARVideo })
            {
                if (s != null)
                {
                    s.cx = w;
                    s.cy = h;
                }
            }

            return 0;
        }

        public int GetIdealVideoSize(MFSize pszMin, MFSize pszMax) => GetNativeVideoSize(pszMin, pszMax);

        public int SetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest)
        {
            if (pnrcSource != null)
            {
                source.left = pnrcSource.left;
                source.top = pnrcSource.top;
                source.right = pnrcSource.right;
                source.bottom = pnrcSource.bottom;
            }

            if (prcDest != null)
            {
                destination.left = prcDest.left;
                destination.top = prcDest.top;
                destination.right = prcDest.right;
                destination.bottom = prcDest.bottom;
            }

            return 0;
        }

        public int GetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest)
        {
            if (pnrcSource != null)
            {
                pnrcSource.left = source.left;
                pnrcSource.top = source.top;
                pnrcSource.right = source.right;
                pnrcSource.bottom = source.bottom;
            }

            if (prcDest != null)
            {
                prcDest.left = destination.left;
                prcDest.top = destination.top;
                prcDest.right = destination.right;
                prcDest.bottom = destination.bottom;
            }

            return 0;
        }

        public int SetAspectRatioMode(MFVideoAspectRatioMode dwAspectRatioMode)
        {
            aspect = dwAspectRatioMode;
            return 0;
        }

        public int GetAspectRatioMode(out MFVideoAspectRatioMode pdwAspectRatioMode)
        {
            pdwAspectRatioMode = aspect;
            return 0;
        }

        public int SetVideoWindow(IntPtr hwndVideo)
        {
            window = hwndVideo;
            return 0;
        }

        public int GetVideoWindow(out IntPtr phwndVideo)
        {
            phwndVideo = window;
            return 0;
        }

        public int RepaintVideo() => 0;

        public int SetBorderColor(int Clr)
        {
            border = Clr;
            return 0;
        }

        public int GetBorderColor(out int pClr)
        {
            pClr = border;
            return 0;
        }

        public int SetRenderingPrefs(MFVideoRenderPrefs dwRenderFlags)
        {
            prefs = dwRenderFlags;
            return 0;
        }

        public int GetRenderingPrefs(out MFVideoRenderPrefs pdwRenderFlags)
        {
            pdwRenderFlags = prefs;
            return 0;
        }

        public int SetFullscreen(bool fFullscreen)
        {
            fullscreen = fFullscreen;
            return 0;
        }

        public int GetFullscreen(out bool pfFullscreen)
        {
            pfFullscreen = fullscreen;
            return 0;
        }

        public int SetAlphaBitmap(MFVideoAlphaBitmap pBmpParms)
        {
            if (pBmpParms == null)
            {
                return HResult.E_POINTER;
            }

            AlphaBitmap = pBmpParms;
            return 0;
        }

        public int ClearAlphaBitmap()
        {
            AlphaBitmap = null;
            return 0;
        }

        public int UpdateAlphaBitmapParameters(MFVideoAlphaBitmapParams pBmpParms)
        {
            if (AlphaBitmap == null)
            {
                return HResult.VFW_E_WRONG_STATE;
            }

            AlphaBitmap.paras = pBmpParms;
            return 0;
        }

        public int GetAlphaBitmapParameters(MFVideoAlphaBitmapParams pBmpParms)
        {
            var p = AlphaBitmap?.paras;
            if (p == null || pBmpParms == null)
            {
                return HResult.VFW_E_WRONG_STATE;
            }

            pBmpParms.dwFlags = p.dwFlags;
            pBmpParms.clrSrcKey = p.clrSrcKey;
            pBmpParms.rcSrc = p.rcSrc;
            pBmpParms.nrcDest = p.nrcDest;
            pBmpParms.fAlpha = p.fAlpha;
            pBmpParms.dwFilterMode = p.dwFilterMode;
            return 0;
        }

        public int SetNumberOfStreams(int dwMaxStreams)
        {
            streams = Math.Max(1, dwMaxStreams);
            for (int i = 1; i < streams; i++)
            {
                if (FindPin("EVR Input" + i, out _) != 0)
                {
                    AddInputPin("EVR Input" + i, DirectShowLib.MediaType.Video);
                }
            }

            return 0;
        }

        public int GetNumberOfStreams(out int pdwMaxStreams)
        {
            pdwMaxStreams = streams;
            return 0;
        }
    }
}
