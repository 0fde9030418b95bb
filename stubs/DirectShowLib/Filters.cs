// Stands in for the standard Windows DirectShow filters (qcap.dll, quartz.dll, qedit.dll): smart tee, infinite pin tee,
// null renderer, sample grabber, AVI mux, file writer, WM ASF writer, colour converter / decoders, DV muxer and splitter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using DirectShowLib.StandIn;

namespace DirectShowLib
{
    internal static class Cat
    {
        public const string Legacy = "083863f1-70de-11d0-bd40-00a0c911ce86";
        public const string VideoInput = "860bb310-5d01-11d0-bd3b-00a0c911ce86";
        public const string AudioInput = "33d9a762-90c8-11d0-bd43-00a0c911ce86";
        public const string AudioRenderer = "e0f158e1-cb04-11d0-bd4e-00a0c911ce86";
        public const string VideoCompressor = "33d9a760-90c8-11d0-bd43-00a0c911ce86";
        public const string AudioCompressor = "33d9a761-90c8-11d0-bd43-00a0c911ce86";
        public const string TVTuner = "a799a800-a46d-11d0-a18c-00a02401dcd4";
        public const string Crossbar = "a799a801-a46d-11d0-a18c-00a02401dcd4";
        public const string TVAudio = "a799a802-a46d-11d0-a18c-00a02401dcd4";
        public const string BdaSource = "71985f48-1ca1-11d3-9cc8-00c04f7971e0";
        public const string BdaReceiver = "fd0a5af4-b41d-11d2-9c95-00c04f7971e0";
    }

    [Guid("cc58e280-8aa1-11d1-b3f1-00aa003761c5")]
    [StandInFilter("Smart Tee", Cat.Legacy)]
    public class SmartTee : StandInFilter
    {
        public SmartTee() : base("Smart Tee")
        {
            Input = AddInputPin("Input");
            AddOutputPin("Capture", null).Category = PinCategory.Capture;
            AddOutputPin("Preview", null).Category = PinCategory.Preview;
        }

        public StandInPin Input { get; }

        protected internal override IList<AMMediaType> GetOutputTypes(StandInPin pin)
        {
            return Input.IsConnected ? new[] { Input.ConnectedType } : new AMMediaType[0];
        }

        protected internal override void OnConnected(StandInPin pin)
        {
            if (pin == Input)
            {
                PropagateInputType();
            }
        }
    }

    [Guid("f8388a40-d5bb-11d0-be5a-0080c706568e")]
    [StandInFilter("Infinite Pin Tee Filter", Cat.Legacy)]
    public class InfTee : StandInFilter
    {
        public InfTee() : base("Infinite Pin Tee Filter")
        {
            Input = AddInputPin("Input");
            AddOutputPin("Output1", null);
        }

        public StandInPin Input { get; }

        protected internal override IList<AMMediaType> GetOutputTypes(StandInPin pin)
        {
            return Input.IsConnected ? new[] { Input.ConnectedType } : new AMMediaType[0];
        }

        protected internal override void OnConnected(StandInPin pin)
        {
            if (pin.Direction == PinDirection.Output && Outputs.All(p => p.IsConnected))
            {
                AddOutputPin("Output" + (Outputs.Count() + 1), null);
            }
            else if (pin == Input)
            {
                PropagateInputType();
            }
        }
    }

    [Guid("c1f400a4-3f08-11d3-9f0b-006008039e37")]
    [StandInFilter("Null Renderer", Cat.Legacy)]
    public class NullRenderer : StandInFilter
    {
        public NullRenderer() : base("Null Renderer")
        {
            AddInputPin("In");
        }
    }

    [Guid("c1f400a0-3f08-11d3-9f0b-006008039e37")]
    [StandInFilter("SampleGrabber", Cat.Legacy)]
    public class SampleGrabber : TransformStandIn, ISampleGrabber
    {
        private AMMediaType wanted;
        private bool oneShot;
        /// <summary>
        /// SetBufferSamples stores this flag, but nothing reads it, so no copy of the latest sample
        /// is kept; the real grabber keeps one for GetCurrentBuffer when the flag is true.
        /// </summary>
        private bool bufferSamples;
        private ISampleGrabberCB callback;
        private int whichMethod;
        private bool shotDone;

        public SampleGrabber() : base("SampleGrabber")
        {
        }

