// Stands in for the native multiplexers (Matroska, WebM, DV type 1, MPEG-2 program stream) and the FFMPEG encoder:
// video and audio inputs, one stream output for the file writer (the FFMPEG encoder writes its own file instead).
using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    public abstract class MuxFilter : NativeFilter
    {
        protected MuxFilter(string name, AMMediaType output) : base(name)
        {
            AddInputPin("Video", MediaType.Video, MediaType.Interleaved);
            AddInputPin("Audio", MediaType.Audio);
            if (output != null)
            {
                AddOutputPin("Output", output);
            }
        }
    }

    [Guid(VFNativeFilters.MatroskaMux), StandInFilter("Matroska Muxer", "083863F1-70DE-11D0-BD40-00A0C911CE86")]
    public class MatroskaMuxFilter : MuxFilter
    {
        public MatroskaMuxFilter() : base("Matroska Muxer", Formats.Stream(new Guid(VFNativeFilters.MatroskaMux)))
        {
        }
    }

    [Guid(VFNativeFilters.WebMMux), StandInFilter("WebM Muxer", null)]
    public class WebMMuxFilter : MuxFilter
    {
        public WebMMuxFilter() : base("WebM Muxer", Formats.Stream(new Guid(VFNativeFilters.WebMMux)))
        {
        }
    }

    [Guid(VFNativeFilters.DVMux), StandInFilter("DV Muxer", null)]
    public class DVMuxFilter : MuxFilter
    {
        public DVMuxFilter() : base("DV Muxer", Formats.Of(MediaType.Interleaved, MediaSubType.DVSD))
        {
        }
    }

    [Guid(VFNativeFilters.MPEG2Encoder), StandInFilter("MPEG-2 Encoder", null)]
    public class MPEG2EncoderFilter : MuxFilter
    {
        public MPEG2EncoderFilter() : base("MPEG-2 Encoder", Formats.Stream(MediaSubType.MPEG2_PROGRAM))
        {
        }
    }

    [Guid(VFNativeFilters.FFMPEGEncoder), StandInFilter("FFMPEG Encoder", null)]
    public class FFMPEGEncoderFilter : MuxFilter
    {
        public FFMPEGEncoderFilter() : base("FFMPEG Encoder", null)
        {
        }
    }
}
