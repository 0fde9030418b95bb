/*
 * Wraps the native ASF writer as the main filter of a composite filter and configures it. Set-only
 * properties pass their values to Keep and cannot be read back. ApplyProfile puts the mode, the
 * chosen profile and the stream counts with Put, then pushes the settings to Filter. Filter must
 * exist first: without it ApplyProfile raises an error, SetupFileSink returns false and the
 * network sink fails to open. Clear closes any network sink before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSWMVEncoder : DSCompositeFilter
    {
        public DSWMVEncoder()
        {
            Name = "WM ASF Writer";
            // Audio is on by default and video off until VideoPresent is set; both become the 1/0
            // stream counts in ApplyProfile.
            AudioPresent = true;
        }

        public DSWMNetworkSink NetworkSink { get; private set; }

        public string Filename { get; set; }

        public bool AudioPresent { get; set; }

        public bool VideoPresent { get; set; }

        public int InputVideoWidth { set { Keep(value); } }

        public int InputVideoHeight { set { Keep(value); } }

        public bool MultiMux { set { Keep(value); } }

        public bool MotionJpeg { set { Keep(value); } }

        public VFWMVMode WMV_Mode { get; set; }

        public string WMV_Custom_Audio_Codec { set { Keep(value); } }

        public string WMV_Custom_Audio_Format { set { Keep(value); } }

        public VFWMVStreamMode WMV_Custom_Audio_Mode { set { Keep(value); } }

        public int WMV_Custom_Audio_PeakBitrate { set { Keep(value); } }

        public byte WMV_Custom_Audio_PeakBufferSize { set { Keep(value); } }

        public string WMV_Custom_Audio_LanguageID { set { Keep(value); } }

        /// <summary>
        /// Forwards to WMV_Custom_Audio_LanguageID, so both names reach the same Keep call.
        /// </summary>
        public string WMV_Custom_Audio_rfc1766langid { set { WMV_Custom_Audio_LanguageID = value; } }

        public bool WMV_Custom_Audio_StreamPresent { set { Keep(value); } }

        public string WMV_Custom_Profile_Description { set { Keep(value); } }

        public string WMV_Custom_Profile_Language { set { Keep(value); } }

        public string WMV_Custom_Profile_Name { set { Keep(value); } }

        public int WMV_Custom_Video_Buffer_Size { set { Keep(value); } }

        public bool WMV_Custom_Video_Buffer_UseDefault { set { Keep(value); } }

        public string WMV_Custom_Video_Codec { set { Keep(value); } }

        public int WMV_Custom_Video_Bitrate { set { Keep(value); } }

        public double WMV_Custom_Video_FrameRate { set { Keep(value); } }

        public int WMV_Custom_Video_Width { set { Keep(value); } }

        public int WMV_Custom_Video_Height { set { Keep(value); } }

        public byte WMV_Custom_Video_KeyFrameInterval { set { Keep(value); } }

        public VFWMVStreamMode WMV_Custom_Video_Mode { set { Keep(value); } }

        public int WMV_Custom_Video_PeakBitRate { set { Keep(value); } }

        public byte WMV_Custom_Video_PeakBufferSizeSeconds { set { Keep(value); } }

        public byte WMV_Custom_Video_Quality { set { Keep(value); } }

        public bool WMV_Custom_Video_SizeSameAsInput { set { Keep(value); } }

        public byte WMV_Custom_Video_Smoothness { set { Keep(value); } }

        public bool WMV_Custom_Video_StreamPresent { set { Keep(value); } }

        public VFWMVTVSystem WMV_Custom_Video_TVSystem { set { Keep(value); } }

        public string WMV_External_Profile_File_Name { get; set; }

        public string WMV_Internal_Profile_Name { get; set; }

        public string WMV_V8_Profile_Name { get; set; }

        public DSWMVCustomProfile WMVProfile { get; set; }

        public List<string> WMVInternalProfilesData { get; set; }

        public List<string> WMVInternalProfilesNames { get; set; }

        public List<DSWMV8Profile> WMV8Profiles { get; set; }

        public int Network_Streaming_Maximum_Clients { get; set; }

        public int Network_Streaming_Network_Port { get; set; }

        public string GetStreamCaption
        {
            // Empty when no network sink exists; null when a sink exists but its host URL could
            // not be read.
            get { return NetworkSink == null ? string.Empty : NetworkSink.URL; }
        }

        public override bool Init(IFilterGraph2 graph)
        {
            // Short-circuits, so the output file is set only if the filter was created.
            return CreateFilter(graph) && SetupFileSink();
        }

        public bool CreateFilter(IFilterGraph2 graph)
        {
            return CreateMain(graph, VFNativeFilters.ASFWriter);
        }

        public void ApplyParameters()
        {
            ApplyProfile();
        }

        public void ApplyProfile()
        {
            // The enum name picks the profile source by case-insensitive substring, tested in the
            // order External, Internal, V8. A name containing none of them puts no profile, only
            // the mode and the stream counts.
            string mode = WMV_Mode.ToString();
            Put("WMV_Mode", mode);
            if (mode.IndexOf("External", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // File.Exists is false for a null or empty name, so a missing name raises the
                // error instead of throwing. After any error in this chain the stream counts are
                // still put and pushed.
                if (File.Exists(WMV_External_Profile_File_Name))
                {
                    Put("Profile", File.ReadAllText(WMV_External_Profile_File_Name));
                }
                else
                {
                    RaiseError("WMV profile file not found: " + WMV_External_Profile_File_Name);
                }
            }
            else if (mode.IndexOf("Internal", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // The name match is exact and case-sensitive, and the index must also fall inside
                // the data list. For example, names A and B with one data entry and name B give
                // index 1, which is not below Count 1, so the error is raised.
                int index = WMVInternalProfilesNames == null ? -1 : WMVInternalProfilesNames.IndexOf(WMV_Internal_Profile_Name);
                if (index >= 0 && WMVInternalProfilesData != null && index < WMVInternalProfilesData.Count)
                {
                    Put("Profile", WMVInternalProfilesData[index]);
                }
                else
                {
                    RaiseError("WMV profile not found: " + WMV_Internal_Profile_Name);
                }
            }
            else if (mode.IndexOf("V8", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Takes the first profile whose Name equals the chosen name ordinally; its Guid,
                // not its text, is put as ProfileID.
                DSWMV8Profile profile = WMV8Profiles == null ? null : WMV8Profiles.Find(p => p.Name == WMV_V8_Profile_Name);
                if (profile != null)
                {
                    Put("ProfileID", profile.ID);
                }
                else
                {
                    RaiseError("WMV 8 profile not found: " + WMV_V8_Profile_Name);
                }
            }

            Put("VideoStreams", VideoPresent ? 1 : 0);
            Put("AudioStreams", AudioPresent ? 1 : 0);
            // A null Filter short-circuits, so PushSettings never runs without a filter; a nonzero
            // result raises the same error.
            if (Filter == null || PushSettings(Filter) != 0)
            {
                RaiseError("WMV encoder interface is not available");
            }
        }

        public bool SetupFileSink()
        {
            // False when the filter is missing or SetFile returns a nonzero HRESULT.
            return Filter != null && SetFile(Filter, Filename) == 0;
        }

        /// <summary>
        /// Clears any previous sink before replacing it. The output file is set again only when
        /// Filename is non-empty, and that result is ignored. A failed Open raises its own error
        /// and then this one, and the new sink stays in NetworkSink until Clear.
        /// </summary>
        public void SetupNetworkSink()
        {
            if (NetworkSink != null)
            {
                NetworkSink.Clear();
            }

            NetworkSink = new DSWMNetworkSink();
            if (!string.IsNullOrEmpty(Filename))
            {
                SetupFileSink();
            }

            if (!NetworkSink.Open(Filter, Network_Streaming_Maximum_Clients, Network_Streaming_Network_Port))
            {
                RaiseError("Unable to set up WMV network sink on port " + Network_Streaming_Network_Port);
            }
        }

        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            // Returns the ConnectPin HRESULT unchanged, with 0 meaning success; no error is raised
            // here.
            return ConnectPin(graph, pin, Filter, MediaType.Video);
        }

        public int ConnectAudioIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectPin(graph, pin, Filter, MediaType.Audio);
        }

        public void Stop()
        {
            if (Filter != null)
            {
                // Only the filter's own Stop is called, and its HRESULT is ignored.
                Filter.Stop();
            }
        }

        public override void Clear()
        {
            // The network sink is closed and released before base.Clear runs.
            if (NetworkSink != null)
            {
                NetworkSink.Clear();
                NetworkSink = null;
            }

            base.Clear();
        }
    }
}
