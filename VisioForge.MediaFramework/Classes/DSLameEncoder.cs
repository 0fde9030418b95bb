/*
 * Configures a LAME MP3 encoder filter through the settings dictionary and can optionally write
 * its output to a file. Setters store values under their property names. The alternately cased
 * aliases forward to the canonical property, so FileName, CrcProtected and StrictIsoCompliance
 * land under Filename, CRCProtected and StrictISOCompliance. Init creates the encoder and pushes
 * the settings. Build pushes them again and, when AddDump is set, adds a file writer and connects
 * the encoder to it.
 */
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSLameEncoder : DSCompositeFilter
    {
        private IBaseFilter fileWriter;

        public DSLameEncoder()
        {
            Name = "LAME Audio Encoder";
        }

        /// <summary>
        /// Filename also lives in Settings, so it is sent to the encoder along with the other
        /// values.
        /// </summary>
        public string Filename { get { return Value<string>(); } set { Keep(value); } }

        public string FileName { set { Filename = value; } }

        /// <summary>
        /// This is an ordinary property, so it is never pushed to the encoder.
        /// </summary>
        public bool AddDump { get; set; }

        public int CBRBitrate { set { Keep(value); } }

        public VFLameChannelsMode ChannelsMode { set { Keep(value); } }

        public bool Copyright { set { Keep(value); } }

        public bool CRCProtected { set { Keep(value); } }

        public bool CrcProtected { set { CRCProtected = value; } }

        public bool DisableShortBlocks { set { Keep(value); } }

        public bool EnableXingVBRTag { set { Keep(value); } }

        public int EncodingQuality { set { Keep(value); } }

        public bool ForceMono { set { Keep(value); } }

        public bool KeepAllFrequencies { set { Keep(value); } }

        public bool ModeFixed { set { Keep(value); } }

        public bool Original { set { Keep(value); } }

        public int SampleRate { set { Keep(value); } }

        public bool StrictlyEnforceVBRMinBitrate { set { Keep(value); } }

        public bool StrictISOCompliance { set { Keep(value); } }

        public bool StrictIsoCompliance { set { StrictISOCompliance = value; } }

        public int VBRMaxBitrate { set { Keep(value); } }

        public int VBRMinBitrate { set { Keep(value); } }

        public bool VBRMode { set { Keep(value); } }

        public int VBRQuality { set { Keep(value); } }

        public bool VoiceEncodingMode { set { Keep(value); } }

        public override bool Init(IFilterGraph2 graph)
        {
            return CreateMain(graph, VFNativeFilters.LameEncoder) && PushSettings(Filter) == 0;
        }

        public bool Build(IFilterGraph2 graph)
        {
            if (Filter == null || PushSettings(Filter) != 0)
            {
                RaiseError("LAME encoder is not initialized");
                return false;
            }

            if (!AddDump)
            {
                // Without AddDump, the encoder's output is left for the caller to connect.
                return true;
            }

            fileWriter = AddPart(graph, typeof(FileWriter).GUID, "File Writer");
            if (fileWriter == null || SetFile(fileWriter, Filename) != 0 || ConnectFilters(graph, Filter, fileWriter, System.Guid.Empty) != 0)
            {
                RaiseError("Unable to connect LAME encoder to file writer");
                return false;
            }

            return true;
        }
    }
}
