// Stands in for the native encoders that pass their stream on (DV video, LAME MP3, WebM VP8, Vorbis): they keep their
// settings and pass the samples on.
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.DVEncoder), StandInFilter("DV Video Encoder", null)]
    public class DVEncoderFilter : NativeFilter
    {
        public DVEncoderFilter() : base("DV Video Encoder")
        {
            AddPassThrough(MediaType.Video);
        }
    }

    [Guid(VFNativeFilters.LameEncoder), StandInFilter("LAME Audio Encoder", null)]
    public class LameEncoderFilter : NativeFilter
    {
        public LameEncoderFilter() : base("LAME Audio Encoder")
        {
            AddPassThrough(MediaType.Audio);
        }
    }

    [Guid(VFNativeFilters.VP8Encoder), StandInFilter("WebM VP8 Encoder Filter", null)]
    public class VP8EncoderFilter : NativeFilter
    {
        public VP8EncoderFilter() : base("WebM VP8 Encoder Filter")
        {
            AddPassThrough(MediaType.Video);
        }
    }

    [Guid(VFNativeFilters.VorbisEncoder), StandInFilter("Vorbis Encoder", null)]
    public class VorbisEncoderFilter : NativeFilter
    {
        public VorbisEncoderFilter() : base("Vorbis Encoder")
        {
            AddPassThrough(MediaType.Audio);
        }
    }
}
