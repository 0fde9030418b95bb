/*
 * Keeps one Graphics bound to the current bitmap. Any size change replaces both, so a Graphics
 * obtained earlier is disposed and must be read again. Dispose nulls both, after which Width and
 * Height throw.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using DirectShowLib.DirectX;

namespace VisioForge.MediaFramework.Classes
{
    // An on-screen-display layer: a transparent ARGB bitmap that text and images are drawn into, its position and its
    // transparency (0 invisible .. 255 opaque) for the renderer's mixer.
    public class VFOSDLayer : IDisposable
    {
        private Bitmap bitmap;

        public VFOSDLayer(int width, int height)
        {
            // Sizes below 1 are raised to 1, here and in the Width and Height setters, because a
            // zero-size Bitmap cannot be created.
            Resize(Math.Max(1, width), Math.Max(1, height));
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Width
        {
            get => bitmap.Width;
            set => Resize(Math.Max(1, value), bitmap.Height);
        }

        public int Height
        {
            get => bitmap.Height;
            set => Resize(bitmap.Width, Math.Max(1, value));
        }

        public int Transparency { get; set; } = 255;

        public Bitmap Bitmap => bitmap;

        public Image Image => bitmap;

        public Graphics Graphics { get; private set; }

        public Point Location => new Point(Left, Top);

        public IDirect3DSurface9 Surface { get; set; }

        public void Dispose()
        {
            Graphics?.Dispose();
            bitmap?.Dispose();
            Graphics = null;
            bitmap = null;
        }

        private void Resize(int width, int height)
        {
            // The same size is a no-op, so the existing Graphics stays valid.
            if (bitmap != null && bitmap.Width == width && bitmap.Height == height)
            {
                return;
            }

            var next = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            var g = Graphics.FromImage(next);
            g.Clear(Color.Transparent);
            if (bitmap != null)
            {
                // Old content is copied unscaled to the top-left before the old objects are
                // disposed. Resizing 100x50 to width 200 keeps the image on the left half and
                // leaves the right half transparent; shrinking crops.
                g.DrawImageUnscaled(bitmap, 0, 0);
                Graphics.Dispose();
                bitmap.Dispose();
            }

            bitmap = next;
            Graphics = g;
        }
    }
}
