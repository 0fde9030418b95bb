using System;
using System.Drawing.Imaging;

namespace VisioForge.MediaFramework.Classes
{
    // A video frame in native memory (bottom-up RGB). What a handler writes into Buffer goes downstream; UpdateData
    // tells that it wrote.
    public class VideoFrameBufferEventArgs2 : EventArgs
    {
        public VideoFrameBufferEventArgs2(IntPtr buffer, int bufferLen, int width, int height, PixelFormat pixelFormat)
        {
            Buffer = buffer;
            BufferLen = bufferLen;
            Width = width;
            Height = height;
            PixelFormat = pixelFormat;
        }

        public IntPtr Buffer { get; }

        public int BufferLen { get; }

        public int Width { get; }

        public int Height { get; }

        public PixelFormat PixelFormat { get; }

        public bool UpdateData { get; set; }
    }
}
