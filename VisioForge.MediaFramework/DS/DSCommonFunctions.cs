/*
 * Forwards a PCM audio buffer to a VU meter, doing nothing when the meter is null, the buffer is
 * null or the length is not positive.
 */
using System;

namespace VisioForge.MediaFramework.DS
{
    public static class DSCommonFunctions
    {
        public static void RaisePCMAudioFrame(VUMeter meter, IntPtr buffer, int length)
        {
            if (meter != null && buffer != IntPtr.Zero && length > 0)
            {
                meter.ProcessPCM(buffer, length);
            }
        }
    }
}
