namespace VisioForge.MediaFramework.DS
{
    public enum eFormatType
    {
        eUncompressed = 0,
        eMuxInputs = 1,
        eAny = 2
    }
}
