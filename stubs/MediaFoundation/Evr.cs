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
}

namespace MediaFoundation.EVR
{
    [Flags]
    public enum MFVideoAlphaBitmapFlags { None = 0, EntireDDS = 0x1, Alpha = 0x20 }

    [Flags]
    public enum MFVideoAspectRatioMode { None = 0, PreservePicture = 1 }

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
        public IDirect3DSurface9 surface;
        public MFVideoAlphaBitmapParams paras;
    }

    [Guid("814C7B20-0FDB-4eec-AF8F-F957C8F69EDC")]
    public interface IMFVideoMixerBitmap
    {
        int SetAlphaBitmap(MFVideoAlphaBitmap pBmpParms);
        int ClearAlphaBitmap();
    }

    [Guid("a490b1e4-ab84-4d31-a1b2-181e03b1077a")]
    public interface IMFVideoDisplayControl
    {
        int SetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest);
        int GetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest);
        int SetAspectRatioMode(MFVideoAspectRatioMode dwAspectRatioMode);
        int GetAspectRatioMode(out MFVideoAspectRatioMode pdwAspectRatioMode);
        int SetVideoWindow(IntPtr hwndVideo);
    }

    [Guid("fa10746c-9b63-4b6c-bc49-fc300ea5f256")]
    [StandInFilter("Enhanced Video Renderer", "083863f1-70de-11d0-bd40-00a0c911ce86")]
    public class EnhancedVideoRenderer : VideoRendererBase, IMFGetService, IMFVideoDisplayControl, IMFVideoMixerBitmap
    {
        private readonly MFVideoNormalizedRect source = new MFVideoNormalizedRect(0, 0, 1, 1);
        private readonly MFRect destination = new MFRect();
        private MFVideoAspectRatioMode aspect = MFVideoAspectRatioMode.PreservePicture;
        private IntPtr window;

        public EnhancedVideoRenderer() : base("Enhanced Video Renderer")
        {
        }

        public MFVideoAlphaBitmap AlphaBitmap { get; private set; }

        public IntPtr VideoWindow => window;

        public int GetService(Guid guidService, Guid riid, out object ppvObject)
        {
            // guidService is ignored, so any interface the renderer implements is handed out under
            // any service GUID, whereas the EVR answers only for the services it supports.
            ppvObject = Array.Exists(GetType().GetInterfaces(), i => i.GUID == riid) ? this : null;
            return ppvObject != null ? 0 : HResult.E_NOINTERFACE;
        }

        public int SetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest)
        {
            // A null argument leaves that rectangle unchanged, and any values are kept without
            // range checks, so this always returns 0; the EVR rejects invalid rectangles.
            Copy(pnrcSource, source);
            Copy(prcDest, destination);
            return 0;
        }

        public int GetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest)
        {
            Copy(source, pnrcSource);
            Copy(destination, prcDest);
            return 0;
        }

        private static void Copy(MFVideoNormalizedRect from, MFVideoNormalizedRect to)
        {
            if (from != null && to != null)
            {
                to.left = from.left;
                to.top = from.top;
                to.right = from.right;
                to.bottom = from.bottom;
            }
        }

        private static void Copy(MFRect from, MFRect to)
        {
            if (from != null && to != null)
            {
                to.left = from.left;
                to.top = from.top;
                to.right = from.right;
                to.bottom = from.bottom;
            }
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
    }
}
