// Stand-in helper for DirectShow media types: builds, copies and reads AMMediaType format blocks
// (VIDEOINFOHEADER / WAVEFORMATEX in unmanaged memory, as on Windows).
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DirectShowLib.StandIn
{
    public static class Formats
    {
        public static AMMediaType Video(Guid subType, int width, int height, int bitCount, long avgTimePerFrame)
        {
            int size = ImageSize(subType, width, height, bitCount);
            var vih = new VideoInfoHeader
            {
                SrcRect = new DsRect(0, 0, width, height),
                TargetRect = new DsRect(0, 0, width, height),
                AvgTimePerFrame = avgTimePerFrame,
                BitRate = avgTimePerFrame > 0 ? (int)Math.Min(int.MaxValue, size * 8L * 10000000 / avgTimePerFrame) : 0,
                BmiHeader = new BitmapInfoHeader
                {
                    Size = 40, Width = width, Height = height, Planes = 1, BitCount = (short)bitCount,
                    Compression = IsRgb(subType) ? 0 : BitConverter.ToInt32(subType.ToByteArray(), 0), ImageSize = size
                }
            };
            var mt = new AMMediaType
            {
                majorType = MediaType.Video, subType = subType, formatType = FormatType.VideoInfo,
                fixedSizeSamples = true, temporalCompression = false, sampleSize = size
            };
            SetFormat(mt, vih);
            return mt;
        }

        public static AMMediaType Audio(int sampleRate, int channels, int bitsPerSample)
        {
            var wf = new WaveFormatEx
            {
                wFormatTag = 1, nChannels = (short)channels, nSamplesPerSec = sampleRate, wBitsPerSample = (short)bitsPerSample,
                nBlockAlign = (short)(channels * bitsPerSample / 8), nAvgBytesPerSec = sampleRate * channels * bitsPerSample / 8
            };
            var mt = new AMMediaType
            {
                majorType = MediaType.Audio, subType = MediaSubType.PCM, formatType = FormatType.WaveEx,
                fixedSizeSamples = true, sampleSize = wf.nBlockAlign
            };
            SetFormat(mt, wf);
            return mt;
        }

        public static AMMediaType Stream(Guid subType)
        {
            return new AMMediaType { majorType = MediaType.Stream, subType = subType, formatType = FormatType.None, sampleSize = 1 };
        }

        public static AMMediaType Of(Guid majorType, Guid subType)
        {
            return new AMMediaType { majorType = majorType, subType = subType, formatType = FormatType.None, sampleSize = 1 };
        }

        public static bool IsRgb(Guid subType)
        {
            return subType == MediaSubType.RGB24 || subType == MediaSubType.RGB32 || subType == MediaSubType.ARGB32
                || subType == MediaSubType.RGB565 || subType == MediaSubType.RGB555 || subType == MediaSubType.RGB8;
        }

        public static int ImageSize(Guid subType, int width, int height, int bitCount)
        {
            if (IsRgb(subType))
            {
                return ((width * bitCount + 31) / 32) * 4 * Math.Abs(height);
            }

            return width * Math.Abs(height) * Math.Max(bitCount, 8) / 8;
        }

        public static void SetFormat(AMMediaType mt, object format)
        {
            DsUtils.FreeAMMediaType(mt);
            if (format == null)
            {
                return;
            }

            mt.formatSize = Marshal.SizeOf(format);
            mt.formatPtr = Marshal.AllocCoTaskMem(mt.formatSize);
            Marshal.StructureToPtr(format, mt.formatPtr, false);
        }

        public static AMMediaType Copy(AMMediaType source)
        {
            if (source == null)
            {
                return null;
            }

            var mt = new AMMediaType();
            CopyTo(source, mt);
            return mt;
        }

        /// <summary>
        /// Unlike DirectShow's CopyMediaType, which copies pUnk and calls AddRef on it, this copy
        /// leaves unkPtr zero, so an interface held by the source is not carried over.
        /// </summary>
        public static void CopyTo(AMMediaType source, AMMediaType target)
        {
            target.majorType = source.majorType;
            target.subType = source.subType;
            target.fixedSizeSamples = source.fixedSizeSamples;
            target.temporalCompression = source.temporalCompression;
            target.sampleSize = source.sampleSize;
            target.formatType = source.formatType;
            target.unkPtr = IntPtr.Zero;
            target.formatSize = 0;
            target.formatPtr = IntPtr.Zero;
            if (source.formatSize > 0 && source.formatPtr != IntPtr.Zero)
            {
                var bytes = new byte[source.formatSize];
                Marshal.Copy(source.formatPtr, bytes, 0, bytes.Length);
                target.formatPtr = Marshal.AllocCoTaskMem(bytes.Length);
                Marshal.Copy(bytes, 0, target.formatPtr, bytes.Length);
                target.formatSize = bytes.Length;
            }
        }

        public static VideoInfoHeader GetVideoInfo(AMMediaType mt)
        {
            if (mt == null || mt.formatPtr == IntPtr.Zero)
            {
                return null;
            }

            if (mt.formatType == FormatType.VideoInfo && mt.formatSize >= 88)
            {
                return (VideoInfoHeader)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader));
            }

            if (mt.formatType == FormatType.VideoInfo2 && mt.formatSize >= 112)
            {
                var v2 = (VideoInfoHeader2)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader2));
                return new VideoInfoHeader
                {
                    SrcRect = v2.SrcRect, TargetRect = v2.TargetRect, BitRate = v2.BitRate, BitErrorRate = v2.BitErrorRate,
                    AvgTimePerFrame = v2.AvgTimePerFrame, BmiHeader = v2.BmiHeader
                };
            }

            return null;
        }

        public static WaveFormatEx GetWaveFormat(AMMediaType mt)
        {
            if (mt == null || mt.formatPtr == IntPtr.Zero || mt.formatType != FormatType.WaveEx || mt.formatSize < 16)
            {
                return null;
            }

            if (mt.formatSize >= 18)
            {
                return (WaveFormatEx)Marshal.PtrToStructure(mt.formatPtr, typeof(WaveFormatEx));
            }

            var bytes = new byte[18];
            Marshal.Copy(mt.formatPtr, bytes, 0, 16);
            var h = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return (WaveFormatEx)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(WaveFormatEx));
            }
            finally
            {
                h.Free();
            }
        }

        public static bool Matches(AMMediaType wanted, AMMediaType offered)
        {
            if (wanted == null)
            {
                return true;
            }

            return (wanted.majorType == Guid.Empty || wanted.majorType == offered.majorType)
                && (wanted.subType == Guid.Empty || wanted.subType == offered.subType)
                && (wanted.formatType == Guid.Empty || wanted.formatType == offered.formatType);
        }

        public static bool Same(AMMediaType a, AMMediaType b)
        {
            if (a == null || b == null || a.majorType != b.majorType || a.subType != b.subType || a.formatType != b.formatType || a.formatSize != b.formatSize)
            {
                return a == b;
            }

            var x = new byte[a.formatSize];
            var y = new byte[b.formatSize];
            if (x.Length > 0)
            {
                Marshal.Copy(a.formatPtr, x, 0, x.Length);
                Marshal.Copy(b.formatPtr, y, 0, y.Length);
            }

            return x.SequenceEqual(y);
        }

        public static bool IsPartial(AMMediaType mt)
        {
            return mt == null || mt.majorType == Guid.Empty || mt.subType == Guid.Empty || mt.formatPtr == IntPtr.Zero;
        }
    }
}
