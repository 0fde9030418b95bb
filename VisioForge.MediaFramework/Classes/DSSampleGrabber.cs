/*
 * Wraps the sample grabber filter so that media data passing through it is raised as OnBufferCB
 * events. Once Init has obtained ISampleGrabber, SetMediaType sets the type the grabber accepts
 * and Apply sets one-shot, buffering and the callback. After connection, FillMediaType reads the
 * connected type and copies its audio format fields. Clear detaches the callback and frees the
 * stored media type before the base class releases the filter.
 */
using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSSampleGrabber : DSBaseFilter
    {
        public static readonly Guid CLSID_SampleGrabber = new Guid("C1F400A0-3F08-11D3-9F0B-006008039E37");

        /// <summary>
        /// A single callback object per instance, kept in a readonly field, so the object the
        /// grabber calls stays referenced for the lifetime of this wrapper.
        /// </summary>
        private readonly Callback callback;

        private ISampleGrabber grabber;

        public DSSampleGrabber()
        {
            ClassID = CLSID_SampleGrabber;
            Name = "Sample Grabber";
            callback = new Callback(this);
        }

        public event EventHandler<SampleGrabberBufferCBEventArgs> OnBufferCB;

        public VFSampleGrabberMediaType GrabberMediaType { get; set; } = VFSampleGrabberMediaType.Subtype;

        public bool OneShot { get; set; }

        public bool BufferSamples { get; set; }

        public bool Preview { get; set; }

        /// <summary>
        /// Passed to ISampleGrabber.SetCallback: 0 selects SampleCB and 1 selects BufferCB, so by
        /// default data arrives through BufferCB.
        /// </summary>
        public int MethodToCall { get; set; } = 1;

        public bool MediaTypeFilled { get; set; }

        public int SampleRate { get; private set; }

        public int Channels { get; private set; }

        public int ChannelCount => Channels;

        public int AvgBytesPerSec { get; private set; }

        public int BytesPerSecond => AvgBytesPerSec;

        public int BitsPerSample { get; private set; }

        public int BlockAlign { get; private set; }

        public AMMediaType ConnectedMediaType { get; private set; }

        public override bool Init(IFilterGraph2 graph, Guid clsid)
        {
            return base.Init(graph, clsid) && InitIntf();
        }

        public override bool InitIntf()
        {
            grabber = Filter as ISampleGrabber;
            if (grabber == null && Filter != null)
            {
                RaiseError("Sample grabber interface not available");
            }

            return grabber != null;
        }

        public void SetMediaType()
        {
            if (grabber == null)
            {
                return;
            }

            // The major type is always audio. The PCM subtype is added unless GrabberMediaType is
            // MajorType, in which case any audio subtype is accepted.
            var mt = new AMMediaType { majorType = MediaType.Audio };
            if (GrabberMediaType != VFSampleGrabberMediaType.MajorType)
            {
                mt.subType = MediaSubType.PCM;
            }

            int hr = grabber.SetMediaType(mt);
            if (hr < 0)
            {
                RaiseError("Unable to set sample grabber media type: " + DsError.GetErrorText(hr));
            }
        }

        public void SetCallback(int method)
        {
            MethodToCall = method;
            // MethodToCall is stored even while no interface exists, so a later Apply uses the
            // same method.
            grabber?.SetCallback(callback, method);
        }

        public void Apply()
        {
            if (grabber == null)
            {
                return;
            }

            grabber.SetOneShot(OneShot);
            grabber.SetBufferSamples(BufferSamples);
            grabber.SetCallback(callback, MethodToCall);
        }

        public void ApplyParameters()
        {
            Apply();
            // Apply runs first, then the connected media type is read.
            FillMediaType();
        }

        public void FillMediaType()
        {
            if (grabber == null)
            {
                return;
            }

            var mt = new AMMediaType();
            // When no connected type can be read, every earlier value, including MediaTypeFilled,
            // stays as it was.
            if (grabber.GetConnectedMediaType(mt) != 0)
            {
                return;
            }

            // Only a WaveFormatEx block is decoded. For other format types the audio fields keep
            // their earlier values, while ConnectedMediaType is still replaced.
            if (mt.formatType == FormatType.WaveEx && mt.formatPtr != IntPtr.Zero)
            {
                var wf = (WaveFormatEx)Marshal.PtrToStructure(mt.formatPtr, typeof(WaveFormatEx));
                SampleRate = wf.nSamplesPerSec;
                Channels = wf.nChannels;
                AvgBytesPerSec = wf.nAvgBytesPerSec;
                BitsPerSample = wf.wBitsPerSample;
                BlockAlign = wf.nBlockAlign;
            }

            // The previous type is freed before it is replaced, so this object holds one connected
            // media type at a time and frees it itself.
            if (ConnectedMediaType != null)
            {
                DsUtils.FreeAMMediaType(ConnectedMediaType);
            }

            ConnectedMediaType = mt;
            MediaTypeFilled = true;
        }

        public override void Clear()
        {
            // The callback is detached first so the filter stops calling into this object once it
            // is cleared.
            grabber?.SetCallback(null, MethodToCall);
            grabber = null;
            if (ConnectedMediaType != null)
            {
                DsUtils.FreeAMMediaType(ConnectedMediaType);
                ConnectedMediaType = null;
            }

            MediaTypeFilled = false;
            base.Clear();
        }

        private void Raise(double time, IntPtr buffer, int length)
        {
            OnBufferCB?.Invoke(this, new SampleGrabberBufferCBEventArgs(time, buffer, length));
        }

        private sealed class Callback : ISampleGrabberCB
        {
            private readonly DSSampleGrabber owner;

            public Callback(DSSampleGrabber owner)
            {
                this.owner = owner;
            }

            public int SampleCB(double SampleTime, IMediaSample pSample)
            {
                // SampleCB delivers a media sample rather than a raw buffer, so its data pointer
                // and actual length are extracted and both modes raise the same event. A sample
                // whose pointer cannot be read is skipped, and 0 is still returned.
                if (pSample != null && pSample.GetPointer(out IntPtr buffer) == 0)
                {
                    owner.Raise(SampleTime, buffer, pSample.GetActualDataLength());
                }

                return 0;
            }

            public int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen)
            {
                owner.Raise(SampleTime, pBuffer, BufferLen);
                return 0;
            }
        }
    }
}
