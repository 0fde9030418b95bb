// Stands in for DirectShowLib's helper classes (DsDevice over the system device enumerator, DsFindPin, DsUtils, DsError)
// and for the device moniker, all backed by ComRegistry.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using DirectShowLib.StandIn;

namespace DirectShowLib
{
    public class DsDevice : IDisposable
    {
        public DsDevice(IMoniker mon)
        {
            Mon = mon;
            var dm = mon as DsMoniker;
            if (dm != null)
            {
                ClassID = dm.Clsid;
                Name = dm.FriendlyName;
                DevicePath = dm.Path;
            }
            else
            {
                // For a moniker that is not a DsMoniker, the display name serves as both Name and
                // DevicePath, and ClassID stays Guid.Empty. DirectShowLib's DsDevice reads Name
                // from the moniker's property bag instead.
                mon.GetDisplayName(null, null, out var path);
                DevicePath = path;
                Name = path;
            }
        }

        public IMoniker Mon { get; private set; }

        public string Name { get; }

        public string FriendlyName => Name;

        public string DevicePath { get; }

        public Guid ClassID { get; }

        public static DsDevice[] GetDevicesOfCat(Guid FilterCategory)
        {
            return ComRegistry.GetEntries(FilterCategory).Select(e => new DsDevice(new DsMoniker(e, FilterCategory))).ToArray();
        }


        public void Dispose()
        {
            // This only drops the reference, whereas DirectShowLib's DsDevice also releases the
            // COM moniker here.
            Mon = null;
        }

        public override string ToString() => Name;
    }

    public class DsMoniker : IMoniker
    {
        public DsMoniker(ComRegistry.Entry entry, Guid category)
        {
            Clsid = entry.Clsid;
            FriendlyName = entry.FriendlyName;
            // Every entry gets a software-device display name whatever its kind, whereas system
            // device monikers use other prefixes for hardware devices.
            Path = "@device:sw:" + category.ToString("B") + "\\" + entry.Clsid.ToString("B");
        }

        public Guid Clsid { get; }

        public string FriendlyName { get; }

        public string Path { get; }

        public object CreateObject()
        {
            var o = ComRegistry.CreateInstance(Clsid);
            var f = o as StandInFilter;
            if (f != null && string.IsNullOrEmpty(f.Name))
            {
                f.Name = FriendlyName;
            }

            return o;
        }

        /// <summary>
        /// riidResult and the bind context are ignored, and the created object is returned as it
        /// is, without the interface query a COM device moniker makes.
        /// </summary>
        public void BindToObject(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riidResult, out object ppvResult) => ppvResult = CreateObject();

        public void BindToStorage(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riid, out object ppvObj) => ppvObj = null;

        public void CommonPrefixWith(IMoniker pmkOther, out IMoniker ppmkPrefix) => ppmkPrefix = null;

        public void ComposeWith(IMoniker pmkRight, bool fOnlyIfNotGeneric, out IMoniker ppmkComposite) => ppmkComposite = null;

        public void Enum(bool fForward, out IEnumMoniker ppenumMoniker) => ppenumMoniker = null;

        public void GetClassID(out Guid pClassID) => pClassID = Clsid;

        public void GetDisplayName(IBindCtx pbc, IMoniker pmkToLeft, out string ppszDisplayName) => ppszDisplayName = Path;

        public void GetSizeMax(out long pcbSize) => pcbSize = 0;

        public void GetTimeOfLastChange(IBindCtx pbc, IMoniker pmkToLeft, out System.Runtime.InteropServices.ComTypes.FILETIME pFileTime) => pFileTime = default(System.Runtime.InteropServices.ComTypes.FILETIME);

        public void Hash(out int pdwHash) => pdwHash = Path.GetHashCode();

        public void Inverse(out IMoniker ppmk) => ppmk = null;

        public int IsDirty() => 1;

        public int IsEqual(IMoniker pmkOtherMoniker) => (pmkOtherMoniker as DsMoniker)?.Path == Path ? 0 : 1;

        public int IsRunning(IBindCtx pbc, IMoniker pmkToLeft, IMoniker pmkNewlyRunning) => 1;

        public int IsSystemMoniker(out int pdwMksys)
        {
            pdwMksys = 0;
            return 1;
        }

        public void Load(IStream pStm)
        {
        }

        public void ParseDisplayName(IBindCtx pbc, IMoniker pmkToLeft, string pszDisplayName, out int pchEaten, out IMoniker ppmkOut)
        {
            pchEaten = 0;
            ppmkOut = null;
        }

        public void Reduce(IBindCtx pbc, int dwReduceHowFar, ref IMoniker ppmkToLeft, out IMoniker ppmkReduced) => ppmkReduced = this;

        public void RelativePathTo(IMoniker pmkOther, out IMoniker ppmkRelPath) => ppmkRelPath = null;

        public void Save(IStream pStm, bool fClearDirty)
        {
        }
    }

