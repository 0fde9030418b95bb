// Stands in for the installed codecs and third-party legacy filters: video and audio compressors (VfW/ACM wrappers,
// DV encoder), simple sources and processors, DMO video effects. They keep their settings, relabel the media type and
// pass the sample bytes on unchanged; nothing is encoded.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DirectShowLib.StandIn;

namespace DirectShowLib
{
    public enum DVDecoderResolution { Full = 1000, Half = 1001, Quarter = 1002 }

    [Guid("b8e8bd60-0bfe-11d0-af91-00aa00b67a42")]
    public interface IIPDVDec
    {
        int get_IPDisplay(out DVDecoderResolution displayPix);
        int put_IPDisplay(DVDecoderResolution displayPix);
    }

    public abstract class VideoCompressorStandIn : TransformStandIn, ISpecifyPropertyPages
    {
        private readonly Guid subType;

        protected VideoCompressorStandIn(string name, Guid subType) : base(name, MediaType.Video)
        {
            this.subType = subType;
        }

        protected override AMMediaType OutputType(AMMediaType input)
        {
            var v = Formats.GetVideoInfo(input);
            if (v == null)
            {
                return input;
            }

            // Every codec here claims 24 bits per pixel at the input's width, positive height and
            // frame time. A real compressor reports a format of its own.
            var mt = Formats.Video(subType, v.BmiHeader.Width, Math.Abs(v.BmiHeader.Height), 24, v.AvgTimePerFrame);
            mt.temporalCompression = true;
            mt.fixedSizeSamples = false;
            return mt;
        }

