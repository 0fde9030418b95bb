/*
 * Creates and drives a video renderer filter: the legacy video renderer, VMR-9, EVR, or a null
 * renderer for WPF or for no output. It maps its window, stretch, zoom, flip and deinterlace
 * properties onto that renderer's own interfaces. Init_Lib picks the renderer kind. SetWindow
 * takes the control's handle and size, creates the filter and, for VMR-9, sets windowless mode and
 * the stream count. Update_Renderer then calls the matching Update method, which recomputes the
 * source and destination rectangles from the current properties, while Init_None installs a null
 * renderer that Update_Renderer leaves alone.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DirectShowLib;
using MediaFoundation;
using MediaFoundation.EVR;
using MediaFoundation.Misc;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSScreen : DSBaseFilter
    {
        /// <summary>
        /// Stream index passed to SetDeinterlaceMode so the chosen mode applies to every stream.
        /// </summary>
        private const int AllStreams = -1;

        private VFVideoRenderer renderer;

        /// <summary>
        /// Set by Init_None so that Update_Renderer skips all configuration; Init_Lib and Clear
        /// reset it.
        /// </summary>
        private bool noRenderer;

        public DSScreen()
        {
            Name = "Video Renderer";
        }

        public IntPtr ScreenHandle { get; set; }

        public IntPtr Handle
        {
            get => ScreenHandle;
            set => ScreenHandle = value;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public int VideoInWidth { get; set; }

        public int VideoInHeight { get; set; }

        public bool Stretch { get; set; }

        public bool FlipHorizontal { get; set; }

        public bool FlipVertical { get; set; }

        public int ZoomValue { get; set; }

        public int ZoomShiftX { get; set; }

        public int ZoomShiftY { get; set; }

        public string DeinterlaceMode { get; set; }

        public bool DeinterlaceUseDefault { get; set; } = true;

        public bool Enabled { get; set; } = true;

        public VFRect ForcedRect { get; set; }

        public int Streams { get; private set; } = 1;

        public IBaseFilter dsVideoRenderer => Filter;

        public IBaseFilter VideoRenderer => Filter;

        /// <summary>
        /// Looked up again on every read from the EVR mixer service. It is null when the filter
        /// lacks IMFGetService or the service is missing.
        /// </summary>
        public object dsMFMixerBitmap => GetService(MFServices.MR_VIDEO_MIXER_SERVICE, typeof(IMFVideoMixerBitmap).GUID);

        public object pColorRenderer => dsMFMixerBitmap;

        private object GetService(Guid service, Guid iid)
        {
            object result = null;
            // A failing HRESULT discards whatever the out parameter received, so callers see null
            // on any failure.
            if (Filter is IMFGetService getService && getService.GetService(service, iid, out result) != 0)
            {
                result = null;
            }

            return result;
        }

        public void SetScreenFlags(bool flags)
        {
        }

        public void SetFlipXImage(bool flip)
        {
            FlipHorizontal = flip;
        }

        public void SetStretchMode(bool stretch)
        {
            Stretch = stretch;
        }

        public void Init_Lib(VFVideoRenderer videoRenderer)
        {
            renderer = videoRenderer;
            noRenderer = false;
        }

        public void Init_None(IFilterGraph2 graph)
        {
            Name = "Null Renderer";
            Init(graph, DSNullRenderer.CLSID_NullRenderer);
            noRenderer = true;
        }

        private Guid RendererClsid
        {
            get
            {
                switch (renderer)
                {
                    // WPF output uses the null renderer's class ID, and any other value, including
                    // the default, falls back to the legacy video renderer.
                    case VFVideoRenderer.VMR9: return new Guid(Video_Renderers.VMR9_Clsid);
                    case VFVideoRenderer.EVR: return typeof(EnhancedVideoRenderer).GUID;
                    case VFVideoRenderer.WPF: return DSNullRenderer.CLSID_NullRenderer;
                    default: return new Guid(Video_Renderers.VR_Clsid);
                }
            }
        }

        public void SetWindow(Control control, IFilterGraph2 graph, int pipCount)
        {
            if (control != null)
            {
                ScreenHandle = control.Handle;
                Width = control.Width;
                Height = control.Height;
            }

            // One stream for the main video plus one per picture-in-picture input: pipCount 2
            // gives 3 streams, and zero or a negative count gives 1.
            Streams = pipCount > 0 ? pipCount + 1 : 1;
            Name = renderer == VFVideoRenderer.VMR9 ? Video_Renderers.VMR9_Name : renderer == VFVideoRenderer.EVR ? Video_Renderers.EVR_Name : Video_Renderers.VR_Name;
            if (!Init(graph, RendererClsid))
            {
                return;
            }

            // VMR-9 is switched to windowless mode and given its stream count right after
            // creation. If either step fails it is reported, and the clipping window is still set.
            if (renderer == VFVideoRenderer.VMR9 && Filter is IVMRFilterConfig9 config)
            {
                int hr = config.SetRenderingMode(VMR9Mode.Windowless);
                if (hr >= 0)
                {
                    hr = config.SetNumberOfStreams(Math.Max(Streams, 1));
                }

                if (hr < 0)
                {
                    RaiseError("Unable to configure VMR-9: " + DsError.GetErrorText(hr));
                }

                (Filter as IVMRWindowlessControl9)?.SetVideoClippingWindow(ScreenHandle);
            }
        }

        private Rectangle DestinationRect()
        {
            // Negative control sizes are clamped to zero, so the rectangles never get negative
            // extent.
            int w = Math.Max(Width, 0);
            int h = Math.Max(Height, 0);
            // A forced rectangle overrides both stretching and letterboxing.
            if (ForcedRect != null)
            {
                return Rectangle.FromLTRB((int)ForcedRect.Left, (int)ForcedRect.Top, (int)ForcedRect.Right, (int)ForcedRect.Bottom);
            }

            // Without a known input size the aspect ratio cannot be kept, so the full client area
            // is used, as with Stretch.
            if (Stretch || VideoInWidth <= 0 || VideoInHeight <= 0)
            {
                return new Rectangle(0, 0, w, h);
            }

            return DSHelper.GetLetterboxCoordinates(w, h, VideoInWidth, VideoInHeight).ToRectangle();
        }

        private Rectangle SourceRect()
        {
            int w = Math.Max(VideoInWidth, 0);
            int h = Math.Max(VideoInHeight, 0);
            // ZoomValue is a percentage added to 1. For 1920x1080 input and ZoomValue 100 the
            // factor is 2, the visible part is 960x540, and it starts centred at 480,270.
            // ZoomShiftX and ZoomShiftY then move it, clamped so it stays inside the frame.
            if (ZoomValue <= 0 || w == 0 || h == 0)
            {
                return new Rectangle(0, 0, w, h);
            }

            double factor = 1 + ZoomValue / 100.0;
            // Math.Max(1, ...) keeps the zoomed size at least one pixel for very large zoom
            // values.
            int zw = Math.Max(1, (int)(w / factor));
            int zh = Math.Max(1, (int)(h / factor));
            int left = Math.Max(0, Math.Min(w - zw, (w - zw) / 2 + ZoomShiftX));
            int top = Math.Max(0, Math.Min(h - zh, (h - zh) / 2 + ZoomShiftY));
            return new Rectangle(left, top, zw, zh);
        }

        private NormalizedRect FlipRect()
        {
            // Swapping 0 and 1 on an axis gives a mirrored normalized output rectangle, so the
            // mixer draws stream 0 reversed along that axis.
            return new NormalizedRect
            {
                left = FlipHorizontal ? 1 : 0,
                right = FlipHorizontal ? 0 : 1,
                top = FlipVertical ? 1 : 0,
                bottom = FlipVertical ? 0 : 1
            };
        }

        public void Update_Renderer(IFilterGraph2 graph)
        {
            // With no renderer filter, or with the null renderer from Init_None, there is nothing
            // to position.
            if (Filter == null || noRenderer)
            {
                return;
            }

            switch (renderer)
            {
                case VFVideoRenderer.VMR9:
                    Update_VMR9(graph);
                    break;
                case VFVideoRenderer.EVR:
                    Update_EVR(graph);
                    break;
                case VFVideoRenderer.WPF:
                    break;
                default:
                    Update_VR(graph);
                    break;
            }
        }

        public void Update_VR(IFilterGraph2 graph)
        {
            // The window and video interfaces are taken from the filter first and otherwise from
            // the graph, which also exposes them for its renderer.
            IVideoWindow window = Filter as IVideoWindow ?? graph as IVideoWindow;
            IBasicVideo video = Filter as IBasicVideo ?? graph as IBasicVideo;
            if (window != null && ScreenHandle != IntPtr.Zero)
            {
                window.put_Owner(ScreenHandle);
                window.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipChildren | WindowStyle.ClipSiblings);
                window.SetWindowPosition(0, 0, Width, Height);
                window.put_Visible(Enabled ? OABool.True : OABool.False);
            }

            if (video != null)
            {
                Rectangle src = SourceRect();
                Rectangle dst = DestinationRect();
                // Zero-sized rectangles are skipped rather than sent; this happens while the input
                // or control size is still unknown.
                if (src.Width > 0 && src.Height > 0)
                {
                    video.SetSourcePosition(src.Left, src.Top, src.Width, src.Height);
                }

                if (dst.Width > 0 && dst.Height > 0)
                {
                    video.SetDestinationPosition(dst.Left, dst.Top, dst.Width, dst.Height);
                }
            }
        }

        public void Update_VMR9(IFilterGraph2 graph)
        {
            if (Filter is IVMRWindowlessControl9 windowless)
            {
                windowless.SetVideoClippingWindow(ScreenHandle);
                // Letterboxing is left to VMR-9 through the aspect mode, so only the zoomed source
                // rectangle is computed here and the destination is always the whole control.
                windowless.SetAspectRatioMode(Stretch ? VMR9AspectRatioMode.None : VMR9AspectRatioMode.LetterBox);
                Rectangle src = SourceRect();
                // A zero-width source rectangle passes null, which leaves the full source frame in
                // use.
                int hr = windowless.SetVideoPosition(src.Width > 0 ? new DsRect(src) : null, new DsRect(0, 0, Math.Max(Width, 0), Math.Max(Height, 0)));
                if (hr < 0)
                {
                    RaiseError("Unable to set VMR-9 video position: " + DsError.GetErrorText(hr));
                }
            }

            // Flip and Enabled apply to stream 0 only, and are skipped once picture-in-picture
            // streams exist. Enabled false sets alpha 0, which hides the video without stopping
            // it.
            if (Filter is IVMRMixerControl9 mixer && Streams == 1)
            {
                NormalizedRect rect = FlipRect();
                mixer.SetOutputRect(0, ref rect);
                mixer.SetAlpha(0, Enabled ? 1.0f : 0.0f);
            }

            ApplyDeinterlace();
        }

        public void Update_EVR(IFilterGraph2 graph)
        {
            // Without the EVR display control service nothing is configured and no error is
            // raised.
            if (!(GetService(MFServices.MR_VIDEO_RENDER_SERVICE, typeof(IMFVideoDisplayControl).GUID) is IMFVideoDisplayControl display))
            {
                return;
            }

            display.SetVideoWindow(ScreenHandle);
            display.SetAspectRatioMode(Stretch ? MFVideoAspectRatioMode.None : MFVideoAspectRatioMode.PreservePicture);
            Rectangle src = SourceRect();
            // EVR takes the source as fractions of the input frame. The 960x540 zoom window at
            // 480,270 on 1920x1080 becomes 0.25, 0.25, 0.75, 0.75, and an unknown input size means
            // the whole frame.
            var source = VideoInWidth > 0 && VideoInHeight > 0
                ? new MFVideoNormalizedRect((float)src.Left / VideoInWidth, (float)src.Top / VideoInHeight, (float)src.Right / VideoInWidth, (float)src.Bottom / VideoInHeight)
                : new MFVideoNormalizedRect(0, 0, 1, 1);
            // Flipping swaps the left and right fractions (and below, top and bottom), so EVR
            // reads the source rectangle mirrored.
            if (FlipHorizontal)
            {
                source = new MFVideoNormalizedRect(source.right, source.top, source.left, source.bottom);
            }

            if (FlipVertical)
            {
                source = new MFVideoNormalizedRect(source.left, source.bottom, source.right, source.top);
            }

            int hr = display.SetVideoPosition(source, new MFRect(0, 0, Math.Max(Width, 0), Math.Max(Height, 0)));
            if (hr < 0)
            {
                RaiseError("Unable to set EVR video position: " + DsError.GetErrorText(hr));
            }
        }

        private void ApplyDeinterlace()
        {
            if (!(Filter is IVMRDeinterlaceControl9 control))
            {
                return;
            }

            // Unless a mode name is given and DeinterlaceUseDefault is off, the renderer is left
            // to pick the next best mode.
            if (DeinterlaceUseDefault || string.IsNullOrEmpty(DeinterlaceMode))
            {
                control.SetDeinterlacePrefs(VMR9DeinterlacePrefs.NextBest);
                return;
            }

            // The sample size is clamped to at least 1, so the query carries a valid size even
            // before the input size is known.
            var desc = new VMR9VideoDesc
            {
                dwSize = Marshal.SizeOf(typeof(VMR9VideoDesc)),
                dwSampleWidth = Math.Max(VideoInWidth, 1),
                dwSampleHeight = Math.Max(VideoInHeight, 1),
                SampleFormat = VMR9SampleFormat.FieldInterleavedEvenFirst
            };
            int count = 0;
            // The mode list is read in two calls: first with a null array to learn the count, then
            // with an array of that size.
            if (control.GetNumberOfDeinterlaceModes(ref desc, ref count, null) != 0 || count <= 0)
            {
                return;
            }

            var modes = new Guid[count];
            control.GetNumberOfDeinterlaceModes(ref desc, ref count, modes);
            foreach (Guid mode in modes)
            {
                var caps = new VMR9DeinterlaceCaps { dwSize = Marshal.SizeOf(typeof(VMR9DeinterlaceCaps)) };
                // A mode is chosen when its deinterlace technology's name equals DeinterlaceMode
                // exactly; if none matches, the current mode stays.
                if (control.GetDeinterlaceModeCaps(mode, ref desc, ref caps) == 0 && caps.DeinterlaceTechnology.ToString() == DeinterlaceMode)
                {
                    control.SetDeinterlaceMode(AllStreams, mode);
                    return;
                }
            }
        }

        public override void Clear()
        {
            // Only the null-renderer flag is reset; the renderer kind chosen by Init_Lib survives
            // Clear.
            noRenderer = false;
            base.Clear();
        }
    }
}
