using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace VisioForge.MediaFramework
{
    // Conversions between bottom-up DIB frame buffers (DirectShow RGB) and bitmaps.
    public static class ImageHelper
    {
        /// <summary>
        /// Rows are padded to a multiple of 4 bytes, as DIB buffers require. For example, width 641
        /// at 24 bpp gives 1923 bytes, which rounds up to a stride of 1924.
        /// </summary>
        public static int GetStride(int width, PixelFormat pixelFormat)
        {
            return (width * Image.GetPixelFormatSize(pixelFormat) / 8 + 3) & ~3;
        }

        /// <summary>
        /// The frame is bottom-up, so its last row becomes the bitmap's first. The bitmap is
        /// replaced, and the old one disposed, only when its size or format differs; otherwise it
        /// is reused. frame must not be null.
        /// </summary>
        public static void ByteArrayToBitmap(byte[] frame, int width, int height, PixelFormat pixelFormat, ref Bitmap bitmap)
        {
            if (bitmap == null || bitmap.Width != width || bitmap.Height != height || bitmap.PixelFormat != pixelFormat)
            {
                bitmap?.Dispose();
                bitmap = new Bitmap(width, height, pixelFormat);
            }

            int stride = GetStride(width, pixelFormat);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, pixelFormat);
            try
            {
                // The copy length is capped by both strides. Data.Stride can be negative, hence
                // Abs.
                int row = Math.Min(stride, Math.Abs(data.Stride));
                for (int y = 0; y < height; y++)
                {
                    // For height 480, bitmap row 0 reads frame row 479 at offset 479 * stride.
                    int src = (height - 1 - y) * stride;
                    // A row that would read past the end of a short frame is skipped and not
                    // written.
                    if (src + row > frame.Length)
                    {
                        continue;
                    }

                    Marshal.Copy(frame, src, data.Scan0 + y * data.Stride, row);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>
        /// Writes the bitmap into a native bottom-up buffer. A null bitmap or a zero pointer makes
        /// this a no-op.
        /// </summary>
        public static void BitmapToIntPtr(ref Bitmap bitmap, int width, int height, PixelFormat pixelFormat, IntPtr buffer, int bufferLen)
        {
            if (bitmap == null || buffer == IntPtr.Zero)
            {
                return;
            }

            int stride = GetStride(width, pixelFormat);
            // Height and the lock width are clamped to the bitmap, but the buffer layout still
            // uses the stride of the requested width.
            height = Math.Min(height, bitmap.Height);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Math.Min(width, bitmap.Width), height), ImageLockMode.ReadOnly, pixelFormat);
            try
            {
                int row = Math.Min(stride, Math.Abs(data.Stride));
                var line = new byte[row];
                for (int y = 0; y < height; y++)
                {
                    // A row whose destination would overrun bufferLen is skipped, so a small
                    // buffer gets only its lower rows.
                    int dst = (height - 1 - y) * stride;
                    if (dst + row > bufferLen)
                    {
                        continue;
                    }

                    // Marshal.Copy has no pointer-to-pointer overload, so each row goes through a
                    // managed array.
                    Marshal.Copy(data.Scan0 + y * data.Stride, line, 0, row);
                    Marshal.Copy(line, 0, buffer + dst, row);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>
        /// The MIME match ignores case. Returns null when no installed encoder matches.
        /// </summary>
        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (string.Equals(codec.MimeType, mimeType, StringComparison.OrdinalIgnoreCase))
                {
                    return codec;
                }
            }

            return null;
        }
    }
}
