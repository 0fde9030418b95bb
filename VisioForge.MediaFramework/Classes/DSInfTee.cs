/*
 * The preset ClassID and Name let the base Init(graph) create the Infinite Pin Tee, which copies
 * one input to any number of outputs.
 */
using System;

namespace VisioForge.MediaFramework.Classes
{
    public class DSInfTee : DSBaseFilter
    {
        public static readonly Guid CLSID_InfTee = new Guid("F8388A40-D5BB-11D0-BE5A-0080C706568E");

        public DSInfTee()
        {
            ClassID = CLSID_InfTee;
            Name = "Infinite Pin Tee Filter";
        }
    }
}
