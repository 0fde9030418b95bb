// Stands in for the Windows video renderers (Video Renderer, VMR-7 default, VMR-9 with windowless control, mixer control,
// mixer bitmap and deinterlace caps) and the audio renderers (DirectSound / WaveOut with IBasicAudio). They keep the
// settings and the last frame they are given; nothing is shown or played.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DirectShowLib.StandIn;

namespace DirectShowLib
{
    public abstract class VideoRendererBase : StandInFilter, IVideoWindow, IBasicVideo
    {
        private string caption = "ActiveMovie Window";
        private WindowStyle style = WindowStyle.Overlapped | WindowStyle.Caption | WindowStyle.SysMenu | WindowStyle.ThickFrame;
        private WindowStyleEx styleEx;
        private OABool autoShow = OABool.True, visible = OABool.False, fullScreen = OABool.False, cursorHidden = OABool.False;
        private WindowState windowState = WindowState.Normal;
        private int left, top, width = 320, height = 240, borderColor;
        private IntPtr owner, drain;
        private System.Drawing.Rectangle source, destination;

        protected VideoRendererBase(string name) : base(name)
        {
            AddInputPin(name.StartsWith("Video Mixing") ? "VMR Input0" : "Input", MediaType.Video);
        }

        public byte[] LastFrame { get; private set; }

        protected internal override bool AcceptInput(StandInPin pin, AMMediaType type)
        {
            var s = type?.subType ?? Guid.Empty;
            return base.AcceptInput(pin, type) && (Formats.IsRgb(s) || s == MediaSubType.YUY2 || s == MediaSubType.UYVY || s == MediaSubType.YV12
                || s == MediaSubType.I420 || s == MediaSubType.IYUV || s == MediaSubType.NV12);
        }

        public int FramesRendered { get; private set; }

        public IntPtr OwnerWindow => owner;

        protected internal override void OnReceive(StandInPin input, MediaSample sample)
        {
            if (input == Inputs.First())
            {
                var copy = new byte[sample.Length];
                Buffer.BlockCopy(sample.Buffer, 0, copy, 0, sample.Length);
                LastFrame = copy;
            }

            FramesRendered++;
        }

        protected BitmapInfoHeader Header => Formats.GetVideoInfo(Inputs.First().ConnectedType)?.BmiHeader;

        protected int GetImage(out IntPtr dib)
        {
            dib = IntPtr.Zero;
            var h = Header;
            var frame = LastFrame;
            if (h == null || frame == null)
            {
                return HResult.E_FAIL;
            }

            dib = Marshal.AllocCoTaskMem(40 + frame.Length);
            Marshal.StructureToPtr(h, dib, false);
            Marshal.Copy(frame, 0, dib + 40, frame.Length);
            return 0;
        }

        public int put_Caption(string caption)
        {
            this.caption = caption;
            return 0;
        }

        public int get_Caption(out string caption)
        {
            caption = this.caption;
            return 0;
        }

        public int put_WindowStyle(WindowStyle windowStyle)
        {
            style = windowStyle;
            return 0;
        }

        public int get_WindowStyle(out WindowStyle windowStyle)
        {
            windowStyle = style;
            return 0;
        }

        public int put_WindowStyleEx(WindowStyleEx windowStyleEx)
        {
            styleEx = windowStyleEx;
            return 0;
        }

        public int get_WindowStyleEx(out WindowStyleEx windowStyleEx)
        {
            windowStyleEx = styleEx;
            return 0;
        }

        public int put_AutoShow(OABool autoShow)
        {
            this.autoShow = autoShow;
            return 0;
        }

        public int get_AutoShow(out OABool autoShow)
        {
            autoShow = this.autoShow;
            return 0;
        }

        public int put_WindowState(WindowState windowState)
        {
            this.windowState = windowState;
            return 0;
        }

        public int get_WindowState(out WindowState windowState)
        {
            windowState = this.windowState;
            return 0;
        }

