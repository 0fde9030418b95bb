// Stands in for the maker's native resize/crop DirectShow filter: crops, scales (nearest pixel) and letterboxes
// RGB24/RGB32 bottom-up frames to the size set through IVFResize.
using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid("7C4A6E1D-2B3F-4A58-9E61-5D0C8B2F3A71")]
    [StandInFilter("VisioForge Resize", null)]
    public class VFResizeFilter : TransformStandIn, IVFResize
    {
        private int newWidth;
        private int newHeight;
        private int mode;
        private bool letterbox;
        private int cropLeft;
        private int cropTop;
        private int cropRight;
        private int cropBottom;
        private int srcWidth;
        private int srcHeight;

        public VFResizeFilter() : base("VisioForge Resize", MediaType.Video)
        {
        }

        public int put_Resolution(int width, int height)
        {
            newWidth = width;
            newHeight = height;
            return 0;
        }

        public int put_ResizeMode(int resizeMode, bool letterBox)
        {
            mode = resizeMode;
            letterbox = letterBox;
            return 0;
        }

        public int put_Crop(int left, int top, int right, int bottom)
        {
            cropLeft = Math.Max(0, left);
            cropTop = Math.Max(0, top);
            cropRight = Math.Max(0, right);
            cropBottom = Math.Max(0, bottom);
            return 0;
        }

        public int put_SourceSize(int width, int height)
        {
            srcWidth = width;
            srcHeight = height;
            return 0;
        }

        private static bool Supported(AMMediaType mt, out VideoInfoHeader vih)
        {
            vih = Formats.GetVideoInfo(mt);
            return vih != null && (mt.subType == MediaSubType.RGB24 || mt.subType == MediaSubType.RGB32 || mt.subType == MediaSubType.ARGB32);
        }

        private void OutputSize(int w, int h, out int ow, out int oh)
        {
            ow = Math.Max(1, w - cropLeft - cropRight);
            oh = Math.Max(1, h - cropTop - cropBottom);
            if (mode != 0 && newWidth > 0 && newHeight > 0)
            {
                ow = newWidth;
                oh = newHeight;
            }
        }

        protected override AMMediaType OutputType(AMMediaType input)
        {
            if (!Supported(input, out VideoInfoHeader vih))
            {
                return input;
            }

            OutputSize(vih.BmiHeader.Width, Math.Abs(vih.BmiHeader.Height), out int ow, out int oh);
            return Formats.Video(input.subType, ow, oh, vih.BmiHeader.BitCount, vih.AvgTimePerFrame);
        }

        protected override void Transform(MediaSample sample)
        {
            if (!Supported(Input.ConnectedType, out VideoInfoHeader vih) || sample.Buffer == null)
            {
                return;
            }

            int bpp = vih.BmiHeader.BitCount / 8;
            int w = vih.BmiHeader.Width;
            int h = Math.Abs(vih.BmiHeader.Height);
            OutputSize(w, h, out int ow, out int oh);
            int cw = Math.Max(1, w - cropLeft - cropRight);
            int ch = Math.Max(1, h - cropTop - cropBottom);
            int stride = (w * bpp + 3) & ~3;
            int ostride = (ow * bpp + 3) & ~3;
            var output = new byte[ostride * oh];

            int dw = ow;
            int dh = oh;
            int sx0 = cropLeft;
            int sy0 = cropTop;
            int sw = cw;
            int sh = ch;
            if (mode != 0 && (letterbox || mode == 1))
            {
                double scale = letterbox ? Math.Min((double)ow / cw, (double)oh / ch) : Math.Max((double)ow / cw, (double)oh / ch);
                if (letterbox)
                {
                    dw = Math.Max(1, (int)(cw * scale));
                    dh = Math.Max(1, (int)(ch * scale));
                }
                else
                {
                    sw = Math.Max(1, (int)(ow / scale));
                    sh = Math.Max(1, (int)(oh / scale));
                    sx0 += (cw - sw) / 2;
                    sy0 += (ch - sh) / 2;
                }
            }

            int dx0 = (ow - dw) / 2;
            int dy0 = (oh - dh) / 2;
            for (int y = 0; y < dh; y++)
            {
                int sy = sy0 + y * sh / dh;
                int srcRow = (h - 1 - Math.Min(sy, h - 1)) * stride;
                int dstRow = (oh - 1 - (dy0 + y)) * ostride;
                for (int x = 0; x < dw; x++)
                {
                    int sx = Math.Min(sx0 + x * sw / dw, w - 1);
                    int s = srcRow + sx * bpp;
                    if (s + bpp <= sample.Length)
                    {
                        Buffer.BlockCopy(sample.Buffer, s, output, dstRow + (dx0 + x) * bpp, bpp);
                    }
                }
            }

            sample.Buffer = output;
            sample.Length = output.Length;
        }
    }
}
