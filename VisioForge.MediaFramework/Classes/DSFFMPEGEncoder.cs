/*
 * Drives a single FFMPEG encoder filter that writes the file itself. Each write-only property
 * stores its value in the settings dictionary under its own name. Init creates the filter, gives
 * it Filename and pushes all settings, and Update pushes them again for values changed after Init.
 */
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSFFMPEGEncoder : DSCompositeFilter
    {
        public DSFFMPEGEncoder()
        {
            Name = "FFMPEG Encoder";
        }

        public string Filename { get; set; }

        public VFFFMPEGOutputFormat OutputFormat { set { Keep(value); } }

        public bool AudioAvailable { set { Keep(value); } }

        public int VideoBitrate { set { Keep(value); } }

        public int VideoMaxBitrate { set { Keep(value); } }

        public int VideoMinBitrate { set { Keep(value); } }

        public int VideoWidth { set { Keep(value); } }

        public int VideoHeight { set { Keep(value); } }

        public int VideoBufferSize { set { Keep(value); } }

        public int AudioBitrate { set { Keep(value); } }

        public int AudioChannels { set { Keep(value); } }

        public int AudioSampleRate { set { Keep(value); } }

        public int AspectRatioH { set { Keep(value); } }

        public int AspectRatioW { set { Keep(value); } }

        public bool Interlace { set { Keep(value); } }

        public VFFFMPEGTVSystem TVSystem { set { Keep(value); } }

        public override bool Init(IFilterGraph2 graph)
        {
            // The steps run in order and any failure returns false, so settings are not pushed if
            // the file name is rejected.
            return CreateMain(graph, VFNativeFilters.FFMPEGEncoder) && SetFile(Filter, Filename) == 0 && PushSettings(Filter) == 0;
        }

        public void Update()
        {
            if (Filter == null || PushSettings(Filter) != 0)
            {
                RaiseError("FFMPEG encoder interface is not available");
            }
        }
    }
}
