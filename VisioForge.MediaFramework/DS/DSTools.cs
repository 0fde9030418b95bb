/*
 * Looks up a device by name or path and adds its filter to the graph under that name.
 */
using System;
using DirectShowLib;

namespace VisioForge.MediaFramework.DS
{
    public static class DSTools
    {
        public static IBaseFilter FindInputDevice(IFilterGraph2 graph, Guid category, string name)
        {
            return DSHelper.CreateDeviceFilter(graph, DSHelper.FindDevice(category, name), name);
        }
    }
}
