/*
 * Holds a sample time, an unmanaged buffer pointer and its length, all set once by the
 * constructor; the pointer is stored as given and no data is copied.
 */
using System;

namespace VisioForge.MediaFramework.Classes
{
    public class SampleGrabberBufferCBEventArgs : EventArgs
    {
        public SampleGrabberBufferCBEventArgs(double sampleTime, IntPtr buffer, int bufferLen)
        {
            SampleTime = sampleTime;
            Buffer = buffer;
            BufferLen = bufferLen;
        }

        public double SampleTime { get; }

        public IntPtr Buffer { get; }

        public int BufferLen { get; }
    }
}
