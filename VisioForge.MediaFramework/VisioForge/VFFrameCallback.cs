using System;

namespace VisioForge.MediaFramework.VisioForge
{
    // Called by the effects filter for each video frame (bottom-up RGB, bitCount 24 or 32) before it goes downstream;
    // whatever the callee writes into the buffer goes downstream. Returning false drops the frame.
    public delegate bool VFFrameCallback(IntPtr buffer, int bufferLen, int width, int height, int bitCount, long time);
}
