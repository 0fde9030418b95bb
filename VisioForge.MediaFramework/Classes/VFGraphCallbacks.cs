/*
 * Vetoes filters that the graph builder creates when their name or class ID contains any blacklist
 * entry, ignoring case; Register installs this object as the graph's site.
 */
using System;
using System.Collections.Generic;
using DirectShowLib;

namespace VisioForge.MediaFramework.Classes
{
    public class VFGraphCallbacks : IAMGraphBuilderCallback
    {
        private const int E_FAIL = unchecked((int)0x80004005);

        public List<string> BlackList { get; } = new List<string>();

        public bool IsBlocked(string filterName)
        {
            return !string.IsNullOrEmpty(filterName) && BlackList.Exists(b => filterName.IndexOf(b, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public int CreatedFilter(IBaseFilter pFil)
        {
            // The name is checked first, then the CLSID in braced "B" form, so an entry may be a
            // name fragment or a GUID with braces; returning E_FAIL rejects the filter.
            if (pFil != null && pFil.QueryFilterInfo(out FilterInfo info) == 0 && IsBlocked(info.achName))
            {
                return E_FAIL;
            }

            if (pFil != null && pFil.GetClassID(out Guid clsid) == 0 && IsBlocked(clsid.ToString("B")))
            {
                return E_FAIL;
            }

            return 0;
        }

        public void Register(IFilterGraph graph)
        {
            (graph as IObjectWithSite)?.SetSite(this);
        }
    }
}
