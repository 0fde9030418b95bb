/*
 * Describes the filter with class ID CLSID_SmartTee under the display name Smart Tee.
 */
using System;

namespace VisioForge.MediaFramework.Classes
{
    public class DSSmartTee : DSBaseFilter
    {
        public static readonly Guid CLSID_SmartTee = new Guid("CC58E280-8AA1-11D1-B3F1-00AA003761C5");

        public DSSmartTee()
        {
            ClassID = CLSID_SmartTee;
            Name = "Smart Tee";
        }
    }
}
