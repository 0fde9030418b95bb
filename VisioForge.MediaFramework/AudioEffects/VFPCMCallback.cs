using System;

namespace VisioForge.MediaFramework.AudioEffects
{
    // Called by the audio effects filter with each PCM buffer that passes through it.
    public delegate void VFPCMCallback(IntPtr buffer, int bufferLen, int sampleRate, int channels, int bitsPerSample);
}
