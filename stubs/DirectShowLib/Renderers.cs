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
        private WindowStyle style = WindowStyle.Overlapped | WindowStyle.Caption | WindowStyle.SysMenu | WindowStyle.ThickFrame;
        private OABool visible = OABool.False;
        private int left, top, width = 320, height = 240;
        private IntPtr owner;

        protected VideoRendererBase(string name) : base(name)
        {
            AddInputPin(name.StartsWith("Video Mixing") ? "VMR Input0" : "Input", MediaType.Video);
        }

        protected internal override bool AcceptInput(StandInPin pin, AMMediaType type)
        {
            var s = type?.subType ?? Guid.Empty;
            return base.AcceptInput(pin, type) && (Formats.IsRgb(s) || s == MediaSubType.YUY2 || s == MediaSubType.UYVY || s == MediaSubType.YV12
                || s == MediaSubType.I420 || s == MediaSubType.IYUV || s == MediaSubType.NV12);
        }

        public int FramesRendered { get; private set; }

        /// <summary>
        /// Only counts the sample; unlike the real renderers, nothing is drawn and the sample's
        /// presentation time is not waited for.
        /// </summary>
        protected internal override void OnReceive(StandInPin input, MediaSample sample)
        {
            FramesRendered++;
        }

        protected BitmapInfoHeader Header => Formats.GetVideoInfo(Inputs.First().ConnectedType)?.BmiHeader;

        /// <summary>
        /// These IVideoWindow setters only store their values; no window is created, parented,
        /// moved or shown as the real renderer's window would be.
        /// </summary>
        public int put_WindowStyle(WindowStyle windowStyle)
        {
            style = windowStyle;
            return 0;
        }

        public int put_Visible(OABool visible)
        {
            this.visible = visible;
            return 0;
        }

        public int put_Owner(IntPtr owner)
        {
            this.owner = owner;
            return 0;
        }

        public int SetWindowPosition(int left, int top, int width, int height)
        {
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;
            return 0;
        }

        public int GetVideoSize(out int pWidth, out int pHeight)
        {
            pWidth = Header?.Width ?? 0;
            pHeight = Math.Abs(Header?.Height ?? 0);
            return Header != null ? 0 : HResult.VFW_E_NOT_CONNECTED;
        }

        /// <summary>
        /// Both rectangles are ignored and success is returned, whereas the real IBasicVideo keeps
        /// them to crop and place the video.
        /// </summary>
        public int SetSourcePosition(int Left, int Top, int Width, int Height) => 0;

        public int SetDestinationPosition(int Left, int Top, int Width, int Height) => 0;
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
        /// <summary>
        /// A fixed table of modes, with fixed caps below, where the real VMR-9 asks the display
        /// driver which deinterlace modes it offers for the described video.
        /// </summary>
        private static readonly Dictionary<Guid, VMR9DeinterlaceTech> Modes = new Dictionary<Guid, VMR9DeinterlaceTech>
        {
            { new Guid("335aa36e-7884-43a4-9c91-7f87faf3e37e"), VMR9DeinterlaceTech.BOBVerticalStretch },
            { new Guid("3c5323c1-6fb7-44f5-9081-056bf2ee449d"), VMR9DeinterlaceTech.BOBLineReplicate },
            { new Guid("a6bc2a2f-8b1c-4d2e-9f2b-45f7cd3a7e51"), VMR9DeinterlaceTech.MedianFiltering },
            { new Guid("0e85cb93-3046-4ff0-aecc-d58cb5f035fd"), VMR9DeinterlaceTech.PixelAdaptive }
        };

        private readonly Dictionary<int, NormalizedRect> outputRects = new Dictionary<int, NormalizedRect>();
        private readonly Dictionary<int, Guid> deinterlace = new Dictionary<int, Guid>();
        private VMR9AspectRatioMode aspect = VMR9AspectRatioMode.None;
        private DsRect videoSource = new DsRect(), videoDestination = new DsRect();

        public VideoMixingRenderer9() : base("Video Mixing Renderer 9")
        {
        }

        public VMR9AlphaBitmap AlphaBitmap { get; private set; }

        public bool HasAlphaBitmap { get; private set; }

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

        /// <summary>
        /// The mode is ignored; the real VMR-9 switches between windowed, windowless and renderless
        /// rendering on this call.
        /// </summary>
        public int SetRenderingMode(VMR9Mode Mode) => 0;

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

        /// <summary>
        /// The clipping window and stream alpha are dropped; the real VMR-9 draws into that window
        /// and blends each stream with its alpha.
        /// </summary>
        public int SetVideoClippingWindow(IntPtr hwnd) => 0;

        public int SetAlpha(int dwStreamID, float Alpha) => 0;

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

        /// <summary>
        /// The bitmap is only kept in AlphaBitmap; the real mixer blends it over the video.
        /// </summary>
        public int SetAlphaBitmap(ref VMR9AlphaBitmap pBmpParms)
        {
            HasAlphaBitmap = (pBmpParms.dwFlags & VMR9AlphaBitmapFlags.Disable) == 0;
            AlphaBitmap = pBmpParms;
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

        /// <summary>
        /// Preferences are ignored here, while the real VMR-9 uses them to pick a fallback
        /// deinterlace mode.
        /// </summary>
        public int SetDeinterlacePrefs(VMR9DeinterlacePrefs dwDeinterlacePrefs) => 0;
    }

    public abstract class AudioRendererBase : StandInFilter, IBasicAudio
    {
        private int volume, balance;

        protected AudioRendererBase(string name) : base(name)
        {
            AddInputPin("Audio Input pin (rendered)", MediaType.Audio);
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
