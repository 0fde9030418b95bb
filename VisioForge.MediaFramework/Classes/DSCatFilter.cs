/*
 * Creates a filter registered in a category (the legacy DirectShow filter category by default) by
 * looking it up under FilterName. When Name is set it becomes the filter's name instead of
 * FilterName. A failed lookup or creation raises an error and makes Init return false.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSCatFilter : DSBaseFilter
    {
        public string FilterName { get; set; }

        public Guid Category { get; set; } = FilterCategory.LegacyAmFilterCategory;

        public override bool Init(IFilterGraph2 graph)
        {
            Clear();
            Graph = graph;
            Filter = DSHelper.CreateDeviceFilter(graph, DSHelper.FindDevice(Category, FilterName), Name ?? FilterName);
            if (Filter == null)
            {
                RaiseError("Unable to find filter " + FilterName);
                return false;
            }

            return true;
        }
    }
}
