namespace VisioForge.MediaFramework.DS
{
    public enum eFormatType
    {
        /// <summary>
        /// Passed to the native bridge unchanged, so the value must match its native definition.
        /// </summary>
        eMuxInputs = 1
    }
}
