/*
 * Works on a whole filter graph: it adds filters by device name or class ID, lists the graph's
 * filters, writes a text dump of filters, pins and connections to a file, and tears the graph
 * down. Property page calls pass straight to DSHelper. GetFilters, like DSHelper.GetPins, walks an
 * enumerator one item at a time and hands the returned references to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DirectShowLib;
using VisioForge.Types;

namespace VisioForge.MediaFramework.DS
{
    public static class FilterGraphTools
    {
        /// <summary>
        /// The name is both the device lookup key and the filter's name in the graph; null when no
        /// device matches.
        /// </summary>
        public static IBaseFilter AddFilterByName(IFilterGraph2 graph, Guid category, string name)
        {
            return DSHelper.CreateDeviceFilter(graph, DSHelper.FindDevice(category, name), name);
        }

        /// <summary>
        /// With a null graph, the created filter is returned without being added; a failed
        /// AddFilter releases the filter and returns null.
        /// </summary>
        public static IBaseFilter AddFilterFromClsid(IFilterGraph2 graph, Guid clsid, string name)
        {
            var filter = DSHelper.CreateFilter(clsid) as IBaseFilter;
            if (filter != null && graph != null && graph.AddFilter(filter, name) < 0)
            {
                DSHelper.ReleaseCOM(filter);
                return null;
            }

            return filter;
        }

        public static bool HasFilterPropertyPage(string filterName, Guid category, VFPropertyPage page)
        {
            return DSHelper.HasFilterPropertyPage(filterName, category, page);
        }

        public static void ShowFilterPropertyPage(IntPtr parent, string filterName, Guid category, VFPropertyPage page)
        {
            DSHelper.ShowFilterPropertyPage(parent, filterName, category, page);
        }

        public static List<IBaseFilter> GetFilters(IFilterGraph graph)
        {
            var list = new List<IBaseFilter>();
            if (graph == null || graph.EnumFilters(out IEnumFilters e) < 0 || e == null)
            {
                return list;
            }

            var filters = new IBaseFilter[1];
            while (e.Next(1, filters, IntPtr.Zero) == 0 && filters[0] != null)
            {
                list.Add(filters[0]);
                filters[0] = null;
            }

            DSHelper.ReleaseCOM(e);
            return list;
        }

        public static string GetFilterName(IBaseFilter filter)
        {
            // Returns the name from QueryFilterInfo, or null when the filter is null or the query
            // fails.
            return filter != null && filter.QueryFilterInfo(out FilterInfo info) == 0 ? info.achName : null;
        }

        /// <summary>
        /// Writes one line per filter with its name and braced CLSID, then one indented line per
        /// pin with its direction and name. A connected pin's line adds the peer filter's name, the
        /// peer pin's name, and the connection's major type and subtype GUIDs.
        /// </summary>
        public static string GraphAsText(IFilterGraph graph)
        {
            var sb = new StringBuilder();
            foreach (IBaseFilter filter in GetFilters(graph))
            {
                filter.GetClassID(out Guid clsid);
                sb.AppendLine("Filter: " + GetFilterName(filter) + " " + clsid.ToString("B"));
                foreach (IPin pin in DSHelper.GetPins(filter))
                {
                    pin.QueryPinInfo(out PinInfo info);
                    string line = "  " + (info.dir == PinDirection.Input ? "In " : "Out") + " pin: " + info.name;
                    pin.ConnectedTo(out IPin other);
                    if (other != null && other.QueryPinInfo(out PinInfo otherInfo) == 0)
                    {
                        var mt = new AMMediaType();
                        // The connection type is freed right after its GUIDs are formatted, so
                        // each pin's lookup leaves no format block behind.
                        pin.ConnectionMediaType(mt);
                        line += " -> " + GetFilterName(otherInfo.filter) + " / " + otherInfo.name + " (" + mt.majorType.ToString("B") + " " + mt.subType.ToString("B") + ")";
                        DsUtils.FreeAMMediaType(mt);
                    }

                    sb.AppendLine(line);
                }
            }

            return sb.ToString();
        }

        public static void SaveGraphAsText(IFilterGraph2 graph, string fileName)
        {
            File.WriteAllText(fileName, GraphAsText(graph));
        }

        /// <summary>
        /// Writes the same text dump as SaveGraphAsText.
        /// </summary>
        public static void SaveGraphFile(IFilterGraph2 graph, string fileName)
        {
            File.WriteAllText(fileName, GraphAsText(graph));
        }

        public static void SaveROTEnd(object rotEntry)
        {
            DSHelper.ReleaseCOM(rotEntry);
        }

        /// <summary>
        /// Stops the graph first when it exposes IMediaControl. Then, for each filter, it
        /// disconnects both ends of every connected pin and removes and releases the filter. Both
        /// sides are disconnected because IFilterGraph.Disconnect acts on a single pin.
        /// </summary>
        public static void RemoveAllFilters(IFilterGraph2 graph)
        {
            if (graph == null)
            {
                return;
            }

            (graph as IMediaControl)?.Stop();
            foreach (IBaseFilter filter in GetFilters(graph))
            {
                foreach (IPin pin in DSHelper.GetPins(filter))
                {
                    pin.ConnectedTo(out IPin other);
                    if (other != null)
                    {
                        graph.Disconnect(other);
                        graph.Disconnect(pin);
                    }

                    DSHelper.ReleaseCOM(pin);
                }

                graph.RemoveFilter(filter);
                DSHelper.ReleaseCOM(filter);
            }
        }
    }
}