        protected internal override bool AcceptInput(StandInPin pin, AMMediaType type)
        {
            return type != null && Formats.Matches(wanted, type);
        }

        protected override void OnRun()
        {
            shotDone = false;
        }

        protected internal override void OnReceive(StandInPin input, MediaSample sample)
        {
            if (shotDone)
            {
                return;
            }

            var cb = callback;
            if (cb != null)
            {
                var handle = GCHandle.Alloc(sample.Buffer, GCHandleType.Pinned);
                try
                {
                    double time = sample.StartTime / 10000000.0;
                    if (whichMethod == 0)
                    {
                        cb.SampleCB(time, new SampleWrapper(sample, handle.AddrOfPinnedObject()));
                    }
                    else
                    {
                        cb.BufferCB(time, handle.AddrOfPinnedObject(), sample.Length);
                    }
                }
                finally
                {
                    handle.Free();
                }
            }

            if (oneShot)
            {
                shotDone = true;
                (Graph as FilterGraph)?.Complete();
            }

            base.OnReceive(input, sample);
        }

        public int SetOneShot(bool OneShot)
        {
            oneShot = OneShot;
            return 0;
        }

        public int SetMediaType(AMMediaType pmt)
        {
            wanted = Formats.Copy(pmt);
            return 0;
        }

        public int GetConnectedMediaType(AMMediaType pmt) => Input.ConnectionMediaType(pmt);

        public int SetBufferSamples(bool BufferThem)
        {
            bufferSamples = BufferThem;
            return 0;
        }

