/*
 * Saves the latest captured frame as an image file and changes a running capture graph: motion
 * detection settings, extra video windows, the screen capture region, pause and resume, the output
 * file name, and the device, codec and filter name lists. Frame_Save rebuilds a cached bitmap from
 * the raw frame buffer, optionally scales it, and encodes it. Several methods copy settings held
 * by the class into a filter wrapper, then call that wrapper's update method so the change takes
 * effect in the graph. Pause, Resume, RefreshLists, Screen_Capture_UpdateParameters and
 * Screen_Update swallow exceptions, so callers get no failure signal from them.
 */
namespace VisioForge.VideoCapture
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.CompilerServices;
    using VisioForge.MediaFramework;
    using VisioForge.MediaFramework.Classes;
    using DirectShowLib;
    using VisioForge.Types;

    public sealed partial class VideoCaptureSlave : IDisposable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        public void Frame_Save(string filename, VFImageFormat format, int quality)
        {
            // Declared outside the try blocks so the inner finally can dispose the scaled copy
            // even when encoding or saving throws.
            Bitmap resized = null;

            try
            {
                // With no frame received yet, or with no target name, the call returns without
                // writing anything. A failure later in the method is reported through OnError.
                if (frameBuffer == null || string.IsNullOrEmpty(filename))
                {
                    return;
                }

                // Doubled backslashes after the first character are collapsed to single ones. For
                // example, "C:\\\\a.jpg" as typed text becomes "C:\\a.jpg", while the leading pair of
                // a network path such as "\\\\server\\share\\a.jpg" stays.
                filename = filename.Substring(0, 1) + filename.Substring(1).Replace(@"\\", @"\");

                try
                {
                    // currentFrame is a bitmap cached across calls. It is rebuilt only when the
                    // frame size or pixel format has changed, so repeated saves at a fixed
                    // resolution reuse one bitmap.
                    if (currentFrame == null || currentFrame.Width != frameWidth || currentFrame.Height != frameHeight || currentFrame.PixelFormat != framePixelFormat)
                    {
                        if (currentFrame != null)
                        {
                            currentFrame.Dispose();
                            currentFrame = null;
                        }

                        currentFrame = new Bitmap(frameWidth, frameHeight, framePixelFormat);
                    }

                    // The raw frame bytes are copied into the cached bitmap each time, so the
                    // saved image reflects the buffer as it is now.
                    ImageHelper.ByteArrayToBitmap(frameBuffer, frameWidth, frameHeight, framePixelFormat, ref currentFrame);

                    Bitmap input = currentFrame;
                    // Enum values with no matching case below fall back to BMP. The JPEG path does
                    // not use this value because it picks its encoder by MIME type instead.
                    ImageFormat format_match = ImageFormat.Bmp;

                    switch (format)
                    {
                        case VFImageFormat.BMP:
                            format_match = ImageFormat.Bmp;
                            break;

                        case VFImageFormat.JPEG:
                            format_match = ImageFormat.Jpeg;
                            break;

                        case VFImageFormat.PNG:
                            format_match = ImageFormat.Png;
                            break;

                        case VFImageFormat.GIF:
                            format_match = ImageFormat.Gif;
                            break;

                        case VFImageFormat.TIFF:
                            format_match = ImageFormat.Tiff;
                            break;
                    }

                    Bitmap frameToSave;
                    // Scaling happens only when the flag is set and both target sizes are
                    // positive. The frame is stretched to exactly that size with no aspect
                    // correction, so 640x480 resized to 320x320 is squeezed horizontally.
                    if (this.Frame_Save_Resize && this.Frame_Save_Resize_Height > 0 && this.Frame_Save_Resize_Width > 0)
                    {
                        resized = new Bitmap(this.Frame_Save_Resize_Width, this.Frame_Save_Resize_Height);
                        Graphics gr = Graphics.FromImage(resized);
                        try
                        {
                            gr.DrawImage(input, 0, 0, this.Frame_Save_Resize_Width, this.Frame_Save_Resize_Height);
                        }
                        finally
                        {
                            if (gr != null) ((IDisposable)gr).Dispose();
                        }
                        frameToSave = resized;
                    }
                    else
                    {
                        frameToSave = input;
                    }

                    // The quality argument matters only for JPEG. The other formats are saved with
                    // default encoder settings.
                    if (format != VFImageFormat.JPEG)
                    {
                        frameToSave.Save(filename, format_match);
                    }
                    else
                    {
                        ImageCodecInfo ici = ImageHelper.GetEncoderInfo("image/jpeg");
                        System.Drawing.Imaging.Encoder ie = System.Drawing.Imaging.Encoder.Quality;
                        using (EncoderParameters ieps = new EncoderParameters(1))
                        {
                            // The GDI+ Quality parameter takes a long. The value is passed through
                            // without any range check in this method.
                            EncoderParameter iep = new EncoderParameter(ie, (long)quality);
                            ieps.Param[0] = iep;
                            frameToSave.Save(filename, ici, ieps);
                        }
                    }
                }
                finally
                {
                    // Only the resized copy is disposed here. When no resize happens, resized stays
                    // null and the cached currentFrame survives.
                    if (resized != null) ((IDisposable)resized).Dispose();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message reaches listeners. The file may be missing or partly
                // written at that point.
                RaiseOnError(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MotionDetection_Update()
        {
            // If the effects filter or its interface is absent, the call returns silently and the
            // stored settings are not applied.
            if (this.videoEffects == null || videoEffects.IntfAvailable == false) return;

            videoEffects.MotionEnabled = this.MotionDetection_Enabled;
            videoEffects.MotionRed = this.MotionDetection_Compare_Red;
            videoEffects.MotionGreen = this.MotionDetection_Compare_Green;
            videoEffects.MotionBlue = this.MotionDetection_Compare_Blue;
            videoEffects.MotionGrayscale = this.MotionDetection_Compare_Greyscale;
            videoEffects.MotionCHLEnabled = this.MotionDetection_Highlight_Enabled;
            videoEffects.MotionCHLColor = this.MotionDetection_Highlight_Color;
            videoEffects.MotionCHLThreshold = this.MotionDetection_Highlight_Threshold;
            videoEffects.MotionMatrixWidth = this.MotionDetection_Matrix_Width;
            videoEffects.MotionMatrixHeight = this.MotionDetection_Matrix_Height;
            videoEffects.MotionFrameInterval = this.MotionDetection_FrameInterval;
            videoEffects.MotionDropFramesEnabled = this.MotionDetection_DropFrames_Enabled;
            videoEffects.MotionDropFramesThreshold = this.MotionDetection_DropFrames_Threshold;

            // The values assigned above are only staged on the wrapper. This call applies them, so
            // it must come after every assignment.
            videoEffects.Motion_Update();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultiScreen_AddScreen(IntPtr screenHandle, int width, int height)
        {
            DSScreen data = new DSScreen();
            data.Handle = screenHandle;
            data.Width = width;
            data.Height = height;

            // A screen's id is its position in this list, so ids follow the order of adding,
            // starting at 0.
            this.additionalScreens.Add(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultiScreen_Clear()
        {
            // Clearing drops every id. Later calls to SetParameters or UpdateSize need screens
            // added again.
            this.additionalScreens.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultiScreen_SetParameters(int id, bool stretch, bool flipHorizontal, bool flipVertical)
        {
            // Ids outside the list are ignored without any signal to the caller.
            if (id < 0) return;

            if (id >= this.additionalScreens.Count) return;

            this.additionalScreens[id].Stretch = stretch;
            this.additionalScreens[id].FlipHorizontal = flipHorizontal;
            this.additionalScreens[id].FlipVertical = flipVertical;

            // The new flags reach the renderer only through this call. Setting the properties
            // alone does not change what is displayed.
            this.additionalScreens[id].Update_Renderer(filterGraph);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MultiScreen_UpdateSize(int id, int width, int height)
        {
            if (id < 0) return;

            if (id >= this.additionalScreens.Count) return;

            this.additionalScreens[id].Width = width;
            this.additionalScreens[id].Height = height;

            // As with SetParameters, the new size reaches the renderer only through this call.
            this.additionalScreens[id].Update_Renderer(filterGraph);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OutputFilename_ChangeOnTheFly(string filename)
        {
            if (this.mediaControl == null) return false;

            if (this.mediaEvent == null) return false;

            if (this.aviEncoder == null) return false;

            // The encoder's file name is changed only while the graph is stopped. The stop result
            // is overwritten before it is checked.
            var res = this.mediaControl.Stop();

            EventCode code;
            // A timeout of -1 waits with no limit, so this blocks until the graph reports
            // completion.
            this.mediaEvent.WaitForCompletion(-1, out code);
            // The graph is run again either way; true is returned only when the encoder took the
            // new name and the graph runs.
            bool changed = aviEncoder.ChangeFilename(filename) == 0;

            // The graph is run again even when the rename failed, so capture resumes into the
            // previous file.
            res = this.mediaControl.Run();

            // Both checks must pass: the encoder returns 0 on success, and a Run HRESULT of zero
            // or more counts as success.
            return changed && res >= 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Pause()
        {
            try
            {
                // With no graph, nothing happens. Errors from the graph are discarded, so a failed
                // pause cannot be told apart from a successful one.
                if (this.mediaControl != null) this.mediaControl.Pause();
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        public void RefreshLists(bool devices, bool codecs, bool filters)
        {
            try
            {
                if (devices)
                {
                    // The name lists are cleared before enumeration, so repeated calls do not add
                    // duplicates. An exception partway through leaves them partly filled.
                    this.captureDeviceNames.Clear();
                    this.audioCaptureDeviceNames.Clear();
                    this.audioRendererNames.Clear();
                    this.tunerNames.Clear();

                    this.audioDevices = DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice);
                    this.videoInputDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
                    this.audioRendererDevices = DsDevice.GetDevicesOfCat(FilterCategory.AudioRendererCategory);
                    this.tunerDevices = DsDevice.GetDevicesOfCat(FilterCategory.AMKSTVTuner);

                    // Names are added in the order of the device arrays, so an index into a name
                    // list matches the same index in its device array.
                    foreach (DsDevice device in this.audioDevices)
                    {
                        this.audioCaptureDeviceNames.Add(device.Name);
                    }

                    foreach (DsDevice device in this.videoInputDevices)
                    {
                        this.captureDeviceNames.Add(device.Name);
                    }

                    foreach (DsDevice device in this.audioRendererDevices)
                    {
                        this.audioRendererNames.Add(device.Name);
                    }

                    foreach (DsDevice device in this.tunerDevices)
                    {
                        this.tunerNames.Add(device.Name);
                    }
                }

                if (codecs)
                {
                    this.audioCodecNames.Clear();
                    this.videoCompressorNames.Clear();

                    this.audioCompressorDevices = DsDevice.GetDevicesOfCat(FilterCategory.AudioCompressorCategory);
                    this.videoCompressorDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoCompressorCategory);

                    foreach (DsDevice device in this.audioCompressorDevices)
                    {
                        // Compressors whose names contain either of two resource strings are left
                        // out of the name list. They remain in audioCompressorDevices, so indexes
                        // into that array and into audioCodecNames can differ.
                        if (device.Name.IndexOf(ResourceStrings.FeatureFlags.GetString(1716), StringComparison.Ordinal) != -1)
                        {
                            continue;
                        }

                        if (device.Name.IndexOf(ResourceStrings.FeatureFlags.GetString(1738), StringComparison.Ordinal) != -1)
                        {
                            continue;
                        }

                        this.audioCodecNames.Add(device.Name);
                    }

                    foreach (DsDevice device in this.videoCompressorDevices)
                    {
                        // Filtered the same way as the audio compressors, with two other resource
                        // strings. videoCompressorNames can therefore be shorter than
                        // videoCompressorDevices.
                        if (device.Name.IndexOf(ResourceStrings.FeatureFlags.GetString(1748), StringComparison.Ordinal) != -1)
                        {
                            continue;
                        }

                        if (device.Name.IndexOf(ResourceStrings.FeatureFlags.GetString(1770), StringComparison.Ordinal) != -1)
                        {
                            continue;
                        }

                        this.videoCompressorNames.Add(device.Name);
                    }
                }

                if (filters)
                {
                    this.directShowFilterNames.Clear();
                    this.filterDevices = DsDevice.GetDevicesOfCat(FilterCategory.LegacyAmFilterCategory);

                    foreach (DsDevice device in this.filterDevices)
                    {
                        // One resource string excludes matching filters from
                        // directShowFilterNames. filterDevices still holds them.
                        if (device.Name.IndexOf(ResourceStrings.FeatureFlags.GetString(1780), StringComparison.Ordinal) != -1)
                        {
                            continue;
                        }

                        this.directShowFilterNames.Add(device.Name);
                    }
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resume()
        {
            try
            {
                // Resume runs the graph again after Pause. With no graph it does nothing, and
                // errors are swallowed.
                if (this.mediaControl != null) this.mediaControl.Run();
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Screen_Capture_UpdateParameters(int left, int top, bool grabMouseCursor)
        {
            int width = 0;
            int height = 0;

            try
            {
                if (this.screenCapture == null) return;

                // Returns early when the position and cursor flag are unchanged, so repeated calls
                // with the same values skip the filter update.
                if (this.Screen_Capture_Left == left && this.Screen_Capture_Top == top && this.Screen_Capture_Grab_Mouse_Cursor == grabMouseCursor) return;

                if (!this.screenCapture.IntfAvailable) return;

                // Width and height come from the rectangle stored in the fields, not from the
                // filter. The region is moved and its size kept: with Left 100 and Right 740, a
                // new left of 200 gives Right 840.
                width = this.Screen_Capture_Right - this.Screen_Capture_Left;
                height = this.Screen_Capture_Bottom - this.Screen_Capture_Top;

                this.screenCapture.Left = left;
                this.screenCapture.Top = top;
                this.screenCapture.Right = left + width;
                this.screenCapture.Bottom = top + height;

                // The stored fields are read back from the filter, so they hold whatever the
                // filter accepted.
                Screen_Capture_Left = screenCapture.Left;
                Screen_Capture_Top = screenCapture.Top;
                Screen_Capture_Right = screenCapture.Right;
                this.Screen_Capture_Bottom = this.screenCapture.Bottom;

                // The cursor flag is sent to the filter only when it changed.
                if (this.Screen_Capture_Grab_Mouse_Cursor != grabMouseCursor)
                {
                    Screen_Capture_Grab_Mouse_Cursor = grabMouseCursor;
                    this.screenCapture.GrabMouseCursor = this.Screen_Capture_Grab_Mouse_Cursor;
                }

                // The new region and cursor setting take effect only through this call.
                this.screenCapture.Update();
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Screen_Update()
        {
            try
            {
                // With no picture-in-picture sources, the screen settings are applied to the main
                // renderer. Otherwise the PiP layout is rebuilt and the main renderer is not
                // updated here.
                if (this.pipDevices.Count == 0)
                {
                    ApplyScreenSettings();

                    dsMainScreen.Update_Renderer(filterGraph);
                }
                else
                {
                    ApplyPipLayout();
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLicenseKey(string licenseKey)
        {
            captureDeviceId = licenseKey;
        }
    }
}