    public static class DsError
    {
        /// <summary>
        /// Only the codes listed here get text; any other code gives just its hex value, so
        /// E_ABORT, though defined below, comes out as "Error 0x80004004.". DirectShowLib asks the
        /// system (AMGetErrorText) for the message of any code.
        /// </summary>
        public static string GetErrorText(int hr)
        {
            switch (hr)
            {
                case 0: return "The operation completed successfully.";
                case 1: return "The operation completed (S_FALSE).";
                case HResult.E_NOTIMPL: return "Not implemented.";
                case HResult.E_NOINTERFACE: return "No such interface supported.";
                case HResult.E_POINTER: return "Invalid pointer.";
                case HResult.E_INVALIDARG: return "One or more arguments are invalid.";
                case HResult.E_FAIL: return "Unspecified error.";
                case HResult.VFW_E_NOT_CONNECTED: return "The operation cannot be performed because the pins are not connected.";
                case HResult.VFW_E_ALREADY_CONNECTED: return "The operation cannot be performed because the pin is already connected.";
                case HResult.VFW_E_NO_ACCEPTABLE_TYPES: return "No combination of media types could be found for the connection.";
                case HResult.VFW_E_TYPE_NOT_ACCEPTED: return "The media type is not accepted.";
                case HResult.VFW_E_WRONG_STATE: return "The operation could not be performed because the filter is in the wrong state.";
                case HResult.VFW_E_NOT_FOUND: return "An object or name was not found.";
                case HResult.VFW_E_CANNOT_RENDER: return "No combination of filters could be found to render the stream.";
                default: return $"Error 0x{hr:X8}.";
            }
        }

    }

    public static class HResult
    {
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_NOINTERFACE = unchecked((int)0x80004002);
        public const int E_POINTER = unchecked((int)0x80004003);
        public const int E_ABORT = unchecked((int)0x80004004);
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int VFW_E_INVALIDMEDIATYPE = unchecked((int)0x80040200);
        public const int VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
        public const int VFW_E_NO_ACCEPTABLE_TYPES = unchecked((int)0x80040207);
        public const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);
        public const int VFW_E_NOT_FOUND = unchecked((int)0x80040216);
        public const int VFW_E_CANNOT_RENDER = unchecked((int)0x80040218);
        public const int VFW_E_TYPE_NOT_ACCEPTED = unchecked((int)0x8004022A);
        public const int VFW_E_WRONG_STATE = unchecked((int)0x80040227);
        public const int VFW_S_DUPLICATE_NAME = 0x0004022D;
    }

    public static class DsFindPin
    {
        public static IPin ByDirection(IBaseFilter vSource, PinDirection vDir, int iIndex)
        {
            return Pins(vSource).Where(p => p.QueryDirection(out var d) == 0 && d == vDir).Skip(iIndex).FirstOrDefault();
        }

        public static IPin ByName(IBaseFilter vSource, string vPinName)
        {
            return Pins(vSource).FirstOrDefault(p => p.QueryPinInfo(out var info) == 0 && info.name == vPinName);
        }




        internal static List<IPin> Pins(IBaseFilter filter)
        {
            var list = new List<IPin>();
            if (filter == null || filter.EnumPins(out var e) != 0)
            {
                return list;
            }

            var one = new IPin[1];
            while (e.Next(1, one, IntPtr.Zero) == 0)
            {
                list.Add(one[0]);
            }

            return list;
        }
    }

    public static class DsUtils
    {
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType == null)
            {
                return;
            }

            if (mediaType.formatSize != 0 && mediaType.formatPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(mediaType.formatPtr);
            }

            mediaType.formatSize = 0;
            mediaType.formatPtr = IntPtr.Zero;
            // unkPtr is only cleared here, whereas DirectShowLib's FreeAMMediaType also releases
            // the interface it points to.
            mediaType.unkPtr = IntPtr.Zero;
        }


        public static int FreeCOMObject(object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
            {
                return Marshal.ReleaseComObject(obj);
            }

            return 0;
        }

        public static Guid GetPinCategory(IPin pin)
        {
            // The category comes only from a StandInPin's Category and is Guid.Empty for any other
            // pin, whereas DirectShowLib reads it through the pin's IKsPropertySet.
            return (pin as StandInPin)?.Category ?? Guid.Empty;
        }

        public static List<Guid> PinMajorTypes(IPin pin)
        {
            var result = new List<Guid>();
            var mt = new AMMediaType();
            if (pin.ConnectionMediaType(mt) == 0)
            {
                result.Add(mt.majorType);
                FreeAMMediaType(mt);
            }

            if (pin.EnumMediaTypes(out var e) == 0)
            {
                var one = new AMMediaType[1];
                while (e.Next(1, one, IntPtr.Zero) == 0)
                {
                    result.Add(one[0].majorType);
                    FreeAMMediaType(one[0]);
                }
            }

            var sp = pin as StandInPin;
            if (sp != null)
            {
                result.AddRange(sp.AcceptedMajorTypes);
            }

            return result;
        }
    }
}
