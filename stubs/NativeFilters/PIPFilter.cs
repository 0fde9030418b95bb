// Stands in for the maker's picture-in-picture filter: the first input's frames go on, with the latest frame of the
// second input drawn into them at the set position and size (nearest pixel, optional flips and transparency) in the
// Dynamic mode and scaled to a quarter of the picture at the bottom right otherwise.
using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.PIP), StandInFilter("PIP", null)]
    public class PIPFilter : NativeFilter
    {
        private readonly StandInPin main;

        private readonly StandInPin layer;

        private readonly StandInPin output;

        private byte[] layerFrame;

        public PIPFilter() : base("PIP")
        {
            main = AddInputPin("Input 1", MediaType.Video);
            layer = AddInputPin("Input 2", MediaType.Video);
            output = AddOutputPin("Output", null);
        }

        protected override System.Collections.Generic.IList<AMMediaType> GetOutputTypes(StandInPin pin)
        {
            return pin == output ? (main.IsConnected ? new[] { main.ConnectedType } : new AMMediaType[0]) : base.GetOutputTypes(pin);
        }

        protected override void OnReceive(StandInPin input, MediaSample sample)
        {
            if (input == layer)
            {
                layerFrame = new byte[sample.Length];
                Buffer.BlockCopy(sample.Buffer, 0, layerFrame, 0, sample.Length);
                return;
            }

            if (layerFrame != null)
            {
                Compose(sample.Buffer);
            }

            if (output.IsConnected)
            {
                output.Deliver(sample);
            }
        }

        private void Compose(byte[] frame)
        {
            VideoInfoHeader dst = Formats.GetVideoInfo(main.ConnectedType), src = Formats.GetVideoInfo(layer.ConnectedType);
            if (dst == null || src == null || dst.BmiHeader.BitCount != src.BmiHeader.BitCount || dst.BmiHeader.BitCount < 24)
            {
                return;
            }

            int bpp = dst.BmiHeader.BitCount / 8, dw = dst.BmiHeader.Width, dh = Math.Abs(dst.BmiHeader.Height);
            int sw = src.BmiHeader.Width, sh = Math.Abs(src.BmiHeader.Height);
            int dstride = (dw * bpp + 3) & ~3, sstride = (sw * bpp + 3) & ~3;
            bool dynamic = Get("Mode", "Static") == "Dynamic";
            int x0 = dynamic ? Get("X", 0) : dw * 3 / 4, y0 = dynamic ? Get("Y", 0) : dh * 3 / 4;
            int w = dynamic ? Get("Width", sw) : dw / 4, h = dynamic ? Get("Height", sh) : dh / 4;
            int alpha = dynamic ? Get("PIPLayerAlpha", 255) : 255;
            bool flipX = Get("PIPLayerFlipX", false), flipY = Get("PIPLayerFlipY", false);
            byte[] source = layerFrame;
            if (w <= 0 || h <= 0 || source.Length < sstride * sh)
            {
                return;
            }

            for (int y = Math.Max(0, y0); y < Math.Min(dh, y0 + h); y++)
            {
                int sy = (y - y0) * sh / h;
                sy = flipY ? sy : sh - 1 - sy;
                int drow = (dh - 1 - y) * dstride;
                for (int x = Math.Max(0, x0); x < Math.Min(dw, x0 + w); x++)
                {
                    int sx = (x - x0) * sw / w;
                    sx = flipX ? sw - 1 - sx : sx;
                    int d = drow + x * bpp, s = sy * sstride + sx * bpp;
                    for (int c = 0; c < 3; c++)
                    {
                        frame[d + c] = (byte)((source[s + c] * alpha + frame[d + c] * (255 - alpha)) / 255);
                    }
                }
            }
        }
    }
}
