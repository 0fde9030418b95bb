/*
 * Holds a pin's preferred media types in a list it owns and turns each one into a readable label.
 * AcquirePinTypes frees any types already held before enumerating the new pin, so one instance can
 * be reused across pins, and Dispose frees whatever remains. The indexer returns a label, while
 * Items returns the raw AMMediaType. That object still belongs to this list and is freed by the
 * next acquire, FreeFormatBlock or Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DirectShowLib;

namespace VisioForge.MediaFramework.DS
{
    public class VFEnumMediaType : IDisposable
    {
        private readonly List<AMMediaType> types = new List<AMMediaType>();

        public int Count => types.Count;

        public string this[int index] => Describe(types[index]);

        public AMMediaType Items(int index)
        {
            return types[index];
        }

        public void Assign(VFPinList.Entry item)
        {
            AcquirePinTypes(item?.pin);
        }

        public void AcquirePinTypes(IPin pin)
        {
            // Freeing first means a null pin or failed enumeration leaves the list empty rather
            // than holding the previous pin's types.
            FreeFormatBlock();
            if (pin == null || pin.EnumMediaTypes(out IEnumMediaTypes e) < 0 || e == null)
            {
                return;
            }

            var mt = new AMMediaType[1];
            while (e.Next(1, mt, IntPtr.Zero) == 0 && mt[0] != null)
            {
                types.Add(mt[0]);
                mt[0] = null;
            }

            DSHelper.ReleaseCOM(e);
        }

        public void FreeFormatBlock()
        {
            foreach (AMMediaType mt in types)
            {
                DsUtils.FreeAMMediaType(mt);
            }

            types.Clear();
        }

        public void Dispose()
        {
            FreeFormatBlock();
        }

        /// <summary>
        /// Uses reflection to find the MediaSubType Guid field whose value equals subType, skipping
        /// a field named Null; an unmatched GUID comes back in braced form.
        /// </summary>
        public static string SubtypeName(Guid subType)
        {
            foreach (var f in typeof(MediaSubType).GetFields())
            {
                if (f.FieldType == typeof(Guid) && (Guid)f.GetValue(null) == subType && f.Name != "Null")
                {
                    return f.Name;
                }
            }

            return subType.ToString("B");
        }

        /// <summary>
        /// Video formats give width x height and the subtype, with the height made positive because
        /// a top-down bitmap stores it as negative; e.g. 640 by -480 RGB24 reads "640x480 RGB24".
        /// WaveEx formats give sample rate, bits, and Mono, Stereo or a channel count. Anything
        /// else gives only the subtype name.
        /// </summary>
        public static string Describe(AMMediaType mt)
        {
            VideoInfoHeader v = DSHelper.GetVideoInfo(mt);
            if (v?.BmiHeader != null)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}x{1} {2}", v.BmiHeader.Width, Math.Abs(v.BmiHeader.Height), SubtypeName(mt.subType));
            }

            if (mt.formatType == FormatType.WaveEx && mt.formatPtr != IntPtr.Zero)
            {
                var w = (WaveFormatEx)System.Runtime.InteropServices.Marshal.PtrToStructure(mt.formatPtr, typeof(WaveFormatEx));
                return string.Format(CultureInfo.InvariantCulture, "{0} Hz, {1} bits, {2}", w.nSamplesPerSec, w.wBitsPerSample, w.nChannels == 1 ? "Mono" : w.nChannels == 2 ? "Stereo" : w.nChannels + " channels");
            }

            return SubtypeName(mt.subType);
        }
    }
}
