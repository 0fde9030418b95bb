using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace VisioForge.Types
{
    public class ErrorsEventArgs : EventArgs
    {
        public ErrorsEventArgs(string message, string source = null)
        {
            Message = message;
            Source = source;
        }

        public string Message { get; }

        public string Source { get; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Source) ? Message : Source + ": " + Message;
        }
    }

    public class AudioFrameBufferEventArgs : EventArgs
    {
        public AudioFrameBufferEventArgs(IntPtr buffer, int bufferLen, int sampleRate, int channels, int bitsPerSample, int formatTag)
        {
            Buffer = buffer;
            BufferLen = bufferLen;
            SampleRate = sampleRate;
            Channels = channels;
            BitsPerSample = bitsPerSample;
        }

        public IntPtr Buffer { get; }

        public int BufferLen { get; }

        public int SampleRate { get; }

        public int Channels { get; }

        public int BitsPerSample { get; }
    }

    public class VideoFrameBufferEventArgs : EventArgs
    {
        public VideoFrameBufferEventArgs(ref byte[] frame, int bufferLen, int width, int height, PixelFormat pixelFormat, ref bool updateData)
        {
            Frame = frame;
            BufferLen = bufferLen;
            Width = width;
            Height = height;
            PixelFormat = pixelFormat;
            UpdateData = updateData;
        }

        public byte[] Frame { get; }

        public int BufferLen { get; }

        public int Width { get; }

        public int Height { get; }

        public PixelFormat PixelFormat { get; }

        public bool UpdateData { get; set; }
    }

    public class VideoFrameBitmapEventArgs : EventArgs
    {
        public VideoFrameBitmapEventArgs(ref Bitmap frame, ref bool updateData)
        {
            Frame = frame;
            UpdateData = updateData;
        }

        public Bitmap Frame { get; }

        public bool UpdateData { get; set; }
    }

    public class VUMeterEventArgs : EventArgs
    {
        // Peak level per channel, 0 (silence) to 1 (full scale).
        public VUMeterEventArgs(double[] levels)
        {
            Levels = levels ?? new double[0];
        }

        public double[] Levels { get; }
    }

    public class MotionDetectionEventArgs : EventArgs
    {
        // Share of the frame that changed, 0 to 1.
        public MotionDetectionEventArgs(float level)
        {
            Level = level;
        }

        public float Level { get; }
    }

    public class AFMotionDetectionEventArgs : EventArgs
    {
        // Share of the frame that changed, 0 to 1.
        public AFMotionDetectionEventArgs(float level)
        {
            Level = level;
        }

        public float Level { get; }
    }

    public class TVTunerTuneChannelsEventArgs : EventArgs
    {
    }

    public class VFBDATuningParameters
    {
    }
}

namespace VisioForge.Types.VideoCapture
{
    public static class VideoCaptureTypes
    {
    }
}
