/*
 * Static DirectShowLib helpers that create COM filters, walk a filter's pins and their media
 * types, find devices by name or path, add devices to a filter graph, show property pages and read
 * video format headers. Most pin lookups build on GetPins, which enumerates a filter's pins one at
 * a time; the direction, name, connection, media type and category searches each filter that list.
 * Failures are mostly turned into null, empty results or false rather than exceptions, so callers
 * must check what comes back. Pins and filters handed back are live COM references that the caller
 * owns and releases with ReleaseCOM.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.Classes;
using VisioForge.Types;

namespace VisioForge.MediaFramework.DS
{
    public static class DSHelper
    {
        /// <summary>
        /// Any exception thrown while creating the object is swallowed and reported as null, so a
        /// class that cannot be created shows up only as a null return.
        /// </summary>
        public static object CreateFilter(Guid clsid)
        {
            try
            {
                return ComRegistry.CreateInstance(clsid);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Drops one runtime-callable-wrapper reference when the object is a COM object; null and
        /// managed objects are ignored, and exceptions from the release are swallowed.
        /// </summary>
        public static void ReleaseCOM(object o)
        {
            if (o != null && Marshal.IsComObject(o))
            {
                try
                {
                    Marshal.ReleaseComObject(o);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Asks the enumerator for one pin per call until it returns a non-zero HRESULT or a null
        /// pin. A null filter or a failed EnumPins gives an empty list. The enumerator is released
        /// here, but the pins are not; the caller owns them.
        /// </summary>
        public static List<IPin> GetPins(IBaseFilter filter)
        {
            var list = new List<IPin>();
            if (filter == null || filter.EnumPins(out IEnumPins e) < 0 || e == null)
            {
                return list;
            }

            var pins = new IPin[1];
            while (e.Next(1, pins, IntPtr.Zero) == 0 && pins[0] != null)
            {
                list.Add(pins[0]);
                // Clearing the slot means the null check in the loop condition sees only what the
                // next Next call writes.
                pins[0] = null;
            }

            ReleaseCOM(e);
            return list;
        }

        /// <summary>
        /// Keeps pins whose QueryDirection succeeds and reports dir; pins whose query fails are
        /// dropped.
        /// </summary>
        public static List<IPin> GetPins(IBaseFilter filter, PinDirection dir)
        {
            return GetPins(filter).FindAll(p => p.QueryDirection(out PinDirection d) == 0 && d == dir);
        }

        /// <summary>
        /// The index counts only pins of the given direction, in enumeration order. Example: with
        /// pins In0, Out0, In1, asking for Input index 1 returns In1. An index outside the range
        /// returns null.
        /// </summary>
        public static IPin GetPin(IBaseFilter filter, PinDirection dir, int index)
        {
            List<IPin> pins = GetPins(filter, dir);
            return index >= 0 && index < pins.Count ? pins[index] : null;
        }

        /// <summary>
        /// Returns the first pin whose QueryPinInfo name equals name with an ordinal,
        /// case-sensitive comparison, or null if none matches.
        /// </summary>
        public static IPin GetPin(IBaseFilter filter, string name)
        {
            foreach (IPin pin in GetPins(filter))
            {
                if (GetPinName(pin) == name)
                {
                    return pin;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the pin is null or QueryPinInfo fails.
        /// </summary>
        public static string GetPinName(IPin pin)
        {
            if (pin == null || pin.QueryPinInfo(out PinInfo info) < 0)
            {
                return null;
            }

            return info.name;
        }

        /// <summary>
        /// The HRESULT from ConnectedTo is not checked, so only whether it wrote a peer pin decides
        /// the result.
        /// </summary>
        public static bool IsPinConnected(IPin pin)
        {
            if (pin == null)
            {
                return false;
            }

            pin.ConnectedTo(out IPin other);
            return other != null;
        }

        public static bool IsConnected(IBaseFilter filter, PinDirection dir)
        {
            return GetPins(filter, dir).Exists(IsPinConnected);
        }

        /// <summary>
        /// Returns the first pin of that direction that has no peer, or null.
        /// </summary>
        public static IPin GetFreePin(IBaseFilter filter, PinDirection dir)
        {
            return GetPins(filter, dir).Find(p => !IsPinConnected(p));
        }

        /// <summary>
        /// Walks the pin's preferred media types and stops at the first whose major type matches.
        /// Each type is freed right after its check, so none outlives the loop. The pin must not be
        /// null because EnumMediaTypes is called on it directly.
        /// </summary>
        public static bool PinHasMajorType(IPin pin, Guid majorType)
        {
            if (pin.EnumMediaTypes(out IEnumMediaTypes e) < 0 || e == null)
            {
                return false;
            }

            bool found = false;
            var types = new AMMediaType[1];
            while (!found && e.Next(1, types, IntPtr.Zero) == 0 && types[0] != null)
            {
                found = types[0].majorType == majorType;
                DsUtils.FreeAMMediaType(types[0]);
                types[0] = null;
            }

            ReleaseCOM(e);
            return found;
        }

        /// <summary>
        /// Skips connected pins and returns the first free pin that lists the major type among its
        /// enumerated types. Failing that, it returns the first free pin that accepts a bare type
        /// of that major type through QueryAccept. Example: free pin A lists nothing but accepts
        /// audio, and free pin B lists audio; the result for audio is B, because the scan goes on
        /// after A is kept as the fallback.
        /// </summary>
        public static IPin GetFreePinWithMediaType(IBaseFilter filter, PinDirection dir, Guid majorType)
        {
            IPin fallback = null;
            foreach (IPin pin in GetPins(filter, dir))
            {
                if (IsPinConnected(pin))
                {
                    continue;
                }

                if (PinHasMajorType(pin, majorType))
                {
                    return pin;
                }

                if (fallback == null)
                {
                    // Only majorType is set and subtype and format stay empty, so the check asks
                    // whether the pin takes that major type at all.
                    var mt = new AMMediaType { majorType = majorType };
                    if (pin.QueryAccept(mt) == 0)
                    {
                        fallback = pin;
                    }
                }
            }

            return fallback;
        }

        /// <summary>
        /// Flat name/number pairs read two entries at a time; each name must be directly followed
        /// by its int, or the casts in TVTunerGetTVCountryCodes fail.
        /// </summary>
        private static readonly object[] Countries =
        {
            "Argentina", 54, "Australia", 61, "Austria", 43, "Belgium", 32, "Brazil", 55, "Bulgaria", 359, "Canada", 2,
            "Chile", 56, "China", 86, "Colombia", 57, "Croatia", 385, "Czech Republic", 420, "Denmark", 45, "Egypt", 20,
            "Finland", 358, "France", 33, "Germany", 49, "Greece", 30, "Hong Kong", 852, "Hungary", 36, "India", 91,
            "Indonesia", 62, "Ireland", 353, "Israel", 972, "Italy", 39, "Japan", 81, "Korea", 82, "Mexico", 52,
            "Netherlands", 31, "New Zealand", 64, "Norway", 47, "Poland", 48, "Portugal", 351, "Romania", 40, "Russia", 7,
            "Saudi Arabia", 966, "Singapore", 65, "Slovakia", 421, "South Africa", 27, "Spain", 34, "Sweden", 46,
            "Switzerland", 41, "Taiwan", 886, "Thailand", 66, "Turkey", 90, "Ukraine", 380, "United Kingdom", 44,
            "United States", 1,
        };

        /// <summary>
        /// Creates the list when it is null, then replaces its contents with one DSTVCountry per
        /// pair in Countries. An odd array length would make the last read go out of range.
        /// </summary>
        public static void TVTunerGetTVCountryCodes(ref List<DSTVCountry> countries)
        {
            countries = countries ?? new List<DSTVCountry>();
            countries.Clear();
            for (int i = 0; i < Countries.Length; i += 2)
            {
                countries.Add(new DSTVCountry((string)Countries[i], (int)Countries[i + 1]));
            }
        }

        /// <summary>
        /// Maps a crossbar physical connector type to a display label; any value not listed gives
        /// "Unknown".
        /// </summary>
        public static string Crossbar_GetPhysicalPinName(PhysicalConnectorType type)
        {
            switch (type)
            {
                case PhysicalConnectorType.Video_Tuner: return "Tuner";
                case PhysicalConnectorType.Video_Composite: return "Composite";
                case PhysicalConnectorType.Video_SVideo: return "SVideo";
                case PhysicalConnectorType.Video_RGB: return "RGB";
                case PhysicalConnectorType.Video_YRYBY: return "YRYBY";
                case PhysicalConnectorType.Video_SerialDigital: return "Serial Digital";
                case PhysicalConnectorType.Video_ParallelDigital: return "Parallel Digital";
                case PhysicalConnectorType.Video_SCSI: return "SCSI";
                case PhysicalConnectorType.Video_AUX: return "AUX";
                case PhysicalConnectorType.Video_1394: return "1394";
                case PhysicalConnectorType.Video_USB: return "USB";
                case PhysicalConnectorType.Video_VideoDecoder: return "Video Decoder";
                case PhysicalConnectorType.Video_VideoEncoder: return "Video Encoder";
                case PhysicalConnectorType.Video_SCART: return "SCART";
                case PhysicalConnectorType.Video_Black: return "Black";
                case PhysicalConnectorType.Audio_Tuner: return "Audio Tuner";
                case PhysicalConnectorType.Audio_Line: return "Audio Line";
                case PhysicalConnectorType.Audio_Mic: return "Audio Mic";
                case PhysicalConnectorType.Audio_AESDigital: return "Audio AES Digital";
                case PhysicalConnectorType.Audio_SPDIFDigital: return "Audio SPDIF Digital";
                case PhysicalConnectorType.Audio_SCSI: return "Audio SCSI";
                case PhysicalConnectorType.Audio_AUX: return "Audio AUX";
                case PhysicalConnectorType.Audio_1394: return "Audio 1394";
                case PhysicalConnectorType.Audio_USB: return "Audio USB";
                case PhysicalConnectorType.Audio_AudioDecoder: return "Audio Decoder";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// Matches on friendly name first and only then on device path, so a device whose name
        /// equals name wins over another device whose path equals it. A null or empty name returns
        /// null, and a null array from GetDevicesOfCat is treated as empty.
        /// </summary>
        public static DsDevice FindDevice(Guid category, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            DsDevice[] devices = DsDevice.GetDevicesOfCat(category) ?? new DsDevice[0];
            return Array.Find(devices, d => d.Name == name) ?? Array.Find(devices, d => d.DevicePath == name);
        }

        /// <summary>
        /// First asks the graph to add the device through its moniker. If that gives a failing
        /// HRESULT or throws, it falls back to creating the device's ClassID directly and adding
        /// that instance. With a null graph, only the direct creation runs and the filter comes
        /// back without being added. The graph name defaults to the device's friendly name.
        /// </summary>
        public static IBaseFilter CreateDeviceFilter(IFilterGraph2 graph, DsDevice device, string filterName)
        {
            if (device == null)
            {
                return null;
            }

            IBaseFilter filter = null;
            if (graph != null && device.Mon != null)
            {
                try
                {
                    if (graph.AddSourceFilterForMoniker(device.Mon, null, filterName ?? device.Name, out filter) < 0)
                    {
                        filter = null;
                    }
                }
                catch
                {
                    filter = null;
                }
            }

            if (filter == null)
            {
                filter = CreateFilter(device.ClassID) as IBaseFilter;
                if (filter != null && graph != null && graph.AddFilter(filter, filterName ?? device.Name) < 0)
                {
                    // A filter the graph refused is released and null is returned, so no
                    // unattached instance leaks to the caller.
                    ReleaseCOM(filter);
                    filter = null;
                }
            }

            return filter;
        }

        /// <summary>
        /// The name is both the lookup key and the name the filter gets in the graph; null when no
        /// device matches.
        /// </summary>
        public static object GetDeviceByName(IFilterGraph2 graph, Guid category, string name)
        {
            return CreateDeviceFilter(graph, FindDevice(category, name), name);
        }

        public static object GetDSDeviceFilter(IFilterGraph2 graph, Guid category, string name)
        {
            return GetDeviceByName(graph, category, name);
        }

        /// <summary>
        /// Creates a fresh instance, outside any graph, of the matched device's class, or of
        /// category itself used as a class ID when no device matches. It returns the CLSIDs of that
        /// instance's property pages. The CLSID block from GetPages is copied to a managed array
        /// and then freed, and the instance is released in the finally block. A creation failure or
        /// missing ISpecifyPropertyPages gives an empty array.
        /// </summary>
        public static Guid[] GetFilterPropertyPages(string filterName, Guid category)
        {
            DsDevice device = FindDevice(category, filterName);
            object filter = device != null ? CreateFilter(device.ClassID) : CreateFilter(category);
            try
            {
                if (filter is ISpecifyPropertyPages pages && pages.GetPages(out DsCAUUID cauuid) == 0)
                {
                    Guid[] result = cauuid.ToGuidArray();
                    if (cauuid.pElems != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(cauuid.pElems);
                    }

                    return result;
                }

                return new Guid[0];
            }
            finally
            {
                ReleaseCOM(filter);
            }
        }

        /// <summary>
        /// The page value is used as a zero-based index, so the page exists when the list is longer
        /// than that value. Example: with 2 pages, value 1 is present and value 2 is not.
        /// </summary>
        public static bool HasFilterPropertyPage(string filterName, Guid category, VFPropertyPage page)
        {
            return GetFilterPropertyPages(filterName, category).Length > (int)page;
        }

        /// <summary>
        /// Gives the same result as HasFilterPropertyPage.
        /// </summary>
        public static bool HaveFilterPropertyPage(string filterName, Guid category, VFPropertyPage page)
        {
            return HasFilterPropertyPage(filterName, category, page);
        }

        /// <summary>
        /// The page index only gates the call; all cElems page CLSIDs are passed to the frame, so
        /// it is given every page of a new, ungraphed instance. The CLSID block is freed whether or
        /// not the frame was opened.
        /// </summary>
        public static void ShowFilterPropertyPage(IntPtr parent, string filterName, Guid category, VFPropertyPage page)
        {
            DsDevice device = FindDevice(category, filterName);
            object filter = device != null ? CreateFilter(device.ClassID) : CreateFilter(category);
            try
            {
                if (filter is ISpecifyPropertyPages pages && pages.GetPages(out DsCAUUID cauuid) == 0)
                {
                    if (cauuid.cElems > (int)page)
                    {
                        DirectShowLib.StandIn.PropertyFrame.OleCreatePropertyFrame(parent, 0, 0, filterName, 1, ref filter, cauuid.cElems, cauuid.pElems, 0, 0, IntPtr.Zero);
                    }

                    Marshal.FreeCoTaskMem(cauuid.pElems);
                }
            }
            finally
            {
                ReleaseCOM(filter);
            }
        }

        /// <summary>
        /// Takes the format of the pin's current connection. When ConnectionMediaType fails, it
        /// uses IAMStreamConfig.GetFormat on the pin instead. If neither works, both outputs stay
        /// null. The caller owns mediaType; info is a managed copy of its video header, or null for
        /// formats that are not video.
        /// </summary>
        public static void GetPinVideoInfo(IPin pin, out VideoInfoHeader info, out AMMediaType mediaType)
        {
            info = null;
            mediaType = null;
            if (pin == null)
            {
                return;
            }

            var mt = new AMMediaType();
            if (pin.ConnectionMediaType(mt) != 0)
            {
                if (pin is IAMStreamConfig config && config.GetFormat(out AMMediaType current) == 0 && current != null)
                {
                    mt = current;
                }
                else
                {
                    return;
                }
            }

            mediaType = mt;
            info = GetVideoInfo(mt);
        }

        /// <summary>
        /// Copies the format block into a managed VideoInfoHeader. A VideoInfo2 block is reduced to
        /// the fields both headers share, so its interlace and aspect-ratio fields are dropped. Any
        /// other format type, a null type or a null format pointer gives null.
        /// </summary>
        public static VideoInfoHeader GetVideoInfo(AMMediaType mt)
        {
            if (mt == null || mt.formatPtr == IntPtr.Zero)
            {
                return null;
            }

            if (mt.formatType == FormatType.VideoInfo)
            {
                return (VideoInfoHeader)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader));
            }

            if (mt.formatType == FormatType.VideoInfo2)
            {
                var v2 = (VideoInfoHeader2)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader2));
                return new VideoInfoHeader { SrcRect = v2.SrcRect, TargetRect = v2.TargetRect, BitRate = v2.BitRate, BitErrorRate = v2.BitErrorRate, AvgTimePerFrame = v2.AvgTimePerFrame, BmiHeader = v2.BmiHeader };
            }

            return null;
        }

        /// <summary>
        /// Disposes the object when it implements IDisposable; other values, including null, are
        /// ignored.
        /// </summary>
        public static void FreeDSLibrary(object library)
        {
            (library as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Copies through a managed byte array of length bytes, so each call allocates that much.
        /// Null pointers or a non-positive length make it a no-op, and both regions must hold at
        /// least length bytes.
        /// </summary>
        public static void CopyMemory(IntPtr destination, IntPtr source, int length)
        {
            if (destination == IntPtr.Zero || source == IntPtr.Zero || length <= 0)
            {
                return;
            }

            var buffer = new byte[length];
            Marshal.Copy(source, buffer, 0, length);
            Marshal.Copy(buffer, 0, destination, length);
        }

        /// <summary>
        /// Fits a videoWidth x videoHeight picture centred inside a width x height area while
        /// keeping its aspect ratio. It first fills the full width and falls back to the full
        /// height if that is too tall. Example: area 800x600 with 1920x1080 video gives h = 450 and
        /// rect (0, 75, 800, 525). With 640x640 video, h = 800 exceeds 600, so w = h = 600 and the
        /// rect is (100, 0, 700, 600). A non-positive size returns the area from the origin, with
        /// negatives clamped to 0.
        /// </summary>
        public static DsRect GetLetterboxCoordinates(int width, int height, int videoWidth, int videoHeight)
        {
            if (width <= 0 || height <= 0 || videoWidth <= 0 || videoHeight <= 0)
            {
                return new DsRect(0, 0, Math.Max(width, 0), Math.Max(height, 0));
            }

            int w = width;
            // The long cast keeps width * videoHeight from overflowing int before the division.
            int h = (int)((long)width * videoHeight / videoWidth);
            if (h > height)
            {
                h = height;
                w = (int)((long)height * videoWidth / videoHeight);
            }

            int left = (width - w) / 2;
            int top = (height - h) / 2;
            return new DsRect(left, top, left + w, top + h);
        }

        /// <summary>
        /// Reads the pin's category GUID, property 0 of the pin property set, into a 16-byte COM
        /// buffer that is freed on every path. A pin without IKsPropertySet, a failed Get, or fewer
        /// than 16 bytes returned gives Guid.Empty.
        /// </summary>
        public static Guid GetPinCategory(IPin pin)
        {
            if (pin is IKsPropertySet ks)
            {
                IntPtr data = Marshal.AllocCoTaskMem(16);
                try
                {
                    if (ks.Get(PropSetID.Pin, 0, IntPtr.Zero, 0, data, 16, out int returned) == 0 && returned >= 16)
                    {
                        return (Guid)Marshal.PtrToStructure(data, typeof(Guid));
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(data);
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Returns the first pin of that direction whose category matches. Passing Guid.Empty also
        /// matches any pin whose category cannot be read.
        /// </summary>
        public static IPin GetPinByCategory(IBaseFilter filter, PinDirection dir, Guid category)
        {
            return GetPins(filter, dir).Find(p => GetPinCategory(p) == category);
        }
    }
}
