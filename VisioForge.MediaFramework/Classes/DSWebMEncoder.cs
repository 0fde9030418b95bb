/*
 * Builds a WebM chain in the graph. A VP8 encoder and, when RecordAudio is set, a Vorbis encoder
 * feed the muxer, which feeds a file writer opened on Filename. Build must run first. InitIntf
 * then pushes the kept settings to the encoders, and the Connect methods wire the pins. Clear only
 * drops the part references before base cleanup.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSWebMEncoder : DSCompositeFilter
    {
        private IBaseFilter vp8;

        private IBaseFilter vorbis;

        private IBaseFilter fileWriter;

        public DSWebMEncoder()
        {
            Name = "WebM Muxer";
        }

        public string Filename { get; set; }

        public bool RecordAudio { get; set; }

        public int VideoBitrate { set { Keep(value); } }

        public VP8QualityMode VP8_VideoRateControlMode { set { Keep(value); } }

        public VP8EndUsageMode VP8_VideoEndUsageMode { set { Keep(value); } }

        public int VP8_ThreadCount { set { Keep(value); } }

        public VFVorbisMode WebM_AudioMode { set { Keep(value); } }

        public int WebM_AudioQuality { set { Keep(value); } }

        public int WebM_AudioAvgBitRate { set { Keep(value); } }

        public int WebM_AudioMinBitRate { set { Keep(value); } }

        public int WebM_AudioMaxBitRate { set { Keep(value); } }

        public bool Build(IFilterGraph2 graph)
        {
            if (!CreateMain(graph, VFNativeFilters.WebMMux))
            {
                return false;
            }

            vp8 = AddPart(graph, VFNativeFilters.VP8Encoder, "VP8 Encoder");
            vorbis = RecordAudio ? AddPart(graph, VFNativeFilters.VorbisEncoder, "Vorbis Encoder") : null;
            fileWriter = AddPart(graph, typeof(FileWriter).GUID, "File Writer");
            // Succeeds only if every required part was added, with Vorbis required only when
            // recording audio. SetFile is evaluated last, so a missing part skips it.
            return vp8 != null && fileWriter != null && (vorbis != null || !RecordAudio) && SetFile(fileWriter, Filename) == 0;
        }

        /// <summary>
        /// Declared new, so a call through a base-class reference runs the base InitIntf, not this
        /// one.
        /// </summary>
        public new void InitIntf()
        {
            // Names starting with "WebM_Audio" (ordinal, case-sensitive) go only to Vorbis and all
            // others only to VP8, so "VP8_ThreadCount" goes to VP8. If the VP8 push fails, the
            // Vorbis push is skipped.
            if (PushSettings(vp8, name => !name.StartsWith("WebM_Audio", StringComparison.Ordinal)) != 0
                || RecordAudio && PushSettings(vorbis, name => name.StartsWith("WebM_Audio", StringComparison.Ordinal)) != 0)
            {
                RaiseError("WebM encoder interfaces are not available");
            }
        }

        public int ConnectVideo(IFilterGraph2 graph, IPin pin)
        {
            int hr = ConnectThrough(graph, pin, vp8, Filter, MediaType.Video);
            if (hr != 0)
            {
                RaiseError("Unable to connect VP8 encoder");
            }

            return hr;
        }

        public int ConnectAudio(IFilterGraph2 graph, IPin pin)
        {
            // Not recording, or having no pin, returns 0, so callers can treat audio as connected.
            if (!RecordAudio || pin == null)
            {
                return 0;
            }

            int hr = ConnectThrough(graph, pin, vorbis, Filter, MediaType.Audio);
            if (hr != 0)
            {
                RaiseError("Unable to connect Vorbis encoder");
            }

            return hr;
        }

        public int ConnectFileWriter(IFilterGraph2 graph)
        {
            int hr = ConnectFilters(graph, Filter, fileWriter, Guid.Empty);
            if (hr != 0)
            {
                RaiseError("Unable to connect WebM muxer to file writer");
            }

            return hr;
        }

        public override void Clear()
        {
            vp8 = vorbis = fileWriter = null;
            base.Clear();
        }
    }
}
