/*
 * Wraps a DirectShow video effects filter: it gets the filter's effect and main interfaces, sends
 * effect, chroma key and motion settings through a named-parameter interface, and registers two
 * frame callbacks. The 24-bit callback first runs motion detection. Detection compares each
 * sampled frame with the previous one over a grid of cells, raises OnMotionEvent, may tint the
 * moving cells, and decides whether the frame is kept. Both callbacks then raise their buffer
 * event, converting the frame when its bit depth differs. Frame work, the motion reset and the
 * buffer release share one lock, so they never overlap.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    // Wrapper of the video effects filter: effects (IVFEffects45), chroma key and filter parameters, frame callbacks
    // (OnBufferEvent24/32) and the built-in motion detection, computed here from the frames the filter hands over.
    public class DSVideoEffectsPro : DSBaseFilter
    {
        public const string ClsidString = "7A1C5C2E-4B1D-4E0F-9B57-0E6C2B1A7F01";

        public static readonly Guid CLSID = new Guid(ClsidString);

        /// <summary>
        /// A channel or grayscale difference must exceed this value, on a 0–255 scale, for a
        /// sampled pixel to count as changed; a difference of exactly 24 does not count.
        /// </summary>
        private const int PixelThreshold = 24;

        /// <summary>
        /// Held in fields so the delegates handed to the filter stay referenced while the filter
        /// may call them; Clear unregisters them.
        /// </summary>
        private readonly VFFrameCallback callback24;

        private readonly VFFrameCallback callback32;

        /// <summary>
        /// Flags in SetEnabled's order: effects, motion, chroma key, 24-bit callback, 32-bit
        /// callback, logos, OSD, flip. ApplyParameters reads index 2 and index 7.
        /// </summary>
        private readonly bool[] enabled = new bool[8];

        /// <summary>
        /// Serializes both frame callbacks with Motion_Update's reset and Clear's release of
        /// convBuffer, so the unmanaged buffer and the motion arrays are never used while they are
        /// being replaced.
        /// </summary>
        private readonly object frameLock = new object();

        /// <summary>
        /// Unmanaged buffer reused across frames for converted frames; it only grows, and it is
        /// freed in Clear.
        /// </summary>
        private IntPtr convBuffer = IntPtr.Zero;

        private int convBufferSize;

        /// <summary>
        /// The two frame copies are swapped after each comparison, so a stream of steady frame size
        /// allocates no new arrays. A null motionPrevious means the next compared frame only
        /// becomes the baseline.
        /// </summary>
        private byte[] motionCurrent;

        private byte[] motionPrevious;

        /// <summary>
        /// Time of the last compared frame; MinValue means none has been compared since start or
        /// since the last Motion_Update.
        /// </summary>
        private long motionLastTime = long.MinValue;

        /// <summary>
        /// Decision of the last comparison, reused for frames that arrive within
        /// MotionFrameInterval of it.
        /// </summary>
        private bool motionKeep = true;

        public DSVideoEffectsPro()
        {
            Name = "VisioForge Video Effects Pro";
            ClassID = CLSID;
            callback24 = OnFrame24;
            callback32 = OnFrame32;
        }

        public event EventHandler<VideoFrameBufferEventArgs2> OnBufferEvent24;

        public event EventHandler<VideoFrameBufferEventArgs2> OnBufferEvent32;

        public event EventHandler<MotionDetectionInternalEventArgs> OnMotionEvent;

        public IVFEffects45 EffectsIntf { get; private set; }

        public IVFVideoEffectsPro MainIntf { get; private set; }

        public bool IntfAvailable => EffectsIntf != null && MainIntf != null;

        public bool MotionEnabled { get; set; }

        public bool MotionRed { get; set; } = true;

        public bool MotionGreen { get; set; } = true;

        public bool MotionBlue { get; set; } = true;

        public bool MotionGrayscale { get; set; }

        public bool MotionCHLEnabled { get; set; }

        // 0 red, 1 green, 2 blue, otherwise 0xRRGGBB.
        public int MotionCHLColor { get; set; }

        public int MotionCHLThreshold { get; set; }

        public int MotionMatrixWidth { get; set; } = 10;

        public int MotionMatrixHeight { get; set; } = 10;

        // Minimum time between two compared frames, ms.
        public int MotionFrameInterval { get; set; }

        public bool MotionDropFramesEnabled { get; set; }

        // Frames whose motion (percent of the frame) is below this are dropped when MotionDropFramesEnabled.
        public int MotionDropFramesThreshold { get; set; }

        public bool MotionDrop
        {
            get => MotionDropFramesEnabled;
            set => MotionDropFramesEnabled = value;
        }

        public int MotionDropThreshold
        {
            get => MotionDropFramesThreshold;
            set => MotionDropFramesThreshold = value;
        }

        public IntPtr MotionAppHandle { get; set; }

        public VFChromaColor ChromaColor { get; set; }

        public VFChromaColor ChromaKeyColor
        {
            get => ChromaColor;
            set => ChromaColor = value;
        }

        public string ChromaImageFilename { get; set; }

        public string ChromaKeyImageFilename
        {
            get => ChromaImageFilename;
            set => ChromaImageFilename = value;
        }

        public int ChromaContrastLow { get; set; }

        public int ChromaContrastHigh { get; set; }

        /// <summary>
        /// Short-circuits, so the interfaces are looked up only if the base initialization
        /// succeeded.
        /// </summary>
        public override bool Init(IFilterGraph2 graph)
        {
            return base.Init(graph) && InitIntf();
        }

        public override bool InitIntf()
        {
            EffectsIntf = Filter as IVFEffects45;
            MainIntf = Filter as IVFVideoEffectsPro;
            // Both interfaces must be present before the callbacks are registered; otherwise the
            // error is reported and false is returned.
            if (!IntfAvailable)
            {
                RaiseError("Video effects filter interface not available");
                return false;
            }

            MainIntf.set_sg_callback_24(callback24);
            MainIntf.set_sg_callback_32(callback32);
            return true;
        }

        public void SetEnabled(bool effects, bool motion, bool chromaKey, bool callback24Enabled, bool callback32Enabled, bool logos, bool osd, bool flip)
        {
            bool[] values = { effects, motion, chromaKey, callback24Enabled, callback32Enabled, logos, osd, flip };
            values.CopyTo(enabled, 0);
            // MotionEnabled follows the motion flag, so OnFrame24 runs DetectMotion only while
            // this flag is set.
            MotionEnabled = motion;
            Push("Enabled", values.Clone());
        }

        /// <summary>
        /// Property setters send nothing to the filter by themselves, so call this after changing
        /// them. It sends chroma and flip parameters, then resets motion state and sends the motion
        /// parameters.
        /// </summary>
        public void Update()
        {
            ApplyParameters();
            Motion_Update();
        }

        public void ApplyParameters()
        {
            Push("Flip", enabled[7]);
            Push("ChromaKeyEnabled", enabled[2]);
            Push("ChromaColor", ChromaColor);
            Push("ChromaImageFilename", ChromaImageFilename);
            Push("ChromaContrastLow", ChromaContrastLow);
            Push("ChromaContrastHigh", ChromaContrastHigh);
        }

        public void Motion_Update()
        {
            lock (frameLock)
            {
                // Clearing the previous frame makes the next frame a fresh baseline, so frames
                // taken under old settings are not compared with new ones. The reset time means
                // that frame is compared at once, and a true motionKeep stops a stale drop
                // decision from applying.
                motionPrevious = null;
                motionLastTime = long.MinValue;
                motionKeep = true;
            }

            Push("MotionEnabled", MotionEnabled);
            Push("MotionMatrix", new[] { MotionMatrixWidth, MotionMatrixHeight });
            Push("MotionFrameInterval", MotionFrameInterval);
            // Flags go as 1 or 0 inside the arrays; for example, dropping on with a 20 percent
            // threshold is sent as [1, 20].
            Push("MotionDrop", new[] { MotionDropFramesEnabled ? 1 : 0, MotionDropFramesThreshold });
            Push("MotionHighlight", new[] { MotionCHLEnabled ? 1 : 0, MotionCHLColor, MotionCHLThreshold });
        }

        public override void Clear()
        {
            // Callbacks are removed first, with any error ignored, so the filter stops calling
            // into this object before the interfaces are released.
            try
            {
                MainIntf?.set_sg_callback_24(null);
                MainIntf?.set_sg_callback_32(null);
            }
            catch
            {
            }

            EffectsIntf = null;
            MainIntf = null;
            base.Clear();
            // Freed under the lock so a callback that is still converting a frame cannot write
            // into released memory.
            lock (frameLock)
            {
                if (convBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(convBuffer);
                    convBuffer = IntPtr.Zero;
                    convBufferSize = 0;
                }
            }
        }

        /// <summary>
        /// Does nothing when the filter lacks the settings interface; failures are reported through
        /// RaiseError instead of being thrown.
        /// </summary>
        private void Push(string name, object value)
        {
            try
            {
                (Filter as IVFFilterSettings)?.SetParam(name, value);
            }
            catch (Exception ex)
            {
                RaiseError(ex.Message);
            }
        }

        /// <summary>
        /// Runs motion detection before raising OnBufferEvent24, so its handlers see any highlight
        /// tint. Returns false only when motion dropping rejects the frame, and true if detection
        /// throws before deciding.
        /// </summary>
        private bool OnFrame24(IntPtr buffer, int bufferLen, int width, int height, int bitCount, long time)
        {
            lock (frameLock)
            {
                bool keep = true;
                try
                {
                    keep = !MotionEnabled || DetectMotion(buffer, bufferLen, width, height, bitCount, time);
                    RaiseFrame(OnBufferEvent24, 24, buffer, bufferLen, width, height, bitCount);
                }
                catch (Exception ex)
                {
                    RaiseError(ex.Message);
                }

                return keep;
            }
        }

        private bool OnFrame32(IntPtr buffer, int bufferLen, int width, int height, int bitCount, long time)
        {
            lock (frameLock)
            {
                try
                {
                    RaiseFrame(OnBufferEvent32, 32, buffer, bufferLen, width, height, bitCount);
                }
                catch (Exception ex)
                {
                    RaiseError(ex.Message);
                }

                return true;
            }
        }

        /// <summary>
        /// Bytes per row, padded to a multiple of four. Example: width 10 at 24 bits gives 30
        /// bytes, and (30 + 3) &amp; ~3 = 32.
        /// </summary>
        private static int Stride(int width, int bitCount)
        {
            return (width * bitCount / 8 + 3) & ~3;
        }

        /// <summary>
        /// Passes the sample buffer straight to the handler when the depths match. Otherwise it
        /// converts a managed copy to the wanted depth, places it in convBuffer and raises the
        /// event, then converts the handler's result back into the sample. Nothing is raised with
        /// no handler, a null buffer or a non-positive size.
        /// </summary>
        private void RaiseFrame(EventHandler<VideoFrameBufferEventArgs2> handler, int wanted, IntPtr buffer, int bufferLen, int width, int height, int bitCount)
        {
            if (handler == null || buffer == IntPtr.Zero || width <= 0 || height <= 0)
            {
                return;
            }

            PixelFormat format = wanted == 24 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppRgb;
            if (bitCount == wanted)
            {
                handler(this, new VideoFrameBufferEventArgs2(buffer, bufferLen, width, height, format));
                return;
            }

            byte[] source = new byte[bufferLen];
            Marshal.Copy(buffer, source, 0, bufferLen);
            byte[] converted = new byte[Stride(width, wanted) * height];
            ConvertRgb(source, bitCount, converted, wanted, width, height);
            // convBuffer is reallocated only when it is too small; a larger earlier allocation is
            // kept.
            if (convBufferSize < converted.Length)
            {
                if (convBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(convBuffer);
                }

                convBuffer = Marshal.AllocHGlobal(converted.Length);
                convBufferSize = converted.Length;
            }

            Marshal.Copy(converted, 0, convBuffer, converted.Length);
            var e = new VideoFrameBufferEventArgs2(convBuffer, converted.Length, width, height, format);
            handler(this, e);

            // What the handler wrote into the converted copy goes back to the sample, as it would on a frame of the
            // wanted bit depth.
            Marshal.Copy(convBuffer, converted, 0, converted.Length);
            ConvertRgb(converted, wanted, source, bitCount, width, height);
            Marshal.Copy(source, 0, buffer, bufferLen);
        }

        /// <summary>
        /// Copies the three colour bytes of each pixel and sets the fourth byte to 255 when the
        /// destination has four bytes per pixel. It stops at the first pixel that would run past
        /// either array, leaving the rest of the destination untouched.
        /// </summary>
        private static void ConvertRgb(byte[] src, int srcBits, byte[] dst, int dstBits, int width, int height)
        {
            int ss = Stride(width, srcBits), ds = Stride(width, dstBits), sb = srcBits / 8, db = dstBits / 8;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int s = y * ss + x * sb, d = y * ds + x * db;
                    if (s + 2 >= src.Length || d + 2 >= dst.Length)
                    {
                        return;
                    }

                    dst[d] = src[s];
                    dst[d + 1] = src[s + 1];
                    dst[d + 2] = src[s + 2];
                    if (db == 4)
                    {
                        dst[d + 3] = 255;
                    }
                }
            }
        }

        /// <summary>
        /// Bytes at i, i+1 and i+2 are read as blue, green and red. Grayscale is used when it is
        /// selected or when no channel is selected. The weights 77 + 150 + 29 sum to 256, so
        /// &gt;&gt; 8 yields 0–255; white against black gives 255.
        /// </summary>
        private bool Differs(byte[] a, byte[] b, int i)
        {
            bool gray = MotionGrayscale || !(MotionRed || MotionGreen || MotionBlue);
            if (gray)
            {
                int la = (a[i + 2] * 77 + a[i + 1] * 150 + a[i] * 29) >> 8, lb = (b[i + 2] * 77 + b[i + 1] * 150 + b[i] * 29) >> 8;
                return Math.Abs(la - lb) > PixelThreshold;
            }

            return MotionRed && Math.Abs(a[i + 2] - b[i + 2]) > PixelThreshold
                || MotionGreen && Math.Abs(a[i + 1] - b[i + 1]) > PixelThreshold
                || MotionBlue && Math.Abs(a[i] - b[i]) > PixelThreshold;
        }

        private bool DetectMotion(IntPtr buffer, int bufferLen, int width, int height, int bitCount, long time)
        {
            // Frames below 24 bits, or with no size, are kept without any comparison.
            if (width <= 0 || height <= 0 || bitCount < 24)
            {
                return true;
            }

            // Milliseconds times 10000 gives 100-nanosecond units, which DirectShow timestamps
            // use, so 40 ms becomes 400000. A timestamp earlier than the last one leads to a fresh
            // comparison instead of reusing motionKeep.
            if (motionLastTime != long.MinValue && time - motionLastTime < MotionFrameInterval * 10000L && time >= motionLastTime)
            {
                return motionKeep;
            }

            motionLastTime = time;
            // A change in size discards the previous frame, since byte offsets in the two buffers
            // would no longer match.
            if (motionCurrent == null || motionCurrent.Length != bufferLen)
            {
                motionCurrent = new byte[bufferLen];
                motionPrevious = null;
            }

            Marshal.Copy(buffer, motionCurrent, 0, bufferLen);
            int mw = Math.Max(1, MotionMatrixWidth), mh = Math.Max(1, MotionMatrixHeight);
            var matrix = new byte[mw * mh];
            int changed = 0, total = 0;
            if (motionPrevious != null)
            {
                int bytes = bitCount / 8, stride = Stride(width, bitCount);
                var counts = new int[mw * mh];
                var totals = new int[mw * mh];
                // Every second row and column is sampled. The row offset counts from the buffer's
                // end, while y maps to cells from the top. With height 480 and 10 cell rows, y =
                // 100 gives cell row 100*10/480 = 2.
                for (int y = 0; y < height; y += 2)
                {
                    int row = (height - 1 - y) * stride, cellRow = y * mh / height * mw;
                    for (int x = 0; x < width; x += 2)
                    {
                        int i = row + x * bytes, cell = cellRow + x * mw / width;
                        if (i + 2 >= bufferLen)
                        {
                            continue;
                        }

                        totals[cell]++;
                        if (Differs(motionCurrent, motionPrevious, i))
                        {
                            counts[cell]++;
                        }
                    }
                }

                for (int c = 0; c < matrix.Length; c++)
                {
                    // Each cell holds the percent of its sampled pixels that changed, from 0 to
                    // 100; for example, 30 of 120 gives 25.
                    matrix[c] = (byte)(counts[c] * 100 / Math.Max(1, totals[c]));
                    changed += counts[c];
                    total += totals[c];
                }

                // The current frame was already copied into motionCurrent, so the tint does not
                // feed into the next comparison.
                if (MotionCHLEnabled)
                {
                    Highlight(buffer, bufferLen, width, height, bitCount, matrix, mw, mh);
                }
            }

            // The old previous array is reused as the next current buffer.
            byte[] swap = motionPrevious ?? new byte[bufferLen];
            motionPrevious = motionCurrent;
            motionCurrent = swap;
            // Fraction from 0 to 1 of all sampled pixels that changed; it is 0 for a baseline
            // frame.
            float level = total == 0 ? 0f : (float)changed / total;
            OnMotionEvent?.Invoke(this, new MotionDetectionInternalEventArgs(matrix, mw, mh, level));
            // The level is scaled to a percent, so 0.12 against a threshold of 10 keeps the frame.
            // A baseline frame has level 0 and is dropped whenever dropping is on with a positive
            // threshold.
            motionKeep = !MotionDropFramesEnabled || level * 100 >= MotionDropFramesThreshold;
            return motionKeep;
        }

        private void Highlight(IntPtr buffer, int bufferLen, int width, int height, int bitCount, byte[] matrix, int mw, int mh)
        {
            int c = MotionCHLColor;
            // Values 0, 1 and 2 map to pure red, green and blue; any other value is read as
            // 0xRRGGBB.
            int rgb = c == 0 ? 0xFF0000 : c == 1 ? 0x00FF00 : c == 2 ? 0x0000FF : c;
            byte r = (byte)(rgb >> 16), g = (byte)(rgb >> 8), b = (byte)rgb;
            // Works on a copy of the untinted current frame and writes it back into the sample
            // only if at least one pixel was tinted.
            var frame = (byte[])motionCurrent.Clone();
            int bytes = bitCount / 8, stride = Stride(width, bitCount);
            bool any = false;
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * stride, cellRow = y * mh / height * mw;
                for (int x = 0; x < width; x++)
                {
                    int i = row + x * bytes;
                    int m = i + 2 < bufferLen ? matrix[cellRow + x * mw / width] : 0;
                    // Cells with no motion are never tinted, even with a threshold of 0. A tinted
                    // pixel is averaged half-and-half with the colour.
                    if (m == 0 || m < MotionCHLThreshold)
                    {
                        continue;
                    }

                    frame[i] = (byte)((frame[i] + b) / 2);
                    frame[i + 1] = (byte)((frame[i + 1] + g) / 2);
                    frame[i + 2] = (byte)((frame[i + 2] + r) / 2);
                    any = true;
                }
            }

            if (any)
            {
                Marshal.Copy(frame, 0, buffer, bufferLen);
            }
        }
    }
}
