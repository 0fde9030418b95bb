using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSACMEncoder : DSCompositeFilter
    {
        private IBaseFilter codec;

        private IBaseFilter wavDest;

        public DSACMEncoder()
        {
            Name = "ACM Encoder";
        }

        public int BPS { get; set; }

        public int Channels { get; set; }

        public int SampleRate { get; set; }

        public string CodecName { get; set; }

        public string EncoderName { get { return CodecName; } set { CodecName = value; } }

        public string Filename { get; set; }

        public string FileName { get { return Filename; } set { Filename = value; } }

        public bool AddDump { get; set; }

        public bool AddFileWriter { get { return AddDump; } set { AddDump = value; } }

        public override bool Init(IFilterGraph2 graph)
        {
            if (!CreateMain(graph, VFNativeFilters.WavDest))
            {
                return false;
            }

            wavDest = Filter;
            if (!string.IsNullOrEmpty(CodecName))
            {
                codec = AddCodec(graph, CodecName, false, false);
                if (codec == null)
                {
                    return false;
                }

                Filter = codec;
                SetFormat(codec);
            }

            return true;
        }

        private void SetFormat(IBaseFilter filter)
        {
            IAMStreamConfig config = FreePin(filter, PinDirection.Output, Guid.Empty) as IAMStreamConfig;
            if (config == null || Channels <= 0 || SampleRate <= 0)
            {
                return;
            }

            int bits = BPS > 0 ? BPS : 16;
            WaveFormatEx format = new WaveFormatEx
            {
                wFormatTag = 1,
                nChannels = (short)Channels,
                nSamplesPerSec = SampleRate,
                wBitsPerSample = (short)bits,
                nBlockAlign = (short)(Channels * bits / 8),
                nAvgBytesPerSec = SampleRate * Channels * bits / 8
            };
            AMMediaType type = new AMMediaType
            {
                majorType = MediaType.Audio,
                subType = MediaSubType.PCM,
                formatType = FormatType.WaveEx,
                fixedSizeSamples = true,
                sampleSize = format.nBlockAlign,
                formatSize = Marshal.SizeOf(format),
                formatPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(format))
            };
            Marshal.StructureToPtr(format, type.formatPtr, false);
            if (config.SetFormat(type) != 0)
            {
                RaiseError("Unable to set audio format of " + CodecName);
            }

            DsUtils.FreeAMMediaType(type);
        }

        public bool Build(IFilterGraph2 graph)
        {
            if (wavDest == null)
            {
                return false;
            }

            if (codec != null && ConnectFilters(graph, codec, wavDest, MediaType.Audio) != 0)
            {
                RaiseError("Unable to connect audio encoder " + CodecName);
                return false;
            }

            if (!AddDump)
            {
                return true;
            }

            IBaseFilter writer = AddPart(graph, typeof(FileWriter).GUID, "File Writer");
            if (writer == null || SetFile(writer, Filename) != 0 || ConnectFilters(graph, wavDest, writer, Guid.Empty) != 0)
            {
                RaiseError("Unable to connect file writer");
                return false;
            }

            return true;
        }

        public override void Clear()
        {
            if (wavDest != null)
            {
                Filter = wavDest;
            }

            codec = null;
            wavDest = null;
            base.Clear();
        }
    }
}
