// Stand-in for the DVD navigator types of DirectShow (DirectShowLib.Dvd). Windows' DVD navigator does
// not exist here; these types only carry the values that VisioForge.MediaInfo stores in its DVD classes.
namespace DirectShowLib.Dvd
{
    /// <summary>
    /// Like most structs here, this one has only a few of the fields of its DirectShowLib namesake,
    /// so code that reads any other field will not build against this stub.
    /// </summary>
    public struct DvdVideoAttributes
    {
        public int sourceResolutionX;
        public int sourceResolutionY;
    }

    public struct DvdAudioAttributes
    {
        public int language;
        public int numberOfChannels;
        public int frequency;
    }

    public struct DvdKaraokeAttributes
    {
        public byte version;
        public bool masterOfCeremoniesInGuideVocal1;
    }

    public struct DvdSubpictureAttributes
    {
        public int language;
    }

    public struct DvdMenuAttributes
    {
        public DvdVideoAttributes videoAttributes;
        public DvdAudioAttributes audioAttributes;
    }

    public struct DvdTitleAttributes
    {
        public DvdVideoAttributes videoAttributes;
        public int numberOfAudioStreams;
        public int numberOfSubpictureStreams;
    }

    public struct DvdDecoderCaps
    {
        public int size;
        public int audioCaps;
    }

    public struct GPRMArray
    {
        public short[] registers;
    }

    public struct SPRMArray
    {
        public short[] registers;
    }

    [System.Flags]
    public enum DvdParentalLevel
    {
        None = 0,
        Level1 = 0x100,
        Level2 = 0x200,
        Level3 = 0x400,
        Level4 = 0x800,
        Level5 = 0x1000,
        Level6 = 0x2000,
        Level7 = 0x4000,
        Level8 = 0x8000
    }

    public enum DvdAudioLangExt
    {
        NotSpecified = 0,
        Captions = 1,
        VisuallyImpaired = 2,
        DirectorComments1 = 3,
        DirectorComments2 = 4
    }

    public enum DvdSubPictureLangExt
    {
        NotSpecified = 0,
        CaptionNormal = 1,
        CaptionBig = 2,
        CaptionChildren = 3
    }

    public enum DvdDiscSide
    {
        SideA = 1,
        SideB = 2
    }

    [System.Flags]
    public enum ValidUOPFlag
    {
        None = 0,
        PlayTitleOrAtTime = 0x1,
        PlayChapter = 0x2,
        PlayTitle = 0x4,
        Stop = 0x8
    }
}