        public int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback)
        {
            callback = pCallback;
            whichMethod = WhichMethodToCallback;
            return 0;
        }
    }

    internal class SampleWrapper : IMediaSample
    {
        private readonly MediaSample sample;
        private readonly IntPtr pointer;

        public SampleWrapper(MediaSample sample, IntPtr pointer)
        {
            this.sample = sample;
            this.pointer = pointer;
        }

        public int GetPointer(out IntPtr ppBuffer)
        {
            ppBuffer = pointer;
            return 0;
        }

        public int GetActualDataLength() => sample.Length;

        /// <summary>
        /// The type is ignored and success is reported, whereas a real media sample takes on the
        /// given type.
        /// </summary>
        public int SetMediaType(AMMediaType pMediaType) => 0;
    }

    [Guid("e2510970-f137-11ce-8b67-00aa00a3f1a6")]
    [StandInFilter("AVI Mux", Cat.Legacy)]
    public class AviDest : StandInFilter
    {
        private readonly StandInPin output;
        private bool headerSent;

        public AviDest() : this("AVI Mux", MediaSubType.Avi)
        {
        }

        protected AviDest(string name, Guid outputSubType) : base(name)
        {
            AddInputPin("Input 01", MediaType.Video, MediaType.Audio, MediaType.Interleaved, MediaType.Text);
            output = AddOutputPin("AVI Out", Formats.Stream(outputSubType));
        }

        protected internal override void OnConnected(StandInPin pin)
        {
            if (pin.Direction == PinDirection.Input && Inputs.All(p => p.IsConnected))
            {
                AddInputPin($"Input {Inputs.Count() + 1:00}", MediaType.Video, MediaType.Audio, MediaType.Interleaved, MediaType.Text);
            }
        }

        protected override void OnStop()
        {
            headerSent = false;
        }

        private static byte[] Chunk(string fourCC, byte[] data)
        {
            var ms = new MemoryStream();
            ms.Write(Encoding.ASCII.GetBytes(fourCC), 0, 4);
            ms.Write(BitConverter.GetBytes(data.Length), 0, 4);
            ms.Write(data, 0, data.Length);
            if (data.Length % 2 == 1)
            {
                ms.WriteByte(0);
            }

            return ms.ToArray();
        }

        /// <summary>
        /// The header has no avih chunk, each strh is zero except its stream type, and the RIFF and
        /// movi sizes stay zero; the real AVI Mux fills these in and writes an idx1 index when it
        /// stops.
        /// </summary>
        private byte[] Header()
        {
            var hdrl = new MemoryStream();
            hdrl.Write(Encoding.ASCII.GetBytes("hdrl"), 0, 4);
            foreach (var pin in Inputs.Where(p => p.IsConnected))
            {
                var mt = pin.ConnectedType;
                var format = new byte[mt.formatSize];
                if (mt.formatSize > 0)
                {
                    Marshal.Copy(mt.formatPtr, format, 0, format.Length);
                }

                var strh = new byte[56];
                Encoding.ASCII.GetBytes(mt.majorType == MediaType.Audio ? "auds" : mt.majorType == MediaType.Interleaved ? "iavs" : "vids", 0, 4, strh, 0);
                var strl = new MemoryStream();
                strl.Write(Encoding.ASCII.GetBytes("strl"), 0, 4);
                var a = Chunk("strh", strh);
                var b = Chunk("strf", format);
                strl.Write(a, 0, a.Length);
                strl.Write(b, 0, b.Length);
                var l = Chunk("LIST", strl.ToArray());
                hdrl.Write(l, 0, l.Length);
            }

            var ms = new MemoryStream();
            ms.Write(Encoding.ASCII.GetBytes("RIFF"), 0, 4);
            ms.Write(BitConverter.GetBytes(0), 0, 4);
            ms.Write(Encoding.ASCII.GetBytes("AVI "), 0, 4);
            var h = Chunk("LIST", hdrl.ToArray());
            ms.Write(h, 0, h.Length);
            ms.Write(Encoding.ASCII.GetBytes("LIST"), 0, 4);
            ms.Write(BitConverter.GetBytes(0), 0, 4);
            ms.Write(Encoding.ASCII.GetBytes("movi"), 0, 4);
            return ms.ToArray();
        }

        protected internal override void OnReceive(StandInPin input, MediaSample sample)
        {
            if (!headerSent)
            {
                headerSent = true;
                var header = Header();
                output.Deliver(new MediaSample(header, header.Length, 0, 0, output.ConnectedType));
            }

            int stream = Inputs.ToList().IndexOf(input);
            var data = new byte[sample.Length];
            Buffer.BlockCopy(sample.Buffer, 0, data, 0, sample.Length);
            var chunk = Chunk($"{stream:00}" + (input.ConnectedType.majorType == MediaType.Audio ? "wb" : "dc"), data);
            output.Deliver(new MediaSample(chunk, chunk.Length, sample.StartTime, sample.EndTime, output.ConnectedType));
        }
    }

    [Guid("129d7e40-c10d-11d0-afb9-00aa00b67a42")]
    [StandInFilter("DV Muxer", Cat.Legacy)]
    public class DVMux : AviDest
    {
        /// <summary>
        /// The output is the same RIFF chunk stream as AviDest under a DVSD subtype, while the real
        /// DV Muxer emits DV frames with the audio interleaved inside them.
        /// </summary>
        public DVMux() : base("DV Muxer", MediaSubType.DVSD)
        {
        }
    }

    [Guid("8596e5f0-0da5-11d0-bd21-00a0c911ce86")]
    [StandInFilter("File writer", Cat.Legacy)]
    public class FileWriter : StandInFilter, IFileSinkFilter
    {
        private string fileName;
        private FileStream stream;

        public FileWriter() : this("File writer")
        {
        }

        protected FileWriter(string name) : base(name)
        {
            Input = AddPin(new WriterPin(this));
        }

        public StandInPin Input { get; }

        protected override void OnPause()
        {
            Open();
        }

        protected override void OnRun()
        {
            Open();
        }

        private void Open()
        {
            lock (StreamLock)
            {
                if (stream == null && !string.IsNullOrEmpty(fileName))
                {
                    var dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
                    Directory.CreateDirectory(dir);
                    stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                }
            }
        }

        protected override void OnStop()
        {
            lock (StreamLock)
            {
                stream?.Dispose();
                stream = null;
            }
        }

        protected internal override void OnReceive(StandInPin input, MediaSample sample)
        {
            // Samples are appended in arrival order, whereas the real File writer uses each
            // sample's start time as the byte offset to write at.
            stream?.Write(sample.Buffer, 0, sample.Length);
        }

        public int SetFileName(string pszFileName, AMMediaType pmt)
        {
            if (stream != null)
            {
                return HResult.VFW_E_WRONG_STATE;
            }

            fileName = pszFileName;
            return 0;
        }

        // The input pin's IStream lets the upstream filter seek and rewrite what it wrote (the WAV header on Stop).
        private class WriterPin : StandInPin, System.Runtime.InteropServices.ComTypes.IStream
        {
            private readonly FileWriter writer;

            public WriterPin(FileWriter writer) : base(writer, "in", PinDirection.Input)
            {
                this.writer = writer;
            }

            /// <summary>
            /// Nothing is written to plibNewPosition here, nor to pcbWritten in Write, though
            /// IStream callers expect those values when the pointers are non-null.
            /// </summary>
            public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
            {
                lock (writer.StreamLock)
                {
                    writer.stream?.Seek(dlibMove, (SeekOrigin)dwOrigin);
                }
            }

            public void Write(byte[] pv, int cb, IntPtr pcbWritten)
            {
                lock (writer.StreamLock)
                {
                    writer.stream?.Write(pv, 0, cb);
                }
            }

            public void Read(byte[] pv, int cb, IntPtr pcbRead) => throw new NotImplementedException();

            public void SetSize(long libNewSize) => throw new NotImplementedException();

            public void CopyTo(System.Runtime.InteropServices.ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) => throw new NotImplementedException();

            public void Commit(int grfCommitFlags) => throw new NotImplementedException();

            public void Revert() => throw new NotImplementedException();

            public void LockRegion(long libOffset, long cb, int dwLockType) => throw new NotImplementedException();

            public void UnlockRegion(long libOffset, long cb, int dwLockType) => throw new NotImplementedException();

            public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag) => throw new NotImplementedException();

            public void Clone(out System.Runtime.InteropServices.ComTypes.IStream ppstm) => throw new NotImplementedException();
        }
    }

    [Guid("7c23220e-55bb-11d3-8b16-00c04fb6bd3d")]
    [StandInFilter("WM ASF Writer", Cat.Legacy)]
    public class WMAsfWriter : FileWriter
    {
        /// <summary>
        /// No encoding happens: received samples go to the file as raw bytes, while the real writer
        /// encodes them to Windows Media and writes an ASF file.
        /// </summary>
        public WMAsfWriter() : base("WM ASF Writer")
        {
            Input.Name = "Audio Input 01";
            Input.AcceptedMajorTypes.Add(MediaType.Audio);
            AddInputPin("Video Input 01", MediaType.Video);
        }
    }

    [Guid("1643e180-90f5-11ce-97d5-00aa0055595a")]
    [StandInFilter("Color Space Converter", Cat.Legacy)]
    public class Colour : TransformStandIn
    {
        private long frame;

        public Colour() : this("Color Space Converter")
        {
        }

        protected Colour(string name) : base(name, MediaType.Video)
        {
        }

        protected internal override IList<AMMediaType> GetOutputTypes(StandInPin pin)
        {
            var v = Formats.GetVideoInfo(Input.ConnectedType);
            if (pin != Output || v == null)
            {
                return base.GetOutputTypes(pin);
            }

            int w = v.BmiHeader.Width, h = Math.Abs(v.BmiHeader.Height);
            return new[] { MediaSubType.RGB32, MediaSubType.RGB24, MediaSubType.YUY2 }.OrderBy(s => s == Input.ConnectedType.subType ? 0 : 1)
                .Select(s => Formats.Video(s, w, h, s == MediaSubType.RGB32 ? 32 : s == MediaSubType.RGB24 ? 24 : 16, v.AvgTimePerFrame)).ToArray();
        }

        protected internal override void OnReceive(StandInPin input, MediaSample sample)
        {
            var v = Formats.GetVideoInfo(Output.ConnectedType);
            if (v == null || !Output.IsConnected)
            {
                return;
            }

            var h = v.BmiHeader;
            var inType = Input.ConnectedType;
            var vin = Formats.GetVideoInfo(inType);
            frame++;
            if (vin != null && inType.subType == Output.ConnectedType.subType && vin.BmiHeader.Width == h.Width && vin.BmiHeader.Height == h.Height)
            {
                sample.MediaType = Output.ConnectedType;
                Output.Deliver(sample);
                return;
            }

            var buffer = new byte[h.ImageSize];
            int inBpp = vin?.BmiHeader.BitCount / 8 ?? 0, outBpp = h.BitCount / 8;
            if (vin != null && Formats.IsRgb(inType.subType) && Formats.IsRgb(Output.ConnectedType.subType) && (inBpp == 3 || inBpp == 4) && (outBpp == 3 || outBpp == 4)
                && vin.BmiHeader.Width == h.Width && Math.Abs(vin.BmiHeader.Height) == Math.Abs(h.Height))
            {
                int inStride = ((h.Width * inBpp * 8 + 31) / 32) * 4, outStride = ((h.Width * outBpp * 8 + 31) / 32) * 4;
                for (int y = 0; y < Math.Abs(h.Height); y++)
                {
                    for (int x = 0; x < h.Width; x++)
                    {
                        int i = y * inStride + x * inBpp, o = y * outStride + x * outBpp;
                        if (i + 2 >= sample.Length || o + outBpp > buffer.Length)
                        {
                            break;
                        }

                        buffer[o] = sample.Buffer[i];
                        buffer[o + 1] = sample.Buffer[i + 1];
                        buffer[o + 2] = sample.Buffer[i + 2];
                        if (outBpp == 4)
                        {
                            buffer[o + 3] = 255;
                        }
                    }
                }
            }
            else
            {
                // Any case other than 24- or 32-bit RGB to 24- or 32-bit RGB of the same size
                // gives a generated frame from Synthetic.FillVideo instead of a converted copy of
                // the input picture.
                Synthetic.FillVideo(buffer, Output.ConnectedType.subType, h.Width, Math.Abs(h.Height), h.BitCount, frame);
            }

            Output.Deliver(new MediaSample(buffer, buffer.Length, sample.StartTime, sample.EndTime, Output.ConnectedType));
        }
    }

    [Guid("cf49d4e0-1115-11ce-b03a-0020af0ba770")]
    [StandInFilter("AVI Decompressor", Cat.Legacy)]
    public class AVIDec : Colour
    {
        /// <summary>
        /// Compressed input is not decoded: its subtype never matches an offered output, so each
        /// frame comes from Synthetic.FillVideo, where the real filter decodes through installed
        /// codecs.
        /// </summary>
        public AVIDec() : base("AVI Decompressor")
        {
        }
    }

    [Guid("b1b77c00-c3e4-11cf-af79-00aa00b67a42")]
    [StandInFilter("DV Video Decoder", Cat.Legacy)]
    public class DVVideoCodec : Colour, IIPDVDec
    {
        private DVDecoderResolution display = DVDecoderResolution.Half;

        public DVVideoCodec() : base("DV Video Decoder")
        {
            Input.AcceptedMajorTypes.Add(MediaType.Interleaved);
        }

        /// <summary>
        /// The setting is stored and read back but never changes the output size, which the real DV
        /// decoder reduces for the smaller resolutions.
        /// </summary>
        public int get_IPDisplay(out DVDecoderResolution displayPix)
        {
            displayPix = display;
            return 0;
        }

        public int put_IPDisplay(DVDecoderResolution displayPix)
        {
            display = displayPix;
            return 0;
        }
    }

    [Guid("6a08cf80-0e18-11cf-a24d-0020afd79767")]
    [StandInFilter("ACM Wrapper", Cat.Legacy)]
    public class ACMWrapper : TransformStandIn
    {
        public ACMWrapper() : base("ACM Wrapper", MediaType.Audio)
        {
        }
    }

    [Guid("4eb31670-9fc6-11cf-af6e-00aa00b67a42")]
    [StandInFilter("DV Splitter", Cat.Legacy)]
    public class DVSplitter : StandInFilter
    {
        private readonly StandInPin video;
        private readonly StandInPin audio;

        public DVSplitter() : base("DV Splitter")
        {
            AddInputPin("Input", MediaType.Interleaved, MediaType.Stream);
            video = AddOutputPin("DVVidOut0", Formats.Video(MediaSubType.DVSD, 720, 576, 24, 400000));
            audio = AddOutputPin("AudOut00", Formats.Audio(48000, 2, 16));
        }

        protected internal override void OnReceive(StandInPin input, MediaSample sample)
        {
            // The whole DV sample goes out as video, and each sample yields nAvgBytesPerSec / 25
            // bytes of synthetic tone, not the audio carried in the frame; at 48000 Hz stereo
            // 16-bit that is 192000 / 25 = 7680 bytes.
            video.Deliver(sample);
            var wf = Formats.GetWaveFormat(audio.ConnectedType);
            if (wf != null)
            {
                var pcm = new byte[wf.nAvgBytesPerSec / 25];
                Synthetic.FillTone(pcm, wf, sample.StartTime * wf.nSamplesPerSec / 10000000);
                audio.Deliver(new MediaSample(pcm, pcm.Length, sample.StartTime, sample.EndTime, audio.ConnectedType));
            }
        }
    }
}
