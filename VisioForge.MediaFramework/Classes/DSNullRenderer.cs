/*
 * Describes the filter with class ID CLSID_NullRenderer; DSScreen reuses this ID when it needs no
 * visible output.
 */
using System;

namespace VisioForge.MediaFramework.Classes
{
    public class DSNullRenderer : DSBaseFilter
    {
        public static readonly Guid CLSID_NullRenderer = new Guid("C1F400A4-3F08-11D3-9F0B-006008039E37");

        public DSNullRenderer()
        {
            ClassID = CLSID_NullRenderer;
            Name = "Null Renderer";
        }
    }
}
