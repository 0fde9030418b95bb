/*
 * Holds class ID strings without braces for encoders, multiplexers, a writer, network sinks and a
 * source, screen capture and picture-in-picture filters. They are strings, so they must be parsed
 * to a Guid before being passed to DSHelper.CreateFilter. A class that cannot be created comes
 * back from that call as null rather than an exception.
 */
namespace VisioForge.MediaFramework.DS
{
    public static class VFNativeFilters
    {
        public const string LameEncoder = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F20";
        public const string WavDest = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F21";
        public const string MatroskaMux = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F22";
        public const string DVEncoder = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F23";
        public const string DVMux = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F24";
        public const string FFMPEGEncoder = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F25";
        public const string MPEG2Encoder = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F26";
        public const string VP8Encoder = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F27";
        public const string VorbisEncoder = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F28";
        public const string WebMMux = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F29";
        public const string ASFWriter = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F2A";
        public const string WMNetworkSink = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F2B";
        public const string RTSPSink = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F2C";
        public const string NetworkSource = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F2D";
        public const string ScreenCapture = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F2E";
        public const string PIP = "4B7A6C1E-0F3D-4C2B-9A51-8E2D1C0B7F2F";
    }
}
