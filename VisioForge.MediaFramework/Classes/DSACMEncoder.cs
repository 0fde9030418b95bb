using System;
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
                SetAudioFormat(codec, BPS, Channels, SampleRate, CodecName);
            }

            return true;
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
