using System;
using System.Collections.Generic;

namespace VisioForge.MediaFramework.Classes
{
    public class VFMeritManager
    {
        private readonly Dictionary<Guid, int> merits = new Dictionary<Guid, int>();

        public void SetMerit(Guid clsid, int merit)
        {
            merits[clsid] = merit;
        }

        public int GetMerit(Guid clsid, int defaultMerit)
        {
            return merits.TryGetValue(clsid, out int merit) ? merit : defaultMerit;
        }

        public void Restore()
        {
            merits.Clear();
        }
    }
}