        public int put_Visible(OABool visible)
        {
            this.visible = visible;
            return 0;
        }

        public int get_Visible(out OABool visible)
        {
            visible = this.visible;
            return 0;
        }

        public int put_Left(int left)
        {
            this.left = left;
            return 0;
        }

        public int get_Left(out int left)
        {
            left = this.left;
            return 0;
        }

        public int put_Width(int width)
        {
            this.width = width;
            return 0;
        }

        public int get_Width(out int width)
        {
            width = this.width;
            return 0;
        }

        public int put_Top(int top)
        {
            this.top = top;
            return 0;
        }

        public int get_Top(out int top)
        {
            top = this.top;
            return 0;
        }

        public int put_Height(int height)
        {
            this.height = height;
            return 0;
        }

        public int get_Height(out int height)
        {
            height = this.height;
            return 0;
        }

        public int put_Owner(IntPtr owner)
        {
            this.owner = owner;
            return 0;
        }

        public int get_Owner(out IntPtr owner)
        {
            owner = this.owner;
            return 0;
        }

        public int put_MessageDrain(IntPtr drain)
        {
            this.drain = drain;
            return 0;
        }

        public int get_MessageDrain(out IntPtr drain)
        {
            drain = this.drain;
            return 0;
        }

        public int get_BorderColor(out int color)
        {
            color = borderColor;
            return 0;
        }

        public int put_BorderColor(int color)
        {
            borderColor = color;
            return 0;
        }

        public int get_FullScreenMode(out OABool fullScreenMode)
        {
            fullScreenMode = fullScreen;
            return 0;
        }

        public int put_FullScreenMode(OABool fullScreenMode)
        {
            fullScreen = fullScreenMode;
            return 0;
        }

        public int SetWindowForeground(OABool focus) => 0;

        public int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam) => 0;

        public int SetWindowPosition(int left, int top, int width, int height)
        {
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;
            return 0;
        }

        public int GetWindowPosition(out int left, out int top, out int width, out int height)
        {
            left = this.left;
            top = this.top;
            width = this.width;
            height = this.height;
            return 0;
        }

        public int HideCursor(OABool hideCursor)
        {
            cursorHidden = hideCursor;
            return 0;
        }

        public int IsCursorHidden(out OABool hideCursor)
        {
            hideCursor = cursorHidden;
            return 0;
        }

        public int get_AvgTimePerFrame(out double pAvgTimePerFrame)
        {
            var v = Formats.GetVideoInfo(Inputs.First().ConnectedType);
            pAvgTimePerFrame = v != null ? v.AvgTimePerFrame / 10000000.0 : 0;
            return v != null ? 0 : HResult.VFW_E_NOT_CONNECTED;
        }

        public int get_VideoWidth(out int pVideoWidth)
        {
            pVideoWidth = Header?.Width ?? 0;
            return Header != null ? 0 : HResult.VFW_E_NOT_CONNECTED;
        }

        public int get_VideoHeight(out int pVideoHeight)
        {
            pVideoHeight = Math.Abs(Header?.Height ?? 0);
            return Header != null ? 0 : HResult.VFW_E_NOT_CONNECTED;
        }

        public int GetVideoSize(out int pWidth, out int pHeight)
        {
            get_VideoWidth(out pWidth);
            return get_VideoHeight(out pHeight);
        }

        private System.Drawing.Rectangle Full()
        {
            GetVideoSize(out var w, out var h);
            return new System.Drawing.Rectangle(0, 0, w, h);
        }

        public int put_SourceLeft(int SourceLeft)
        {
            source.X = SourceLeft;
            return 0;
        }

        public int get_SourceLeft(out int pSourceLeft)
        {
            pSourceLeft = source.X;
            return 0;
        }

        public int put_SourceWidth(int SourceWidth)
        {
            source.Width = SourceWidth;
            return 0;
        }

        public int get_SourceWidth(out int pSourceWidth)
        {
            pSourceWidth = source.Width;
            return 0;
        }