        public int GetPages(out DsCAUUID pPages) => PropertyPages.Get(out pPages, ClassId);
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e601")]
    [StandInFilter("Virtual MJPEG Video Encoder", Cat.VideoCompressor)]
    public class VirtualMjpegEncoder : VideoCompressorStandIn
    {
        public VirtualMjpegEncoder() : base("Virtual MJPEG Video Encoder", MediaSubType.MJPG)
        {
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e602")]
    [StandInFilter("Virtual H.264 Video Encoder", Cat.VideoCompressor)]
    public class VirtualH264Encoder : VideoCompressorStandIn
    {
        public VirtualH264Encoder() : base("Virtual H.264 Video Encoder", MediaSubType.H264)
        {
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e603")]
    [StandInFilter("Virtual Video Encoder", Cat.Legacy)]
    [StandInFilter("Virtual Video Encoder", Cat.VideoCompressor)]
    public class VirtualVideoEncoder : VideoCompressorStandIn
    {
        public VirtualVideoEncoder() : base("Virtual Video Encoder", new Guid("34363256-0000-0010-8000-00aa00389b71"))
        {
        }
    }

    [Guid("13aa3650-bb6f-11d0-afb9-00aa00b67a42")]
    [StandInFilter("DV Video Encoder", Cat.VideoCompressor)]
    [StandInFilter("DV Video Encoder", Cat.Legacy)]
    public class DVVideoEnc : VideoCompressorStandIn
    {
        public DVVideoEnc() : base("DV Video Encoder", MediaSubType.DVSD)
        {
        }
    }

    public abstract class AudioCompressorStandIn : TransformStandIn, ISpecifyPropertyPages
    {
        private readonly short formatTag;

        protected AudioCompressorStandIn(string name, short formatTag) : base(name, MediaType.Audio)
        {
            this.formatTag = formatTag;
        }

        protected override AMMediaType OutputType(AMMediaType input)
        {
            var wf = Formats.GetWaveFormat(input);
            if (wf == null)
            {
                return input;
            }

            // Only the format tag and the matching subtype change. The rest of the format is built
            // from the input's rate, channels and bits per sample as for PCM, while a real
            // compressor's format reports its own sizes and rates.
            var mt = Formats.Audio(wf.nSamplesPerSec, wf.nChannels, wf.wBitsPerSample);
            var sub = MediaSubType.PCM.ToByteArray();
            BitConverter.GetBytes((int)formatTag).CopyTo(sub, 0);
            mt.subType = new Guid(sub);
            wf.wFormatTag = formatTag;
            Formats.SetFormat(mt, wf);
            return mt;
        }

        // Before its input is connected the output offers the codec's own type over the default PCM format.
        protected internal override IList<AMMediaType> GetOutputTypes(StandInPin pin)
        {
            return pin == Output && !Input.IsConnected ? new[] { OutputType(Formats.Audio(44100, 2, 16)) } : base.GetOutputTypes(pin);
        }

        public int GetPages(out DsCAUUID pPages) => PropertyPages.Get(out pPages, ClassId);
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e611")]
    [StandInFilter("Virtual MP3 Encoder", Cat.AudioCompressor)]
    [StandInFilter("Virtual MP3 Encoder", Cat.Legacy)]
    public class VirtualMp3Encoder : AudioCompressorStandIn
    {
        public VirtualMp3Encoder() : base("Virtual MP3 Encoder", 0x55)
        {
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e612")]
    [StandInFilter("Virtual ADPCM Audio Encoder", Cat.AudioCompressor)]
    public class VirtualAdpcmEncoder : AudioCompressorStandIn
    {
        public VirtualAdpcmEncoder() : base("Virtual ADPCM Audio Encoder", 2)
        {
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e613")]
    [StandInFilter("Virtual GSM Audio Encoder", Cat.AudioCompressor)]
    public class VirtualGsmEncoder : AudioCompressorStandIn
    {
        public VirtualGsmEncoder() : base("Virtual GSM Audio Encoder", 0x31)
        {
        }
    }

    // The maker's own codecs and filters, whose (hidden) names the engine leaves out of its lists.
    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e614")]
    [StandInFilter("string_1716", Cat.AudioCompressor)]
    public class InternalAudioEncoder1 : VirtualAdpcmEncoder
    {
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e615")]
    [StandInFilter("string_1738", Cat.AudioCompressor)]
    public class InternalAudioEncoder2 : VirtualAdpcmEncoder
    {
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e604")]
    [StandInFilter("string_1748", Cat.VideoCompressor)]
    public class InternalVideoEncoder1 : VirtualMjpegEncoder
    {
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e605")]
    [StandInFilter("string_1770", Cat.VideoCompressor)]
    public class InternalVideoEncoder2 : VirtualMjpegEncoder
    {
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e626")]
    [StandInFilter("string_1780", Cat.Legacy)]
    public class InternalFilter : VirtualVideoProcessor
    {
    }

    // A capture card's hardware MPEG-2 encoder, found by name as the device's internal encoder.
    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e606")]
    [StandInFilter("Virtual MPEG-2 Hardware Encoder", "19689bf6-c384-48fd-ad51-90e58c79f70b")]
    [StandInFilter("Virtual MPEG-2 Hardware Encoder", "4bddca25-5d8d-47c4-b307-27e9979dccad")]
    public class VirtualMpeg2HardwareEncoder : VideoCompressorStandIn
    {
        public VirtualMpeg2HardwareEncoder() : base("Virtual MPEG-2 Hardware Encoder", MediaSubType.MPEG2_VIDEO)
        {
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e621")]
    [StandInFilter("Virtual Video Source Filter", Cat.Legacy)]
    public class VirtualVideoSource : SourceStandIn
    {
        public VirtualVideoSource() : base("Virtual Video Source Filter")
        {
            var pin = AddOutputPin("Output", Formats.Video(MediaSubType.RGB24, 640, 480, 24, 333333));
            pin.MediaTypes.Add(Formats.Video(MediaSubType.RGB32, 640, 480, 32, 333333));
            pin.Category = PinCategory.Capture;
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e622")]
    [StandInFilter("Virtual Audio Source Filter", Cat.Legacy)]
    public class VirtualAudioSource : SourceStandIn
    {
        public VirtualAudioSource() : base("Virtual Audio Source Filter")
        {
            AddOutputPin("Output", Formats.Audio(44100, 2, 16)).Category = PinCategory.Capture;
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e623")]
    [StandInFilter("Virtual Video Processor", Cat.Legacy)]
    public class VirtualVideoProcessor : TransformStandIn
    {
        public VirtualVideoProcessor() : this("Virtual Video Processor")
        {
        }

        protected VirtualVideoProcessor(string name) : base(name, MediaType.Video)
        {
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e624")]
    [StandInFilter("Virtual Audio Processor", Cat.Legacy)]
    public class VirtualAudioProcessor : TransformStandIn
    {
        public VirtualAudioProcessor() : base("Virtual Audio Processor", MediaType.Audio)
        {
        }
    }

    [Guid("9850a290-101c-11cf-9e26-00a0c9223196")]
    [StandInFilter("Virtual Video Pass-through", null)]
    public class VirtualVideoPassThrough : VirtualVideoProcessor
    {
        public VirtualVideoPassThrough() : base("Virtual Video Pass-through")
        {
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e625")]
    [StandInFilter("string_2280", Cat.Legacy)]
    public class VirtualIPCameraHelper : VirtualVideoProcessor
    {
        public VirtualIPCameraHelper() : base("string_2280")
        {
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e631")]
    [StandInFilter("Virtual DMO Video Effect 1", "d990ee14-776c-4723-be46-3da2f56f10b9")]
    public class VirtualDmoEffect1 : VirtualVideoProcessor
    {
        public VirtualDmoEffect1() : base("Virtual DMO Video Effect 1")
        {
        }
    }

    [Guid("3a7c2e10-5b4d-4c8e-9f01-a2b3c4d5e632")]
    [StandInFilter("Virtual DMO Video Effect 2", "d990ee14-776c-4723-be46-3da2f56f10b9")]
    public class VirtualDmoEffect2 : VirtualVideoProcessor
    {
        public VirtualDmoEffect2() : base("Virtual DMO Video Effect 2")
        {
        }
    }
}
