// Stands in for the DirectShow GUID constants (uuids.h, ksuuids.h) of DirectShowLib.
using System;

namespace DirectShowLib
{
    /// <summary>
    /// Holds DirectShow GUID constants grouped by the same class names as DirectShowLib.
    /// FilterCategory, MediaType, MediaSubType, FormatType and PinCategory each carry only some of
    /// the GUIDs that the DirectShowLib classes of those names define.
    /// </summary>
    public static class FilterCategory
    {
        public static readonly Guid LegacyAmFilterCategory = new Guid("083863f1-70de-11d0-bd40-00a0c911ce86");
        public static readonly Guid VideoInputDevice = new Guid("860bb310-5d01-11d0-bd3b-00a0c911ce86");
        public static readonly Guid AudioInputDevice = new Guid("33d9a762-90c8-11d0-bd43-00a0c911ce86");
        public static readonly Guid AudioRendererCategory = new Guid("e0f158e1-cb04-11d0-bd4e-00a0c911ce86");
        public static readonly Guid VideoCompressorCategory = new Guid("33d9a760-90c8-11d0-bd43-00a0c911ce86");
        public static readonly Guid AudioCompressorCategory = new Guid("33d9a761-90c8-11d0-bd43-00a0c911ce86");
        public static readonly Guid AMKSTVTuner = new Guid("a799a800-a46d-11d0-a18c-00a02401dcd4");
        public static readonly Guid BDASourceFiltersCategory = new Guid("71985f48-1ca1-11d3-9cc8-00c04f7971e0");
        public static readonly Guid BDAReceiverComponentsCategory = new Guid("fd0a5af4-b41d-11d2-9c95-00c04f7971e0");
        public static readonly Guid WDMStreamingEncoderDevices = new Guid("19689bf6-c384-48fd-ad51-90e58c79f70b");
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
        public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00aa00389b71");
        public static readonly Guid Text = new Guid("73747874-0000-0010-8000-00aa00389b71");
        public static readonly Guid Midi = new Guid("7364696d-0000-0010-8000-00aa00389b71");
        public static readonly Guid Interleaved = new Guid("73766169-0000-0010-8000-00aa00389b71");
        public static readonly Guid Stream = new Guid("e436eb83-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid AnalogVideo = new Guid("0482dde1-7817-11cf-8a03-00aa006ecb65");
        public static readonly Guid AnalogAudio = new Guid("0482dee1-7817-11cf-8a03-00aa006ecb65");
    }

    public static class MediaSubType
    {
        public static readonly Guid Null = Guid.Empty;
        public static readonly Guid None = new Guid("e436eb8e-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB8 = new Guid("e436eb7a-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB565 = new Guid("e436eb7b-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB555 = new Guid("e436eb7c-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB24 = new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB32 = new Guid("e436eb7e-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid ARGB32 = new Guid("773c9ac0-3274-11d0-b724-00aa006c1a01");
        public static readonly Guid YUY2 = new Guid("32595559-0000-0010-8000-00aa00389b71");
        public static readonly Guid UYVY = new Guid("59565955-0000-0010-8000-00aa00389b71");
        public static readonly Guid YV12 = new Guid("32315659-0000-0010-8000-00aa00389b71");
        public static readonly Guid I420 = new Guid("30323449-0000-0010-8000-00aa00389b71");
        public static readonly Guid IYUV = new Guid("56555949-0000-0010-8000-00aa00389b71");
        public static readonly Guid NV12 = new Guid("3231564e-0000-0010-8000-00aa00389b71");
        public static readonly Guid MJPG = new Guid("47504a4d-0000-0010-8000-00aa00389b71");
        public static readonly Guid H264 = new Guid("34363248-0000-0010-8000-00aa00389b71");
        public static readonly Guid DVSD = new Guid("64737664-0000-0010-8000-00aa00389b71");
        public static readonly Guid dvsl = new Guid("6c737664-0000-0010-8000-00aa00389b71");
        public static readonly Guid dvhd = new Guid("64687664-0000-0010-8000-00aa00389b71");
        public static readonly Guid dv25 = new Guid("35327664-0000-0010-8000-00aa00389b71");
        public static readonly Guid dv50 = new Guid("30357664-0000-0010-8000-00aa00389b71");
        public static readonly Guid PCM = new Guid("00000001-0000-0010-8000-00aa00389b71");
        public static readonly Guid MP3 = new Guid("00000055-0000-0010-8000-00aa00389b71");
        public static readonly Guid WAVE = new Guid("e436eb8b-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid Avi = new Guid("e436eb88-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid Asf = new Guid("3db80f90-9412-11d1-aded-0000f8754b99");
        public static readonly Guid MPEG2_PROGRAM = new Guid("e06d8022-db46-11cf-b4d1-00805f6cbbea");
        public static readonly Guid MPEG2_TRANSPORT = new Guid("e06d8023-db46-11cf-b4d1-00805f6cbbea");
        public static readonly Guid MPEG2_VIDEO = new Guid("e06d8026-db46-11cf-b4d1-00805f6cbbea");
    }

    public static class FormatType
    {
        public static readonly Guid None = new Guid("0f6417d6-c318-11d0-a43f-00a0c9223196");
        public static readonly Guid VideoInfo = new Guid("05589f80-c356-11ce-bf01-00aa0055595a");
        public static readonly Guid VideoInfo2 = new Guid("f72a76a0-eb0a-11d0-ace4-0000c0cc16ba");
        public static readonly Guid WaveEx = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");
        public static readonly Guid DvInfo = new Guid("05589f84-c356-11ce-bf01-00aa0055595a");
        public static readonly Guid AnalogVideo = new Guid("0482dde0-7817-11cf-8a03-00aa006ecb65");
    }

    public static class PinCategory
    {
        public static readonly Guid Capture = new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba");
        public static readonly Guid Preview = new Guid("fb6c4282-0353-11d1-905f-0000c0cc16ba");
        public static readonly Guid AnalogVideoIn = new Guid("fb6c4283-0353-11d1-905f-0000c0cc16ba");
    }

    public static class FindDirection
    {
        public static readonly Guid UpstreamOnly = new Guid("ac798be0-98e3-11d1-b3f1-00aa003761c5");
        public static readonly Guid DownstreamOnly = new Guid("ac798be1-98e3-11d1-b3f1-00aa003761c5");
    }

    public static class PropSetID
    {
        public static readonly Guid Pin = new Guid("9b00f101-1567-11d1-b3f1-00aa003761c5");
    }
}
