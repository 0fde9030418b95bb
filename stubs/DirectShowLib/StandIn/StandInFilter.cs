// Stands in for the DirectShow base classes (CBaseFilter, CBasePin, CTransformFilter, CSource, IMediaSample):
// managed filters and pins that connect by media type and push samples synchronously along connections.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DirectShowLib.StandIn
{
    public class MediaSample
    {
        public byte[] Buffer;
        public int Length;
        public long StartTime;
        public long EndTime;
        public AMMediaType MediaType;

        public MediaSample()
        {
        }

        public MediaSample(byte[] buffer, int length, long startTime, long endTime, AMMediaType mediaType)
        {
            Buffer = buffer;
            Length = length;
            StartTime = startTime;
            EndTime = endTime;
            MediaType = mediaType;
        }

        public MediaSample Clone()
        {
            var copy = (MediaSample)MemberwiseClone();
            copy.Buffer = new byte[Length];
            System.Buffer.BlockCopy(Buffer, 0, copy.Buffer, 0, Length);
            return copy;
        }
    }

    public abstract class StandInFilter : IBaseFilter
    {
        private readonly List<StandInPin> pins = new List<StandInPin>();
        private DateTime runStart;

        protected readonly object StreamLock = new object();

        protected StandInFilter(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public IFilterGraph Graph { get; private set; }

        public FilterState State { get; private set; }

        public IList<StandInPin> Pins
        {
            get
            {
                lock (pins)
                {
                    return pins.ToArray();
                }
            }
        }

        public virtual Guid ClassId => GetType().IsDefined(typeof(GuidAttribute), true) ? GetType().GUID : Guid.Empty;

        /// <summary>
        /// Stream time here is wall-clock time since this filter last entered Running, and 0
        /// otherwise, and the tStart given to Run is ignored, unlike CBaseFilter, which measures
        /// stream time on the graph's reference clock relative to tStart.
        /// </summary>
        public long StreamTime => State == FilterState.Running ? (DateTime.UtcNow - runStart).Ticks : 0;

        public IEnumerable<StandInPin> Inputs => Pins.Where(p => p.Direction == PinDirection.Input);

        public IEnumerable<StandInPin> Outputs => Pins.Where(p => p.Direction == PinDirection.Output);

        protected StandInPin AddInputPin(string name, params Guid[] acceptedMajorTypes)
        {
            var pin = new StandInPin(this, name, PinDirection.Input);
            pin.AcceptedMajorTypes.AddRange(acceptedMajorTypes ?? new Guid[0]);
            lock (pins)
            {
                pins.Add(pin);
            }

            return pin;
        }

        protected StandInPin AddOutputPin(string name, AMMediaType type)
        {
            var pin = new StandInPin(this, name, PinDirection.Output);
            if (type != null)
            {
                pin.MediaTypes.Add(type);
            }

            lock (pins)
            {
                pins.Add(pin);
            }

            return pin;
        }

        protected T AddPin<T>(T pin) where T : StandInPin
        {
            lock (pins)
            {
                pins.Add(pin);
            }

            return pin;
        }

        protected void RemovePin(StandInPin pin)
        {
            if (pin.ConnectedPin != null)
            {
                pin.ConnectedPin.Disconnect();
                pin.Disconnect();
            }

            lock (pins)
            {
                pins.Remove(pin);
            }
        }

        protected internal virtual void OnReceive(StandInPin input, MediaSample sample)
        {
            DeliverToOutputs(sample);
        }

        protected void DeliverToOutputs(MediaSample sample)
        {
            var outs = Outputs.Where(p => p.IsConnected).ToList();
            for (int i = 0; i < outs.Count; i++)
            {
                outs[i].Deliver(i == outs.Count - 1 ? sample : sample.Clone());
            }
        }

        internal void Receive(StandInPin input, MediaSample sample)
        {
            // A sample that arrives while stopped is dropped and no error reaches the sender,
            // unlike CBaseInputPin, whose Receive returns VFW_E_WRONG_STATE in that state.
            if (State == FilterState.Stopped)
            {
                return;
            }

            lock (StreamLock)
            {
                OnReceive(input, sample);
            }
        }

        protected internal virtual bool AcceptInput(StandInPin pin, AMMediaType type)
        {
            return type != null && (pin.AcceptedMajorTypes.Count == 0 || pin.AcceptedMajorTypes.Contains(type.majorType));
        }

        protected internal virtual IList<AMMediaType> GetOutputTypes(StandInPin pin)
        {
            return pin.MediaTypes;
        }

        protected internal virtual void OnConnected(StandInPin pin)
        {
        }

        protected void PropagateInputType()
        {
            foreach (var output in Outputs.Where(p => p.IsConnected && p.Format == null))
            {
                var type = GetOutputTypes(output).FirstOrDefault();
                var peer = output.ConnectedPin as StandInPin;
                if (type != null && peer != null && !Formats.Same(type, output.ConnectedType) && peer.QueryAccept(type) == 0)
                {
                    output.ChangeConnectedType(type);
                    peer.ChangeConnectedType(type);
                    peer.Filter.OnConnected(peer);
                }
            }
        }

        protected internal virtual void OnDisconnected(StandInPin pin)
        {
        }

        protected virtual void OnRun()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual int GetClassID(out Guid pClassID)
        {
            pClassID = ClassId;
            return 0;
        }

        public int Stop()
        {
            if (State != FilterState.Stopped)
            {
                State = FilterState.Stopped;
                OnStop();
            }

            return 0;
        }

        public int Pause()
        {
            if (State != FilterState.Paused)
            {
                State = FilterState.Paused;
                try
                {
                    OnPause();
                }
                catch (Exception)
                {
                    // As across COM, a failure comes back as an HRESULT, not as an exception.
                    return HResult.E_FAIL;
                }
            }

            return 0;
        }

        public int Run(long tStart)
        {
            // A stopped filter goes straight to Running without OnPause, whereas CBaseFilter::Run
            // pauses a stopped filter first.
            if (State != FilterState.Running)
            {
                runStart = DateTime.UtcNow;
                State = FilterState.Running;
                try
                {
                    OnRun();
                }
                catch (Exception)
                {
                    return HResult.E_FAIL;
                }
            }

            return 0;
        }

        public int GetState(int dwMilliSecsTimeout, out FilterState filtState)
        {
            filtState = State;
            return 0;
        }

        public int EnumPins(out IEnumPins ppEnum)
        {
            ppEnum = new PinEnumerator(Pins.Cast<IPin>().ToArray());
            return 0;
        }

        public int FindPin(string Id, out IPin ppPin)
        {
            ppPin = Pins.FirstOrDefault(p => p.Name == Id);
            return ppPin != null ? 0 : HResult.VFW_E_NOT_FOUND;
        }

        public int QueryFilterInfo(out FilterInfo pInfo)
        {
            pInfo = new FilterInfo { achName = Name, pGraph = Graph };
            return 0;
        }

        public int JoinFilterGraph(IFilterGraph pGraph, string pName)
        {
            Graph = pGraph;
            if (pName != null)
            {
                Name = pName;
            }

            return 0;
        }

        public override string ToString() => Name;
    }

    public abstract class TransformStandIn : StandInFilter
    {
        protected TransformStandIn(string name, params Guid[] acceptedMajorTypes) : base(name)
        {
            Input = AddInputPin("Input", acceptedMajorTypes);
            Output = AddOutputPin("Output", null);
        }

        public StandInPin Input { get; }

        public StandInPin Output { get; }

        protected virtual AMMediaType OutputType(AMMediaType input)
        {
            return input;
        }

        protected virtual void Transform(MediaSample sample)
        {
        }

        protected internal override void OnConnected(StandInPin pin)
        {
            if (pin == Input)
            {
                PropagateInputType();
            }
        }

        protected internal override IList<AMMediaType> GetOutputTypes(StandInPin pin)
        {
            if (pin == Output)
            {
                // Until the input is connected the output offers no types, so connecting it fails
                // with VFW_E_NO_ACCEPTABLE_TYPES, whereas CTransformOutputPin refuses with
                // E_UNEXPECTED.
                return Input.IsConnected ? new[] { OutputType(Input.ConnectedType) } : new AMMediaType[0];
            }

            return base.GetOutputTypes(pin);
        }

        protected internal override void OnReceive(StandInPin input, MediaSample sample)
        {
            // Transform edits the incoming sample in place and cannot drop it, unlike
            // CTransformFilter, which fills a separate output sample from the downstream allocator
            // and skips delivery when Transform returns S_FALSE.
            Transform(sample);
            if (Output.IsConnected)
            {
                sample.MediaType = Output.ConnectedType;
                Output.Deliver(sample);
            }
        }
    }

    internal class Enumerator<T>
    {
        private readonly Func<T, T> copy;
        private int index;

        public Enumerator(IEnumerable<T> items, Func<T, T> copy = null)
        {
            Items = items.ToArray();
            this.copy = copy ?? (x => x);
        }

        protected T[] Items { get; }

        /// <summary>
        /// A null fetched pointer is accepted for any count, whereas the base-class enumerators
        /// return E_INVALIDARG when it is null and more than one item is asked for; the items are
        /// also fixed when the enumerator is made, so VFW_E_ENUM_OUT_OF_SYNC is never returned.
        /// </summary>
        public int Next(int count, T[] into, IntPtr fetched)
        {
            int n = 0;
            while (n < count && index < Items.Length)
            {
                into[n++] = copy(Items[index++]);
            }

            if (fetched != IntPtr.Zero)
            {
                Marshal.WriteInt32(fetched, n);
            }

            return n == count ? 0 : 1;
        }
    }

    internal class PinEnumerator : Enumerator<IPin>, IEnumPins
    {
        public PinEnumerator(IEnumerable<IPin> items) : base(items)
        {
        }
    }

    internal class MediaTypeEnumerator : Enumerator<AMMediaType>, IEnumMediaTypes
    {
        public MediaTypeEnumerator(IEnumerable<AMMediaType> items) : base(items, Formats.Copy)
        {
        }
    }
}
