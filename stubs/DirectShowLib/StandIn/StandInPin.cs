// Stands in for a DirectShow pin (CBasePin / CBaseOutputPin / CBaseInputPin) with IAMStreamConfig and the pin-category
// property set of capture pins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DirectShowLib.StandIn
{
    public class StandInPin : IPin, IAMStreamConfig, IKsPropertySet
    {
        private readonly object sync = new object();

        public StandInPin(StandInFilter filter, string name, PinDirection direction)
        {
            Filter = filter;
            Name = name;
            Direction = direction;
        }

        public StandInFilter Filter { get; }

        public string Name { get; set; }

        public PinDirection Direction { get; }

        public Guid Category { get; set; }

        public List<Guid> AcceptedMajorTypes { get; } = new List<Guid>();

        public List<AMMediaType> MediaTypes { get; } = new List<AMMediaType>();

        public List<object> Caps { get; } = new List<object>();

        public AMMediaType Format { get; set; }

        public IPin ConnectedPin { get; private set; }

        public AMMediaType ConnectedType { get; private set; }

        public bool IsConnected => ConnectedPin != null;

        public void Deliver(MediaSample sample)
        {
            var peer = ConnectedPin as StandInPin;
            // Nothing comes back to the caller, and a pin with no peer drops the sample, unlike
            // CBaseOutputPin::Deliver, which returns VFW_E_NOT_CONNECTED or the downstream pin's
            // Receive result.
            if (peer != null && peer.ConnectedPin == this && Direction == PinDirection.Output)
            {
                peer.Filter.Receive(peer, sample);
            }
        }

        private IList<AMMediaType> Offered()
        {
            return Format != null ? new[] { Format } : Filter.GetOutputTypes(this);
        }

        public int Connect(IPin pReceivePin, AMMediaType pmt)
        {
            if (pReceivePin == null)
            {
                return HResult.E_POINTER;
            }

            if (Direction != PinDirection.Output)
            {
                // A pin of the wrong direction gets E_UNEXPECTED here and in ReceiveConnection,
                // where CBasePin returns VFW_E_INVALID_DIRECTION.
                return HResult.E_UNEXPECTED;
            }

            // Filter state is not checked, so pins connect while running, whereas CBasePin returns
            // VFW_E_NOT_STOPPED unless the filter is stopped; no allocator is negotiated either,
            // unlike CBaseOutputPin.
            lock (sync)
            {
                if (IsConnected)
                {
                    return HResult.VFW_E_ALREADY_CONNECTED;
                }

                var offered = Offered();
                var candidates = !Formats.IsPartial(pmt) && offered.Any(o => o.majorType == pmt.majorType && o.subType == pmt.subType)
                    ? new List<AMMediaType> { pmt }
                    : offered.Where(o => Formats.Matches(pmt, o)).ToList();
                foreach (var c in candidates)
                {
                    if (pReceivePin.ReceiveConnection(this, c) == 0)
                    {
                        ConnectedPin = pReceivePin;
                        ConnectedType = Formats.Copy(c);
                        Filter.OnConnected(this);
                        return 0;
                    }
                }

                return offered.Count == 0 ? HResult.VFW_E_NO_ACCEPTABLE_TYPES : HResult.VFW_E_TYPE_NOT_ACCEPTED;
            }
        }

        public int ReceiveConnection(IPin pReceivePin, AMMediaType pmt)
        {
            if (Direction != PinDirection.Input)
            {
                return HResult.E_UNEXPECTED;
            }

            lock (sync)
            {
                if (IsConnected)
                {
                    return HResult.VFW_E_ALREADY_CONNECTED;
                }

                if (!Filter.AcceptInput(this, pmt))
                {
                    return HResult.VFW_E_TYPE_NOT_ACCEPTED;
                }

                ConnectedPin = pReceivePin;
                ConnectedType = Formats.Copy(pmt);
            }

            Filter.OnConnected(this);
            return 0;
        }

        public int Disconnect()
        {
            // Disconnecting works in any filter state, unlike CBasePin, which returns
            // VFW_E_NOT_STOPPED for a filter that is not stopped.
            lock (sync)
            {
                if (!IsConnected)
                {
                    return 1;
                }

                ConnectedPin = null;
                ConnectedType = null;
            }

            Filter.OnDisconnected(this);
            return 0;
        }

        internal void ChangeConnectedType(AMMediaType mt)
        {
            ConnectedType = Formats.Copy(mt);
        }

        public int ConnectedTo(out IPin ppPin)
        {
            ppPin = ConnectedPin;
            return ppPin != null ? 0 : HResult.VFW_E_NOT_CONNECTED;
        }

        public int ConnectionMediaType(AMMediaType pmt)
        {
            var mt = ConnectedType;
            // A null pmt gives VFW_E_NOT_CONNECTED here, where CBasePin returns E_POINTER.
            if (mt == null || pmt == null)
            {
                return HResult.VFW_E_NOT_CONNECTED;
            }

            Formats.CopyTo(mt, pmt);
            return 0;
        }

        public int QueryPinInfo(out PinInfo pInfo)
        {
            pInfo = new PinInfo { filter = Filter, dir = Direction, name = Name };
            return 0;
        }

        public int QueryDirection(out PinDirection pPinDir)
        {
            pPinDir = Direction;
            return 0;
        }

        public int QueryAccept(AMMediaType pmt)
        {
            if (Direction == PinDirection.Input)
            {
                return Filter.AcceptInput(this, pmt) ? 0 : 1;
            }

            return pmt != null && Offered().Any(o => o.majorType == pmt.majorType && (pmt.subType == Guid.Empty || o.subType == pmt.subType)) ? 0 : 1;
        }

        public int EnumMediaTypes(out IEnumMediaTypes ppEnum)
        {
            ppEnum = new MediaTypeEnumerator(Direction == PinDirection.Output ? Offered() : MediaTypes);
            return 0;
        }

        public int SetFormat(AMMediaType pmt)
        {
            if (Direction != PinDirection.Output)
            {
                return HResult.E_NOTIMPL;
            }

            if (pmt == null)
            {
                Format = null;
                return 0;
            }

            var offered = Filter.GetOutputTypes(this);
            if ((offered.Count > 0 && !offered.Any(o => o.majorType == pmt.majorType && o.subType == pmt.subType)) || !WithinCaps(pmt))
            {
                return HResult.VFW_E_INVALIDMEDIATYPE;
            }

            var peer = ConnectedPin as StandInPin;
            if (peer != null)
            {
                if (peer.QueryAccept(pmt) != 0)
                {
                    return HResult.VFW_E_INVALIDMEDIATYPE;
                }

                peer.ChangeConnectedType(pmt);
                ChangeConnectedType(pmt);
                peer.Filter.OnConnected(peer);
            }

            Format = Formats.Copy(pmt);
            return 0;
        }

        private bool WithinCaps(AMMediaType pmt)
        {
            var v = Formats.GetVideoInfo(pmt);
            if (v == null || !Caps.OfType<VideoStreamConfigCaps>().Any())
            {
                return true;
            }

            for (int i = 0; i < MediaTypes.Count && i < Caps.Count; i++)
            {
                var c = Caps[i] as VideoStreamConfigCaps;
                if (c != null && MediaTypes[i].subType == pmt.subType && c.MaxOutputSize.Width == v.BmiHeader.Width
                    && c.MaxOutputSize.Height == Math.Abs(v.BmiHeader.Height)
                    && (v.AvgTimePerFrame == 0 || (v.AvgTimePerFrame >= c.MinFrameInterval && v.AvgTimePerFrame <= c.MaxFrameInterval)))
                {
                    return true;
                }
            }

            return false;
        }

        public int GetFormat(out AMMediaType pmt)
        {
            pmt = Formats.Copy(ConnectedType ?? Format ?? Offered().FirstOrDefault());
            return pmt != null ? 0 : HResult.VFW_E_NOT_CONNECTED;
        }

        public int GetNumberOfCapabilities(out int piCount, out int piSize)
        {
            piCount = Direction == PinDirection.Output ? MediaTypes.Count : 0;
            piSize = Caps.Count > 0 && Caps[0] != null ? Marshal.SizeOf(Caps[0]) : 0;
            return Direction == PinDirection.Output ? 0 : HResult.E_NOTIMPL;
        }

        public int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC)
        {
            ppmt = null;
            if (iIndex < 0 || iIndex >= MediaTypes.Count)
            {
                return 1;
            }

            ppmt = Formats.Copy(MediaTypes[iIndex]);
            if (pSCC != IntPtr.Zero && iIndex < Caps.Count && Caps[iIndex] != null)
            {
                Marshal.StructureToPtr(Caps[iIndex], pSCC, false);
            }

            return 0;
        }

        public int Set(Guid guidPropSet, int dwPropID, IntPtr pInstanceData, int cbInstanceData, IntPtr pPropData, int cbPropData)
        {
            return HResult.E_NOTIMPL;
        }

        public int Get(Guid guidPropSet, int dwPropID, IntPtr pInstanceData, int cbInstanceData, IntPtr pPropData, int cbPropData, out int pcbReturned)
        {
            pcbReturned = 0;
            if (guidPropSet != PropSetID.Pin || dwPropID != 0 || Category == Guid.Empty)
            {
                return HResult.E_NOTIMPL;
            }

            pcbReturned = 16;
            if (pPropData != IntPtr.Zero && cbPropData >= 16)
            {
                Marshal.Copy(Category.ToByteArray(), 0, pPropData, 16);
            }

            return 0;
        }

        public override string ToString() => Filter?.Name + "." + Name;
    }
}