        public int put_SourceTop(int SourceTop)
        {
            source.Y = SourceTop;
            return 0;
        }

        public int get_SourceTop(out int pSourceTop)
        {
            pSourceTop = source.Y;
            return 0;
        }

        public int put_SourceHeight(int SourceHeight)
        {
            source.Height = SourceHeight;
            return 0;
        }

        public int get_SourceHeight(out int pSourceHeight)
        {
            pSourceHeight = source.Height;
            return 0;
        }

        public int SetSourcePosition(int Left, int Top, int Width, int Height)
        {
            source = new System.Drawing.Rectangle(Left, Top, Width, Height);
            return 0;
        }

        public int GetSourcePosition(out int pLeft, out int pTop, out int pWidth, out int pHeight)
        {
            var r = source.IsEmpty ? Full() : source;
            pLeft = r.X;
            pTop = r.Y;
            pWidth = r.Width;
            pHeight = r.Height;
            return 0;
        }

        public int SetDefaultSourcePosition()
        {
            source = System.Drawing.Rectangle.Empty;
            return 0;
        }

        public int SetDestinationPosition(int Left, int Top, int Width, int Height)
        {
            destination = new System.Drawing.Rectangle(Left, Top, Width, Height);
            return 0;
        }

        public int GetDestinationPosition(out int pLeft, out int pTop, out int pWidth, out int pHeight)
        {
            var r = destination.IsEmpty ? new System.Drawing.Rectangle(0, 0, width, height) : destination;
            pLeft = r.X;
            pTop = r.Y;
            pWidth = r.Width;
            pHeight = r.Height;
            return 0;
        }

        public int SetDefaultDestinationPosition()
        {
            destination = System.Drawing.Rectangle.Empty;
            return 0;
        }

