using System;
using System.IO;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSAVIEncoder : DSCompositeFilter
    {
        private readonly DSLameEncoder lame = new DSLameEncoder();

        private IBaseFilter fileWriter;

        private IPin videoIn;

        public DSAVIEncoder()
        {
            Name = "AVI Encoder";
            AudioEnabled = true;
        }

        public string Filename { get; set; }

        public bool VideoUseCompression { get; set; }

        public bool VideoUseCompressionDecodeUncompressedToRGB { get; set; }

        public string VideoCodec { get; set; }

        public bool AudioEnabled { get; set; }

        public int AudioBPS { get; set; }

        public int AudioChannels { get; set; }

        public int AudioSampleRate { get; set; }

        public string AudioCodec { get; set; }

        public bool AudioUseCompression { get; set; }

        public bool AudioUseLame { get; set; }

        public bool ForceVideoFormat { get; set; }

        public double ForcedVideoFrameRate { get; set; }

        public int ForcedVideoWidth { get; private set; }

        public int ForcedVideoHeight { get; private set; }

        public int AudioLameCBRBitrate { set { lame.CBRBitrate = value; } }

        public VFLameChannelsMode AudioLameChannelsMode { set { lame.ChannelsMode = value; } }

        public bool AudioLameCopyright { set { lame.Copyright = value; } }

        public bool AudioLameCRCProtected { set { lame.CRCProtected = value; } }

        public bool AudioLameDisableShortBlocks { set { lame.DisableShortBlocks = value; } }

        public bool AudioLameEnableXingVbrTag { set { lame.EnableXingVBRTag = value; } }

        public int AudioLameEncodingQuality { set { lame.EncodingQuality = value; } }

        public bool AudioLameForceMono { set { lame.ForceMono = value; } }

        public bool AudioLameKeepAllFrequencies { set { lame.KeepAllFrequencies = value; } }

        public bool AudioLameModeFixed { set { lame.ModeFixed = value; } }

        public bool AudioLameOriginal { set { lame.Original = value; } }

        public int AudioLameSampleRate { set { lame.SampleRate = value; } }

        public bool AudioLameStrictlyEnforceVBRMinBitrate { set { lame.StrictlyEnforceVBRMinBitrate = value; } }

        public bool AudioLameStrictIsoCompliance { set { lame.StrictISOCompliance = value; } }

        public int AudioLameVbrMaxBitrate { set { lame.VBRMaxBitrate = value; } }

        public int AudioLameVbrMinBitrate { set { lame.VBRMinBitrate = value; } }

        public bool AudioLameVBRMode { set { lame.VBRMode = value; } }

        public int AudioLameVbrQuality { set { lame.VBRQuality = value; } }

        public bool AudioLameVoiceEncodingMode { set { lame.VoiceEncodingMode = value; } }

        public override bool Init(IFilterGraph2 graph)
        {
            bool mkv = string.Equals(Path.GetExtension(Filename ?? string.Empty), ".mkv", StringComparison.OrdinalIgnoreCase);
            if (!CreateMain(graph, mkv ? VFNativeFilters.MatroskaMux : typeof(AviDest).GUID.ToString()))
            {
                return false;
            }

            fileWriter = AddPart(graph, typeof(FileWriter).GUID, "File Writer");
            return fileWriter != null && SetFile(fileWriter, Filename) == 0;
        }

        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            if (Filter == null || pin == null)
            {
                return unchecked((int)0x80004003);
            }

            if (ForceVideoFormat && ForcedVideoFrameRate > 0)
            {
                ForceFrameRate(pin);
            }

            IBaseFilter codec = VideoUseCompression ? AddCodec(graph, VideoCodec, false, true) : null;
            if (VideoUseCompression && codec == null)
            {
                RaiseError("Unable to add video codec " + VideoCodec);
                return unchecked((int)0x80004005);
            }

            int hr = ConnectThrough(graph, pin, codec, Filter, MediaType.Video);
            if (hr == 0)
            {
                videoIn = FindConnectedInput(MediaType.Video);
            }

            return hr;
        }

        private void ForceFrameRate(IPin pin)
        {
            IAMStreamConfig config = pin as IAMStreamConfig;
            AMMediaType type;
            if (config == null || config.GetFormat(out type) != 0 || type == null)
            {
                return;
            }

            if (type.formatType == FormatType.VideoInfo && type.formatPtr != IntPtr.Zero)
            {
                VideoInfoHeader info = (VideoInfoHeader)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader));
                info.AvgTimePerFrame = (long)(10000000 / ForcedVideoFrameRate);
                Marshal.StructureToPtr(info, type.formatPtr, false);
                config.SetFormat(type);
            }

            DsUtils.FreeAMMediaType(type);
        }

        private IPin FindConnectedInput(Guid majorType)
        {
            for (int i = 0; ; i++)
            {
                IPin pin = DsFindPin.ByDirection(Filter, PinDirection.Input, i);
                if (pin == null)
                {
                    return null;
                }

                AMMediaType type = new AMMediaType();
                bool match = pin.ConnectionMediaType(type) == 0 && type.majorType == majorType;
                DsUtils.FreeAMMediaType(type);
                if (match)
                {
                    return pin;
                }
            }
        }

        public int ConnectAudio(IFilterGraph2 graph, IPin pin)
        {
            if (Filter == null || pin == null || !AudioEnabled)
            {
                return unchecked((int)0x80004003);
            }

            if (AudioUseLame)
            {
                lame.AddDump = false;
                if (!lame.Init(graph))
                {
                    RaiseError("Unable to add LAME encoder");
                    return unchecked((int)0x80004005);
                }

                lame.ConnectIn(graph, pin);
                lame.Build(graph);
                IPin lameOut;
                lame.GetOut(out lameOut);
                int hr = ConnectPin(graph, lameOut, Filter, MediaType.Audio);
                DSHelper.ReleaseCOM(lameOut);
                return hr;
            }

            IBaseFilter codec = AudioUseCompression ? AddCodec(graph, AudioCodec, false, false) : null;
            if (AudioUseCompression && codec == null)
            {
                RaiseError("Unable to add audio codec " + AudioCodec);
                return unchecked((int)0x80004005);
            }

            SetAudioFormat(codec, AudioBPS, AudioChannels, AudioSampleRate, AudioCodec);
            return ConnectThrough(graph, pin, codec, Filter, MediaType.Audio);
        }

        public bool Build(IFilterGraph2 graph)
        {
            if (Filter == null || fileWriter == null)
            {
                return false;
            }

            int hr = ConnectFilters(graph, Filter, fileWriter, Guid.Empty);
            if (hr != 0)
            {
                RaiseError("Unable to connect AVI mux to file writer: " + DsError.GetErrorText(hr));
                return false;
            }

            int width, height;
            GetVideoSize(videoIn, out width, out height);
            ForcedVideoWidth = width;
            ForcedVideoHeight = height;
            return true;
        }

        public int ChangeFilename(string filename)
        {
            Filename = filename;
            return fileWriter == null ? unchecked((int)0x80004003) : SetFile(fileWriter, filename);
        }

        public override void Clear()
        {
            lame.Clear();
            DSHelper.ReleaseCOM(videoIn);
            videoIn = null;
            fileWriter = null;
            base.Clear();
        }
    }
}
