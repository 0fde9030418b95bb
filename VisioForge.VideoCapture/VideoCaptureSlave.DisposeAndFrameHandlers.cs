/*
 * Holds the capture slave's teardown, its per-frame video and audio callbacks, serial key checks
 * and a crossbar pin lookup. Frame callbacks receive native buffers. The video buffer callback
 * applies OpenCL effects and then fills the WPF map. The bitmap callback copies each frame into a
 * reused managed array, passes it to the buffer and bitmap handlers, and writes their edits back.
 * The audio callback forwards PCM data to the VU meter and the audio handler. The fields
 * frameBytes, frameBuffer and currentFrame are reallocated only when the frame size or format
 * changes, and InitializeMotionDetector must run before ProcessMotionFrame has any effect.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using VisioForge.MediaFramework;
using VisioForge.MediaFramework.AForge;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;

using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Returns 0 when the key passes, 1 when IsValidKey rejects it or an unexpected exception
        /// occurs, and 3 when the seed cannot be parsed or a check group differs. The key has a
        /// FeatureFlags substring removed and is uppercased. Its first 8 characters, behind a
        /// FeatureFlags prefix, are parsed as hex into seed. The two-character groups at offsets 8,
        /// 16 and 18 must each equal a MixBits result for this method's constants, formatted and
        /// uppercased.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private static int ValidateSerialKeyFirst(string key)
        {
            int result;
            try
            {
                result = 1;
                if (!IsValidKey(key))
                {
                    return result;
                }

                string normalized = key.Replace(FeatureFlags.FeatureFlags.GetString(6678), string.Empty).ToUpper(CultureInfo.InvariantCulture);
                // From here every failed comparison returns 3, so result is set before the work
                // starts.
                result = 3;
                byte check;
                long seed;
                try
                {
                    // A key shorter than 8 characters, non-hex text or a value too large for Int32
                    // throws here and yields 3; Convert.ToInt32 with base 16 reads the value as
                    // two's complement, so a high top bit gives a negative seed.
                    seed = Convert.ToInt32(FeatureFlags.FeatureFlags.GetString(6684) + normalized.Substring(0, 8), 16);
                }
                catch
                {
                    return result;
                }

                // Characters 10 to 15 are never compared. A key shorter than 20 characters makes a
                // later Substring throw, and the outer catch turns that into 1 rather than 3.
                string part = normalized.Substring(8, 2);
                check = MixBits(seed, 12, 46, 43);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6692)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                part = normalized.Substring(16, 2);
                check = MixBits(seed, 16, 222, 111);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6700)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                part = normalized.Substring(18, 2);
                check = MixBits(seed, 25, 98, 124);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6708)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                result = 0;
            }
            catch
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// Same flow and return codes as ValidateSerialKeyFirst; only the FeatureFlags string ids
        /// and the MixBits constants differ.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private static int ValidateSerialKeySecond(string key)
        {
            int result;
            try
            {
                result = 1;
                if (!IsValidKey(key))
                {
                    return result;
                }

                string normalized = key.Replace(FeatureFlags.FeatureFlags.GetString(6716), string.Empty).ToUpper(CultureInfo.InvariantCulture);
                result = 3;
                byte check;
                long seed;
                try
                {
                    seed = Convert.ToInt32(FeatureFlags.FeatureFlags.GetString(6722) + normalized.Substring(0, 8), 16);
                }
                catch
                {
                    return result;
                }

                string part = normalized.Substring(8, 2);
                check = MixBits(seed, 1, 6, 143);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6730)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                part = normalized.Substring(16, 2);
                check = MixBits(seed, 116, 2, 11);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6738)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                part = normalized.Substring(18, 2);
                check = MixBits(seed, 125, 91, 14);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6746)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                result = 0;
            }
            catch
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// Same flow and return codes as ValidateSerialKeyFirst, with its own string ids and
        /// MixBits constants.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private static int ValidateSerialKeyThird(string key)
        {
            int result;
            try
            {
                result = 1;
                if (!IsValidKey(key))
                {
                    return result;
                }

                string normalized = key.Replace(FeatureFlags.FeatureFlags.GetString(6754), string.Empty).ToUpper(CultureInfo.InvariantCulture);
                result = 3;
                byte check;
                long seed;
                try
                {
                    seed = Convert.ToInt32(FeatureFlags.FeatureFlags.GetString(6760) + normalized.Substring(0, 8), 16);
                }
                catch
                {
                    return result;
                }

                string part = normalized.Substring(8, 2);
                check = MixBits(seed, 34, 22, 14);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6768)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                part = normalized.Substring(16, 2);
                check = MixBits(seed, 141, 139, 190);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6776)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                part = normalized.Substring(18, 2);
                check = MixBits(seed, 23, 168, 110);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6784)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                result = 0;
            }
            catch
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// Same flow and return codes as ValidateSerialKeyFirst, with its own string ids and
        /// MixBits constants.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private static int ValidateSerialKeyFourth(string key)
        {
            int result;
            try
            {
                result = 1;
                if (!IsValidKey(key))
                {
                    return result;
                }

                string normalized = key.Replace(FeatureFlags.FeatureFlags.GetString(6792), string.Empty).ToUpper(CultureInfo.InvariantCulture);
                result = 3;
                byte check;
                long seed;
                try
                {
                    seed = Convert.ToInt32(FeatureFlags.FeatureFlags.GetString(6798) + normalized.Substring(0, 8), 16);
                }
                catch
                {
                    return result;
                }

                string part = normalized.Substring(8, 2);
                check = MixBits(seed, 94, 2, 124);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6806)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                part = normalized.Substring(16, 2);
                check = MixBits(seed, 41, 13, 10);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6814)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                part = normalized.Substring(18, 2);
                check = MixBits(seed, 123, 68, 130);

                if (part != check.ToString(FeatureFlags.FeatureFlags.GetString(6822)).ToUpper(CultureInfo.InvariantCulture))
                {
                    return result;
                }

                result = 0;
            }
            catch
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// Maps a crossbar input name and output name to the names of their related pins, and
        /// leaves both outputs empty when outputName is not listed. crossBarOutputNames and
        /// crossBarOutputPins must be parallel, since one index is used in both. The output side is
        /// resolved first. A missing input name, or a swallowed out-of-range index, can therefore
        /// leave relatedOutputName set while relatedInputName stays empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FindRelatedPinName(string inputName, string outputName, out string relatedInputName, out string relatedOutputName)
        {
            relatedInputName = string.Empty;
            relatedOutputName = string.Empty;

            int outputIndex = crossBarOutputNames.IndexOf(outputName);
            if (outputIndex == -1)
            {
                return;
            }

            try
            {
                // The related pin index of the output is used as an index back into
                // crossBarOutputNames.
                int pinIndex = crossBarOutputPins[outputIndex].RelatedPinIndex;
                relatedOutputName = crossBarOutputNames[pinIndex];

                // Reset to -1 so a missing input name can be detected after the loop; only the
                // first pin whose Name matches is used.
                pinIndex = -1;
                for (int i = 0; i < crossBarInputPins.Count; i++)
                {
                    if (crossBarInputPins[i].Name == inputName)
                    {
                        pinIndex = crossBarInputPins[i].RelatedPinIndex;
                        break;
                    }
                }

                if (pinIndex == -1)
                {
                    return;
                }

                // An input pin's RelatedPinIndex indexes crossBarInputPins itself, not a name
                // list.
                relatedInputName = crossBarInputPins[pinIndex].Name;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Any exception is swallowed, and GC.SuppressFinalize is skipped if ReleaseResources
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            try
            {
                ReleaseResources(true);
                GC.SuppressFinalize(this);
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseResources(bool disposing)
        {
            // TearDownCapture is the one step without its own try, so if it throws, none of the
            // later releases run and the exception reaches Dispose's catch.
            TearDownCapture();

            try
            {
                wmvCustomProfile = null;
            }
            catch
            {
            }

            // Each release has its own try, so one failure does not stop the rest. A field is
            // nulled only after its release succeeds, so a repeated call skips what was already
            // freed.
            try
            {
                if (eventWorker != null)
                {
                    eventWorker.Dispose();
                    eventWorker = null;
                }
            }
            catch
            {
            }

            try
            {
                if (videoCaptureSource != null)
                {
                    videoCaptureSource.Clear();
                    videoCaptureSource.Dispose();
                    videoCaptureSource = null;
                }
            }
            catch
            {
            }

            try
            {
                // The effects filter is cleared through its DSBaseFilter view before DSHelper
                // frees its library.
                if (audioEffects != null)
                {
                    (audioEffects as DSBaseFilter).Clear();
                    DSHelper.FreeDSLibrary(audioEffects);
                    audioEffects = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Audio sample-grabber callback. A null buffer is ignored. Otherwise the PCM data goes to
        /// the VU meter, only while metering is enabled and the meter exists, and then to the audio
        /// handler with the rate, channel count and bit depth taken from audioFormat. There is no
        /// try here, so a handler exception propagates to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleSampleGrabberBuffer(object sender, SampleGrabberBufferCBEventArgs e)
        {
            if (e.Buffer == IntPtr.Zero)
            {
                return;
            }

            if (Audio_VUMeter_Enabled && audioVuMeter != null)
            {
                DSCommonFunctions.RaisePCMAudioFrame(audioVuMeter, e.Buffer, e.BufferLen);
            }

            if (audioFrameBufferHandler != null)
            {
                audioFrameBufferHandler(this, new AudioFrameBufferEventArgs(e.Buffer, e.BufferLen, audioFormat.SampleRate, audioFormat.ChannelCount, audioFormat.BitsPerSample, 1));
            }
        }

        /// <summary>
        /// Video callback that acts only while Status is Work and swallows every exception. OpenCL
        /// runs before the WPF copy, so the WPF map receives the frame after effects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleVideoFrameBuffer(object sender, VideoFrameBufferEventArgs2 e)
        {
            try
            {
                if (e.Buffer == IntPtr.Zero)
                {
                    return;
                }

                if (Status != VFVideoCaptureStatus.Work)
                {
                    return;
                }

                if (OpenCL_Enabled && openCL != null)
                {
                    // frameBytes is reused and reallocated only when the buffer length changes,
                    // e.g. RGB24 going from 640x480 to 1280x720 grows it from 921600 to 2764800
                    // bytes.
                    if (frameBytes == null || frameBytes.Length != e.BufferLen)
                    {
                        frameBytes = new byte[e.BufferLen];
                    }

                    Marshal.Copy(e.Buffer, frameBytes, 0, e.BufferLen);
                    openCL.CheckBuffers(frameBytes, new Size(e.Width, e.Height));

                    // ProcessImage reads the managed copy and writes into the native buffer, and
                    // UpdateData marks that buffer as changed; with no effects the frame passes
                    // through untouched.
                    if (openCL.Effects.Count > 0)
                    {
                        openCL.ProcessImage(frameBytes, e.Buffer, e.Width, e.Height);
                        e.UpdateData = true;
                    }
                }

                if (Video_Renderer == VFVideoRenderer.WPF && WPFMap != IntPtr.Zero)
                {
                    // WPFMap must hold at least BufferLen bytes, because the whole frame is copied
                    // into it without a size check before listeners are notified.
                    DSHelper.CopyMemory(WPFMap, e.Buffer, e.BufferLen);
                    wpfNewFrameArrivedHandler?.Invoke(this, new EventArgs());
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Always discards the current detector, so a repeat call rebuilds it from the current
        /// AForge_Motion_Detection_ settings. When detection is disabled, motionDetector stays null
        /// and ProcessMotionFrame does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeMotionDetector()
        {
            if (motionDetector != null)
            {
                motionDetector.Clean();
                motionDetector = null;
            }

            if (!AForge_Motion_Detection_Enabled)
            {
                return;
            }

            if (motionDetector == null)
            {
                AFMotionDetector detector = new AFMotionDetector();
                detector.DetectorType = this.AForge_Motion_Detection_DetectorType;
                detector.DifferenceThreshold = this.AForge_Motion_Detection_DifferenceThreshold;
                detector.GridHeight = this.AForge_Motion_Detection_GridHeight;
                detector.GridWidth = this.AForge_Motion_Detection_GridWidth;
                detector.HighlightColor = this.AForge_Motion_Detection_HighlightColor;
                detector.HighlightMotionGrid = this.AForge_Motion_Detection_HighlightMotionGrid;
                detector.HighlightMotionRegions = this.AForge_Motion_Detection_HighlightMotionRegions;
                detector.KeepObjectsEdges = this.AForge_Motion_Detection_KeepObjectsEdges;
                detector.MinObjectsHeight = this.AForge_Motion_Detection_MinObjectsHeight;
                detector.MinObjectsWidth = this.AForge_Motion_Detection_MinObjectsWidth;
                detector.MotionAmountToHighlight = this.AForge_Motion_Detection_MotionAmountToHighlight;
                detector.ProcessorType = this.AForge_Motion_Detection_ProcessorType;
                detector.SuppressNoise = this.AForge_Motion_Detection_SuppressNoise;
                motionDetector = detector;

                // Removing before adding keeps OnMotionDetected subscribed exactly once.
                motionDetector.OnMotionDetection -= OnMotionDetected;
                motionDetector.OnMotionDetection += OnMotionDetected;
                motionDetector.Start();
            }
        }

        /// <summary>
        /// Re-raises detector events with this instance as the sender.
        /// </summary>
        private void OnMotionDetected(object sender, AFMotionDetectionEventArgs e)
        {
            this.afMotionHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Checks both the detector and the Enabled flag, so turning detection off skips frames
        /// without destroying the detector until InitializeMotionDetector runs again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessMotionFrame(ref VideoFrameBufferEventArgs2 frame)
        {
            if (motionDetector == null)
            {
                return;
            }

            if (!AForge_Motion_Detection_Enabled)
            {
                return;
            }

            motionDetector.ProcessFrame(ref frame);
        }

        /// <summary>
        /// Main per-frame callback. It records the frame's size and format in fields, stamps the
        /// overlay while captureState is positive, runs motion detection, and copies the native
        /// buffer into frameBuffer before any handler sees it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleVideoFrameBitmap(object sender, VideoFrameBufferEventArgs2 e)
        {
            try
            {
                if (e.Buffer == IntPtr.Zero)
                {
                    return;
                }

                int width = frameWidth = e.Width;
                int height = frameHeight = e.Height;
                PixelFormat pixelFormat = framePixelFormat = e.PixelFormat;

                // The overlay is drawn into the native buffer first, so motion detection, both
                // handlers and everything downstream see it.
                if (captureState > 0)
                {
                    DrawTextOverlay(overlayTarget, 120, 30, e.Buffer, width, height);
                }

                ProcessMotionFrame(ref e);

                // Reallocated only when the length changes, so a steady stream allocates nothing
                // here.
                if (frameBuffer == null || frameBuffer.Length != e.BufferLen)
                {
                    frameBuffer = new byte[e.BufferLen];
                }

                Marshal.Copy(e.Buffer, frameBuffer, 0, e.BufferLen);

                // The copy above happens even with no handlers attached; only the handler calls
                // are skipped.
                if (videoFrameBitmapHandler == null && videoFrameBufferHandler == null)
                {
                    return;
                }

                if (videoFrameBufferHandler != null)
                {
                    bool updateData = false;
                    VideoFrameBufferEventArgs bufferArgs = new VideoFrameBufferEventArgs(ref frameBuffer, e.BufferLen, width, height, pixelFormat, ref updateData);

                    videoFrameBufferHandler(this, bufferArgs);

                    // The handler's edits reach the native frame only when it sets UpdateData;
                    // otherwise they stay in the managed copy.
                    if (bufferArgs.UpdateData)
                    {
                        Marshal.Copy(frameBuffer, 0, e.Buffer, e.BufferLen);
                    }
                }

                // Runs after the buffer handler and builds its bitmap from frameBuffer.
                if (videoFrameBitmapHandler != null)
                {
                    try
                    {
                        // currentFrame is kept between frames and replaced only when the width,
                        // height or pixel format differs, and the old bitmap is disposed first.
                        if (currentFrame == null || currentFrame.Width != width || currentFrame.Height != height || currentFrame.PixelFormat != pixelFormat)
                        {
                            if (currentFrame != null)
                            {
                                currentFrame.Dispose();
                                currentFrame = null;
                            }

                            currentFrame = new Bitmap(width, height, pixelFormat);
                        }

                        ImageHelper.ByteArrayToBitmap(frameBuffer, width, height, pixelFormat, ref currentFrame);
                        bool updateBitmap = false;
                        VideoFrameBitmapEventArgs bitmapArgs = new VideoFrameBitmapEventArgs(ref currentFrame, ref updateBitmap);

                        videoFrameBitmapHandler(this, bitmapArgs);

                        if (bitmapArgs.UpdateData)
                        {
                            ImageHelper.BitmapToIntPtr(ref currentFrame, width, height, pixelFormat, e.Buffer, e.BufferLen);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors in the bitmap path are logged only in Debug_Mode, while errors
                        // elsewhere in this callback are always logged by the outer catch.
                        if (this.Debug_Mode)
                        {
                            this.Log("VideoSlave Handle sample error: " + ex.ToString());
                        }
                    }
                }
            }
            catch
            {
                Log("Buffer receive handler: video parsing error!");
            }
        }

        /// <summary>
        /// The watermark of an unlicensed run: white text on black, where black is transparent.
        /// </summary>
        private Bitmap CreateOverlayTarget()
        {
            // The caller owns the returned bitmap, while the Graphics and Font are disposed here.
            // Clearing to black first means only glyph pixels pass DrawTextOverlay's red-channel
            // test.
            Bitmap overlay = new Bitmap(200, 24, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(overlay))
            using (Font font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
            {
                graphics.Clear(Color.Black);
                graphics.DrawString("UNLICENSED", font, Brushes.White, 2, 2);
            }

            return overlay;
        }

        /// <summary>
        /// Draws the overlay's text pixels into a bottom-up RGB24 frame, its top left corner at left, top.
        /// </summary>
        private static void DrawTextOverlay(Bitmap overlay, int left, int top, IntPtr buffer, int width, int height)
        {
            if (overlay == null)
            {
                return;
            }

            // Rows are padded to a multiple of 4 bytes: width 641 gives 1923 bytes, rounded up to
            // 1924.
            int stride = ((width * 3) + 3) & ~3;
            byte[] row = new byte[stride];
            // Overlay rows below the frame's bottom edge are skipped, and the inner loop likewise
            // skips columns past the right edge.
            for (int y = 0; y < overlay.Height && top + y < height; y++)
            {
                // Bottom-up storage puts screen row top+y at buffer row height-1-top-y; with
                // height 480, top 30 and y 0, that is row 449.
                IntPtr line = buffer + ((height - 1 - top - y) * stride);
                Marshal.Copy(line, row, 0, stride);
                for (int x = 0; x < overlay.Width && left + x < width; x++)
                {
                    // Pixels with red above 127 turn white in all three bytes, and darker ones
                    // keep the frame's pixel, so the black background is transparent. For left 120
                    // and x 5, the pixel starts at byte 375.
                    if (overlay.GetPixel(x, y).R > 127)
                    {
                        int i = (left + x) * 3;
                        row[i] = row[i + 1] = row[i + 2] = 255;
                    }
                }

                // Each row is read, edited and written back with one copy in each direction.
                Marshal.Copy(row, 0, line, stride);
            }
        }
    }
}