        public int GetCurrentImage(ref int pBufferSize, IntPtr pDIBImage)
        {
            var frame = LastFrame;
            var h = Header;
            if (frame == null || h == null)
            {
                return HResult.E_FAIL;
            }

            if (pDIBImage == IntPtr.Zero)
            {
                pBufferSize = 40 + frame.Length;
                return 0;
            }

            if (pBufferSize < 40 + frame.Length)
            {
                return HResult.E_INVALIDARG;
            }

            Marshal.StructureToPtr(h, pDIBImage, false);
            Marshal.Copy(frame, 0, pDIBImage + 40, frame.Length);
            return 0;
        }
    }

    [Guid("70e102b0-5556-11ce-97c0-00aa0055595a")]
    [StandInFilter("Video Renderer", Cat.Legacy)]
    public class VideoRenderer : VideoRendererBase
    {
        public VideoRenderer() : base("Video Renderer")
        {
        }
    }

    [Guid("6bc1cffa-8fc1-4261-ac22-cfb4cc38db50")]
    [StandInFilter("Video Renderer", null)]
    public class VideoRendererDefault : VideoRendererBase
    {
        public VideoRendererDefault() : base("Video Renderer")
        {
        }
    }

    [Guid("51b4abf3-748f-4e3b-a276-c828330e926a")]
    [StandInFilter("Video Mixing Renderer 9", Cat.Legacy)]
    public class VideoMixingRenderer9 : VideoRendererBase, IVMRFilterConfig9, IVMRWindowlessControl9, IVMRMixerControl9, IVMRMixerBitmap9, IVMRDeinterlaceControl9
    {
        private static readonly Dictionary<Guid, VMR9DeinterlaceTech> Modes = new Dictionary<Guid, VMR9DeinterlaceTech>
        {
            { new Guid("335aa36e-7884-43a4-9c91-7f87faf3e37e"), VMR9DeinterlaceTech.BOBVerticalStretch },
            { new Guid("3c5323c1-6fb7-44f5-9081-056bf2ee449d"), VMR9DeinterlaceTech.BOBLineReplicate },
            { new Guid("a6bc2a2f-8b1c-4d2e-9f2b-45f7cd3a7e51"), VMR9DeinterlaceTech.MedianFiltering },
            { new Guid("0e85cb93-3046-4ff0-aecc-d58cb5f035fd"), VMR9DeinterlaceTech.PixelAdaptive }
        };

        private readonly Dictionary<int, NormalizedRect> outputRects = new Dictionary<int, NormalizedRect>();
        private readonly Dictionary<int, float> alphas = new Dictionary<int, float>();
        private readonly Dictionary<int, int> zOrders = new Dictionary<int, int>();
        private readonly Dictionary<int, Guid> deinterlace = new Dictionary<int, Guid>();
        private VMR9Mode mode = VMR9Mode.Windowed;
        private VMR9RenderPrefs renderPrefs;
        private VMR9MixerPrefs mixerPrefs = VMR9MixerPrefs.DecimateOutput | VMR9MixerPrefs.BiLinearFiltering | VMR9MixerPrefs.RenderTargetRGB;
        private VMR9DeinterlacePrefs deinterlacePrefs = VMR9DeinterlacePrefs.NextBest;
        private VMR9AspectRatioMode aspect = VMR9AspectRatioMode.None;
        private IntPtr clippingWindow;
        private DsRect videoSource = new DsRect(), videoDestination = new DsRect();
        private int background, border;

        public VideoMixingRenderer9() : base("Video Mixing Renderer 9")
        {
        }

        public VMR9AlphaBitmap AlphaBitmap { get; private set; }

        public bool HasAlphaBitmap { get; private set; }

        public IntPtr ClippingWindow => clippingWindow;

        public int SetImageCompositor(object lpVMRImgCompositor) => 0;

        public int SetNumberOfStreams(int dwMaxStreams)
        {
            if (Inputs.Any(p => p.IsConnected))
            {
                return HResult.VFW_E_WRONG_STATE;
            }

            for (int i = Inputs.Count(); i < dwMaxStreams; i++)
            {
                AddInputPin("VMR Input" + i, MediaType.Video);
            }

            return 0;
        }

        public int GetNumberOfStreams(out int pdwMaxStreams)
        {
            pdwMaxStreams = Inputs.Count();
            return 0;
        }

        public int SetRenderingPrefs(VMR9RenderPrefs dwRenderFlags)
        {
            renderPrefs = dwRenderFlags;
            return 0;
        }

        public int GetRenderingPrefs(out VMR9RenderPrefs pdwRenderFlags)
        {
            pdwRenderFlags = renderPrefs;
            return 0;
        }

        public int SetRenderingMode(VMR9Mode Mode)
        {
            mode = Mode;
            return 0;
        }

        public int GetRenderingMode(out VMR9Mode Mode)
        {
            Mode = mode;
            return 0;
        }

        public int GetNativeVideoSize(out int lpWidth, out int lpHeight, out int lpARWidth, out int lpARHeight)
        {
            int hr = GetVideoSize(out lpWidth, out lpHeight);
            lpARWidth = lpWidth;
            lpARHeight = lpHeight;
            return hr;
        }

        public int GetMinIdealVideoSize(out int lpWidth, out int lpHeight)
        {
            GetVideoSize(out lpWidth, out lpHeight);
            lpWidth /= 2;
            lpHeight /= 2;
            return 0;
        }

        public int GetMaxIdealVideoSize(out int lpWidth, out int lpHeight)
        {
            GetVideoSize(out lpWidth, out lpHeight);
            lpWidth *= 2;
            lpHeight *= 2;
            return 0;
        }

        public int SetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect)
        {
            if (lpSRCRect != null)
            {
                videoSource = new DsRect(lpSRCRect.Left, lpSRCRect.Top, lpSRCRect.Right, lpSRCRect.Bottom);
            }

            if (lpDSTRect != null)
            {
                videoDestination = new DsRect(lpDSTRect.Left, lpDSTRect.Top, lpDSTRect.Right, lpDSTRect.Bottom);
            }

            return 0;
        }

        public int GetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect)
        {
            foreach (var (to, from) in new[] { (lpSRCRect, videoSource), (lpDSTRect, videoDestination) })
            {
                if (to != null)
                {
                    to.Left = from.Left;
                    to.Top = from.Top;
                    to.Right = from.Right;
                    to.Bottom = from.Bottom;
                }
            }

            return 0;
        }

        public int GetAspectRatioMode(out VMR9AspectRatioMode lpAspectRatioMode)
        {
            lpAspectRatioMode = aspect;
            return 0;
        }

        public int SetAspectRatioMode(VMR9AspectRatioMode AspectRatioMode)
        {
            aspect = AspectRatioMode;
            return 0;
        }

        public int SetVideoClippingWindow(IntPtr hwnd)
        {
            clippingWindow = hwnd;
            return 0;
        }

        public int RepaintVideo(IntPtr hwnd, IntPtr hdc) => 0;

        public int DisplayModeChanged() => 0;

        public int GetCurrentImage(out IntPtr lpDib) => GetImage(out lpDib);

        public int SetBorderColor(int Clr)
        {
            border = Clr;
            return 0;
        }

        public int GetBorderColor(out int lpClr)
        {
            lpClr = border;
            return 0;
        }

        public int SetAlpha(int dwStreamID, float Alpha)
        {
            alphas[dwStreamID] = Alpha;
            return 0;
        }

        public int GetAlpha(int dwStreamID, out float pAlpha)
        {
            pAlpha = alphas.TryGetValue(dwStreamID, out var a) ? a : 1f;
            return 0;
        }

        public int SetZOrder(int dwStreamID, int dwZ)
        {
            zOrders[dwStreamID] = dwZ;
            return 0;
        }

        public int GetZOrder(int dwStreamID, out int pZ)
        {
            pZ = zOrders.TryGetValue(dwStreamID, out var z) ? z : dwStreamID;
            return 0;
        }

        public int SetOutputRect(int dwStreamID, ref NormalizedRect pRect)
        {
            outputRects[dwStreamID] = pRect;
            return 0;
        }

        public int GetOutputRect(int dwStreamID, out NormalizedRect pRect)
        {
            pRect = outputRects.TryGetValue(dwStreamID, out var r) ? r : new NormalizedRect(0, 0, 1, 1);
            return 0;
        }

        public int SetBackgroundClr(int ClrBkg)
        {
            background = ClrBkg;
            return 0;
        }

        public int GetBackgroundClr(out int lpClrBkg)
        {
            lpClrBkg = background;
            return 0;
        }

        public int SetMixingPrefs(VMR9MixerPrefs dwMixerPrefs)
        {
            mixerPrefs = dwMixerPrefs;
            return 0;
        }

        public int GetMixingPrefs(out VMR9MixerPrefs pdwMixerPrefs)
        {
            pdwMixerPrefs = mixerPrefs;
            return 0;
        }

        public int SetAlphaBitmap(ref VMR9AlphaBitmap pBmpParms)
        {
            HasAlphaBitmap = (pBmpParms.dwFlags & VMR9AlphaBitmapFlags.Disable) == 0;
            AlphaBitmap = pBmpParms;
            return 0;
        }

        public int UpdateAlphaBitmapParameters(ref VMR9AlphaBitmap pBmpParms) => SetAlphaBitmap(ref pBmpParms);

        public int GetAlphaBitmapParameters(out VMR9AlphaBitmap pBmpParms)
        {
            pBmpParms = AlphaBitmap;
            return 0;
        }

        public int GetNumberOfDeinterlaceModes(ref VMR9VideoDesc lpVideoDescription, ref int lpdwNumDeinterlaceModes, Guid[] lpDeinterlaceModes)
        {
            if (lpDeinterlaceModes == null)
            {
                lpdwNumDeinterlaceModes = Modes.Count;
                return 0;
            }

            var keys = Modes.Keys.ToArray();
            int n = Math.Min(Math.Min(lpdwNumDeinterlaceModes, keys.Length), lpDeinterlaceModes.Length);
            Array.Copy(keys, lpDeinterlaceModes, n);
            lpdwNumDeinterlaceModes = n;
            return 0;
        }

        public int GetDeinterlaceModeCaps(Guid lpDeinterlaceMode, ref VMR9VideoDesc lpVideoDescription, ref VMR9DeinterlaceCaps lpDeinterlaceCaps)
        {
            if (!Modes.TryGetValue(lpDeinterlaceMode, out var tech))
            {
                return HResult.E_INVALIDARG;
            }

            lpDeinterlaceCaps.DeinterlaceTechnology = tech;
            lpDeinterlaceCaps.dwNumPreviousOutputFrames = tech == VMR9DeinterlaceTech.PixelAdaptive ? 1 : 0;
            lpDeinterlaceCaps.dwNumForwardRefSamples = 0;
            lpDeinterlaceCaps.dwNumBackwardRefSamples = tech == VMR9DeinterlaceTech.PixelAdaptive ? 1 : 0;
            return 0;
        }

        public int GetDeinterlaceMode(int dwStreamID, out Guid lpDeinterlaceMode)
        {
            deinterlace.TryGetValue(dwStreamID, out lpDeinterlaceMode);
            return 0;
        }

        public int SetDeinterlaceMode(int dwStreamID, Guid lpDeinterlaceMode)
        {
            deinterlace[dwStreamID] = lpDeinterlaceMode;
            return 0;
        }

        public int GetDeinterlacePrefs(out VMR9DeinterlacePrefs lpdwDeinterlacePrefs)
        {
            lpdwDeinterlacePrefs = deinterlacePrefs;
            return 0;
        }

        public int SetDeinterlacePrefs(VMR9DeinterlacePrefs dwDeinterlacePrefs)
        {
            deinterlacePrefs = dwDeinterlacePrefs;
            return 0;
        }

        public int GetActualDeinterlaceMode(int dwStreamID, out Guid lpDeinterlaceMode) => GetDeinterlaceMode(dwStreamID, out lpDeinterlaceMode);
    }

    [Guid("5a804648-4f66-4867-9c43-4f5c822cf1b8")]
    [StandInFilter("Video Mixing Renderer 9", null)]
    public class VideoMixingRenderer9Config : VideoMixingRenderer9
    {
    }

    public abstract class AudioRendererBase : StandInFilter, IBasicAudio
    {
        private int volume, balance;

        protected AudioRendererBase(string name) : base(name)
        {
            AddInputPin("Audio Input pin (rendered)", MediaType.Audio);
        }

        public long BytesRendered { get; private set; }

        protected internal override void OnReceive(StandInPin input, MediaSample sample)
        {
            BytesRendered += sample.Length;
        }

        public int put_Volume(int lVolume)
        {
            if (lVolume < -10000 || lVolume > 0)
            {
                return HResult.E_INVALIDARG;
            }

            volume = lVolume;
            return 0;
        }

        public int get_Volume(out int plVolume)
        {
            plVolume = volume;
            return 0;
        }

        public int put_Balance(int lBalance)
        {
            if (lBalance < -10000 || lBalance > 10000)
            {
                return HResult.E_INVALIDARG;
            }

            balance = lBalance;
            return 0;
        }

        public int get_Balance(out int plBalance)
        {
            plBalance = balance;
            return 0;
        }
    }

    [Guid("79376820-07d0-11cf-a24d-0020afd79767")]
    [StandInFilter("Virtual Speakers 1", Cat.AudioRenderer)]
    public class DSoundRender : AudioRendererBase
    {
        public DSoundRender() : base("Virtual Speakers 1")
        {
        }
    }

    [Guid("e30629d1-27e5-11ce-875d-00608cb78066")]
    [StandInFilter("Virtual Speakers 2", Cat.AudioRenderer)]
    public class AudioRender : AudioRendererBase
    {
        public AudioRender() : base("Virtual Speakers 2")
        {
        }
    }
}
