/*
 * Supplies built-in Windows Media profile lists. One table expands into ASF profile XML per entry;
 * another is a plain list of profile names. LoadWMInternalProfiles fills two index-aligned lists
 * of names and XML, the shape that DSWMVEncoder.ApplyProfile's name-index lookup into its data
 * list needs. WMV8Profiles returns the name table as two identical lists.
 */
using System.Collections.Generic;
using System.Globalization;

namespace VisioForge.MediaFramework.Classes
{
    public static class SharedResources
    {
        /// <summary>
        /// Each row holds name, width, height, frames per second, video kilobits per second and
        /// audio kilobits per second, in the order ProfileXml takes them; a zero bitrate leaves
        /// that stream out.
        /// </summary>
        private static readonly object[][] InternalProfiles =
        {
            new object[] { "Windows Media Video 9 for Local Area Network (384 Kbps)", 320, 240, 30, 320, 64 },
            new object[] { "Windows Media Video 9 for Local Area Network (768 Kbps)", 640, 480, 30, 700, 64 },
            new object[] { "Windows Media Video 9 for Broadband (NTSC, 1400 Kbps)", 640, 480, 30, 1300, 96 },
            new object[] { "Windows Media Video 9 for Broadband (PAL, 1400 Kbps)", 720, 576, 25, 1300, 96 },
            new object[] { "Windows Media Video 9 for Dial-up Modems (56 Kbps)", 176, 144, 15, 40, 16 },
            new object[] { "Windows Media Video 9 High Definition (720p, 5 Mbps)", 1280, 720, 30, 4872, 128 },
            new object[] { "Windows Media Video 9 High Definition (1080p, 8 Mbps)", 1920, 1080, 30, 7872, 128 },
            new object[] { "Windows Media Audio 9 for Local Area Network (128 Kbps)", 0, 0, 0, 0, 128 },
        };

        private static readonly string[] V8Profiles =
        {
            "Windows Media Video 8 for Pocket PCs (255 Kbps)",
            "Windows Media Video 8 for Pocket PCs (150 Kbps)",
            "Windows Media Video 8 for Dial-up Modem or Single-channel ISDN (28.8 to 56 Kbps)",
            "Windows Media Video 8 for LAN, Cable Modem, or xDSL (100 to 768 Kbps)",
            "Windows Media Video 8 for Dial-up Modem or LAN (28.8 to 100 Kbps)",
            "Windows Media Video 8 for Dial-up Modem (28.8 Kbps)",
            "Windows Media Video 8 for Dial-up Modem (56 Kbps)",
            "Windows Media Video 8 for LAN, Cable Modem, or xDSL (100 Kbps)",
            "Windows Media Video 8 for LAN, Cable Modem, or xDSL (256 Kbps)",
            "Windows Media Video 8 for LAN, Cable Modem, or xDSL (384 Kbps)",
            "Windows Media Video 8 for LAN, Cable Modem, or xDSL (768 Kbps)",
            "Windows Media Video 8 for Broadband (NTSC, 700 Kbps)",
            "Windows Media Video 8 for Broadband (NTSC, 1400 Kbps)",
            "Windows Media Video 8 for Broadband (PAL, 384 Kbps)",
            "Windows Media Video 8 for Broadband (PAL, 700 Kbps)",
            "Windows Media Audio 8 for Dial-up Modem (Mono, 28.8 Kbps)",
            "Windows Media Audio 8 for Dial-up Modem (FM Radio Stereo, 28.8 Kbps)",
            "Windows Media Audio 8 for Dial-up Modem (32 Kbps)",
            "Windows Media Audio 8 for Dial-up Modem (Near CD quality, 48 Kbps)",
            "Windows Media Audio 8 for Dial-up Modem (CD quality, 64 Kbps)",
            "Windows Media Audio 8 for ISDN (Better than CD quality, 96 Kbps)",
            "Windows Media Audio 8 for ISDN (Better than CD quality, 128 Kbps)",
            "Windows Media Video 8 for Dial-up Modem (No audio, 28.8 Kbps)",
            "Windows Media Video 8 for Dial-up Modem (No audio, 56 Kbps)",
            "Windows Media Video 8 (Fair quality VBR)",
            "Windows Media Video 8 (High quality VBR)",
            "Windows Media Video 8 (Best quality VBR)",
        };

        public static void LoadWMInternalProfiles(ref List<string> names, ref List<string> descriptions)
        {
            // Null lists are replaced by new ones and existing lists are cleared, so repeated
            // calls never duplicate entries and both lists keep one entry per table row.
            names = names ?? new List<string>();
            descriptions = descriptions ?? new List<string>();
            names.Clear();
            descriptions.Clear();
            foreach (object[] p in InternalProfiles)
            {
                names.Add((string)p[0]);
                // The casts require each row to hold a string followed by five ints; any other
                // element type throws InvalidCastException.
                descriptions.Add(ProfileXml((string)p[0], (int)p[1], (int)p[2], (int)p[3], (int)p[4], (int)p[5]));
            }
        }

        private static string ProfileXml(string name, int width, int height, int fps, int videoKbps, int audioKbps)
        {
            // Invariant culture keeps numbers free of locale-specific formatting in the XML; the
            // doubled braces below emit literal braces around the GUIDs.
            var s = string.Format(CultureInfo.InvariantCulture, "<profile version=\"589824\" storageformat=\"1\" name=\"{0}\" description=\"\">", name);
            if (audioKbps > 0)
            {
                // Bitrates are converted from kilobits to bits per second, so 128 gives 128000.
                s += string.Format(CultureInfo.InvariantCulture, "<streamconfig majortype=\"{{73647561-0000-0010-8000-00AA00389B71}}\" streamnumber=\"1\" streamname=\"Audio Stream\" bitrate=\"{0}\" bufferwindow=\"3000\"/>", audioKbps * 1000);
            }

            if (videoKbps > 0)
            {
                // Video stays stream 2 even without audio. avgtimeperframe is 10000000 / fps in
                // integer division, so the 720p row gives 333333 with bitrate 4872000. fps must be
                // nonzero whenever the video bitrate is positive; the audio-only row skips this
                // branch.
                s += string.Format(CultureInfo.InvariantCulture, "<streamconfig majortype=\"{{73646976-0000-0010-8000-00AA00389B71}}\" streamnumber=\"2\" streamname=\"Video Stream\" bitrate=\"{0}\" bufferwindow=\"5000\"><videoinfoheader avgtimeperframe=\"{1}\"><bitmapinfoheader biwidth=\"{2}\" biheight=\"{3}\" bicompression=\"WMV3\"/></videoinfoheader></streamconfig>", videoKbps * 1000, 10000000 / fps, width, height);
            }

            // The closing tag is always appended, so a row with both bitrates zero still yields an
            // empty profile element.
            return s + "</profile>";
        }

        /// <summary>
        /// Always returns fresh lists; the descriptions are the same strings as the names, since
        /// the table holds nothing else.
        /// </summary>
        public static void WMV8Profiles(out List<string> names, out List<string> descriptions)
        {
            names = new List<string>();
            descriptions = new List<string>();
            foreach (string p in V8Profiles)
            {
                names.Add(p);
                descriptions.Add(p);
            }
        }
    }
}
