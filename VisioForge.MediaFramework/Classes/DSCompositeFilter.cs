/*
 * Base for encoders built from several DirectShow filters: a main filter in Filter plus helper
 * filters tracked in Parts, all added to one graph. Property setters fill a settings dictionary
 * through Keep, keyed by the property's own name, and PushSettings later sends it to a filter.
 * Subclasses must call CreateMain first: it runs Init(graph, clsid), which calls Clear and so
 * removes every earlier part. They then add parts and connect pins with the helpers here, and
 * Clear tears the parts down again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public abstract class DSCompositeFilter : DSBaseFilter
    {
        protected readonly List<IBaseFilter> Parts = new List<IBaseFilter>();

        protected readonly Dictionary<string, object> Settings = new Dictionary<string, object>();

        protected T Get<T>(string name, T defaultValue = default(T))
        {
            object value;
            // The stored value is cast directly, so a value of another type throws
            // InvalidCastException instead of returning the default.
            return Settings.TryGetValue(name, out value) ? (T)value : defaultValue;
        }

        protected void Put(string name, object value)
        {
            Settings[name] = value;
        }

        /// <summary>
        /// CallerMemberName makes a property's getter read the same key its setter wrote; for
        /// example, Filename reads "Filename".
        /// </summary>
        protected T Value<T>([CallerMemberName] string name = null)
        {
            return Get<T>(name);
        }

        protected void Keep(object value, [CallerMemberName] string name = null)
        {
            Settings[name] = value;
        }

        protected bool CreateMain(IFilterGraph2 graph, string clsid)
        {
            // new Guid throws FormatException for a malformed string.
            if (!Init(graph, new Guid(clsid)) || Filter == null)
            {
                RaiseError("Unable to add filter " + Name);
                return false;
            }

            return true;
        }

        protected IBaseFilter AddPart(IFilterGraph2 graph, Guid clsid, string name)
        {
            IBaseFilter filter = DSHelper.CreateFilter(clsid) as IBaseFilter;
            if (filter == null || graph.AddFilter(filter, name) < 0)
            {
                RaiseError("Unable to add filter " + name);
                return null;
            }

            // Set here as well so that Clear has a graph to remove parts from even when no main
            // filter set one.
            Graph = graph;
            Parts.Add(filter);
            return filter;
        }

        protected IBaseFilter AddPart(IFilterGraph2 graph, string clsid, string name)
        {
            return AddPart(graph, new Guid(clsid), name);
        }

        protected IBaseFilter AddPartByName(IFilterGraph2 graph, Guid category, string friendlyName)
        {
            if (string.IsNullOrEmpty(friendlyName))
            {
                return null;
            }

            foreach (DsDevice device in DsDevice.GetDevicesOfCat(category))
            {
                // Friendly names compare case-insensitively and the first matching device wins.
                // The part is named after the requested name.
                if (string.Equals(device.Name, friendlyName, StringComparison.OrdinalIgnoreCase))
                {
                    return AddPart(graph, device.ClassID, friendlyName);
                }
            }

            RaiseError("Filter not found: " + friendlyName);
            return null;
        }

        protected IBaseFilter AddCodec(IFilterGraph2 graph, string name, bool filtersCategory, bool video)
        {
            // filtersCategory takes precedence over video: when true, the legacy filter category
            // is searched for either kind of codec.
            Guid category = filtersCategory ? FilterCategory.LegacyAmFilterCategory : video ? FilterCategory.VideoCompressorCategory : FilterCategory.AudioCompressorCategory;
            return AddPartByName(graph, category, name);
        }

        protected static IPin FreePin(IBaseFilter filter, PinDirection direction, Guid majorType)
        {
            if (filter == null)
            {
                return null;
            }

            IPin typed = majorType != Guid.Empty ? DSHelper.GetFreePinWithMediaType(filter, direction, majorType) : null;
            // With a major type, an output pin must have that type or null is returned, while an
            // input pin falls back to any free input. With Guid.Empty, either direction takes any
            // free pin.
            return typed != null || direction == PinDirection.Output && majorType != Guid.Empty ? typed : DSHelper.GetFreePin(filter, direction);
        }

        protected int ConnectPin(IFilterGraph2 graph, IPin output, IBaseFilter target, Guid majorType)
        {
            IPin input = FreePin(target, PinDirection.Input, majorType);
            if (output == null || input == null)
            {
                // A fixed failure code is returned when either pin is missing. Unlike the base
                // Connect, no error is raised here.
                return unchecked((int)0x80004005);
            }

            int hr = graph.Connect(output, input);
            // Only the input pin found here is released; the output pin belongs to the caller.
            DSHelper.ReleaseCOM(input);
            return hr;
        }

        protected int ConnectFilters(IFilterGraph2 graph, IBaseFilter source, IBaseFilter target, Guid majorType)
        {
            // The source output is picked without a type filter; the type only narrows the choice
            // of the target's input.
            IPin output = FreePin(source, PinDirection.Output, Guid.Empty);
            int hr = ConnectPin(graph, output, target, majorType);
            DSHelper.ReleaseCOM(output);
            return hr;
        }

        protected int ConnectThrough(IFilterGraph2 graph, IPin pin, IBaseFilter codec, IBaseFilter target, Guid majorType)
        {
            if (codec == null)
            {
                return ConnectPin(graph, pin, target, majorType);
            }

            int hr = ConnectPin(graph, pin, codec, Guid.Empty);
            // The codec's input is taken without a type filter, and only the codec-to-target link
            // uses majorType. Any nonzero result stops the chain, positive codes included.
            return hr != 0 ? hr : ConnectFilters(graph, codec, target, majorType);
        }

        protected int PushSettings(IBaseFilter filter, Func<string, bool> select = null)
        {
            IVFFilterSettings settings = filter as IVFFilterSettings;
            if (settings == null)
            {
                return unchecked((int)0x80004002);
            }

            foreach (KeyValuePair<string, object> setting in Settings)
            {
                if (select == null || select(setting.Key))
                {
                    // Each entry goes out under its dictionary key, which for values stored
                    // through Keep is the property name.
                    settings.SetParam(setting.Key, setting.Value);
                }
            }

            return 0;
        }

        protected int SetFile(IBaseFilter filter, string fileName)
        {
            IFileSinkFilter sink = filter as IFileSinkFilter;
            if (sink == null)
            {
                RaiseError("Filter has no file sink interface");
                return unchecked((int)0x80004002);
            }

            return sink.SetFileName(fileName, null);
        }

        protected void SetAudioFormat(IBaseFilter filter, int bitsPerSample, int channels, int sampleRate, string codecName)
        {
            // Uses the first free output pin, of any type, which must expose IAMStreamConfig. A
            // null filter yields no pin, and the method then returns quietly.
            IAMStreamConfig config = FreePin(filter, PinDirection.Output, Guid.Empty) as IAMStreamConfig;
            AMMediaType type = null;
            if (config == null || channels <= 0 || sampleRate <= 0 || config.GetFormat(out type) != 0 || type.formatType != FormatType.WaveEx)
            {
                DsUtils.FreeAMMediaType(type);
                return;
            }

            // The pin's own type (tag, subtype) stays; only channels, rate and bits are set.
            WaveFormatEx format = (WaveFormatEx)Marshal.PtrToStructure(type.formatPtr, typeof(WaveFormatEx));
            format.nChannels = (short)channels;
            format.nSamplesPerSec = sampleRate;
            // A bitsPerSample of 0 or less falls back to 16.
            format.wBitsPerSample = (short)(bitsPerSample > 0 ? bitsPerSample : 16);
            // Writes the edited structure back into the type's own format block so that SetFormat
            // receives it.
            Marshal.StructureToPtr(format, type.formatPtr, false);
            if (config.SetFormat(type) != 0)
            {
                RaiseError("Unable to set audio format of " + codecName);
            }

            DsUtils.FreeAMMediaType(type);
        }

        protected static void GetVideoSize(IPin pin, out int width, out int height)
        {
            width = 0;
            height = 0;
            AMMediaType type = new AMMediaType();
            if (pin == null || pin.ConnectionMediaType(type) != 0)
            {
                return;
            }

            if (type.formatType == FormatType.VideoInfo && type.formatPtr != IntPtr.Zero)
            {
                VideoInfoHeader info = (VideoInfoHeader)Marshal.PtrToStructure(type.formatPtr, typeof(VideoInfoHeader));
                width = info.BmiHeader.Width;
                // A negative biHeight marks a top-down bitmap, so -480 becomes 480.
                height = Math.Abs(info.BmiHeader.Height);
            }

            DsUtils.FreeAMMediaType(type);
        }

        public override void Clear()
        {
            foreach (IBaseFilter part in Parts)
            {
                // The main filter can also be in Parts (DSCustomEncoder's mux is). It is skipped
                // here and left to base.Clear.
                if (part != Filter)
                {
                    if (Graph != null)
                    {
                        Graph.RemoveFilter(part);
                    }

                    DSHelper.ReleaseCOM(part);
                }
            }

            // Settings are kept, so values set before Init survive the Clear that Init performs.
            Parts.Clear();
            base.Clear();
        }
    }
}
