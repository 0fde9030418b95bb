/*
 * Snapshots a filter's pins at construction, storing each with its direction in enumeration order,
 * and owns those pin references until Clear or Dispose releases them. PinInfo queries the pin
 * again on each call. Entry objects handed out share the same pin references, so they must not be
 * used after Clear.
 */
using System;
using System.Collections.Generic;
using DirectShowLib;

namespace VisioForge.MediaFramework.DS
{
    public class VFPinList : IDisposable
    {
        private readonly List<Entry> items = new List<Entry>();

        public VFPinList(IBaseFilter filter)
        {
            foreach (IPin pin in DSHelper.GetPins(filter))
            {
                pin.QueryPinInfo(out PinInfo info);
                items.Add(new Entry { pin = pin, dir = info.dir });
            }
        }

        public int Count => items.Count;

        public Entry this[int index] => items[index];

        public PinInfo PinInfo(int index)
        {
            items[index].pin.QueryPinInfo(out PinInfo info);
            return info;
        }

        public IPin Pin(int index)
        {
            return items[index].pin;
        }

        public void Clear()
        {
            // Each pin is released once here, which is why this list, not the caller, owns the
            // references taken in the constructor.
            foreach (Entry item in items)
            {
                DSHelper.ReleaseCOM(item.pin);
            }

            items.Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Public fields let VFEnumMediaType.Assign read the stored pin directly.
        /// </summary>
        public class Entry
        {
            public IPin pin;

            public PinDirection dir;
        }
    }
}
