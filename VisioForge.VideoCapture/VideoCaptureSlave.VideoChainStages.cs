/*
 * Builds the stages of the video capture chain, and most of them hand on a single pin field,
 * capturePin. A stage connects its filter's input to the current capturePin, releases that pin
 * through DSHelper.ReleaseCOM and stores the filter's output pin in its place, so each later stage
 * attaches downstream of the one before. The screen source sets capturePin without connecting to
 * it, and the effects filter and third-party filters then append to it, so the order of calls sets
 * the filter order in filterGraph. The WMV encoder works on audioGraph instead, where it takes
 * audioInPin and releases it once connected.
 */
using System;
using System.Windows.Forms;

using DirectShowLib;

using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.OpenCL;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Video Capture SDK component - Slave instance.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Methods

        /// <summary>
        /// Init screen capture
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConfigureScreenCapture()
        {
            this.screenCapture = new DSScreenCapture();

            // If the source filter cannot be added to filterGraph, the method returns with nothing
            // configured and capturePin left untouched.
            if (!this.screenCapture.Init(this.filterGraph))
            {
                return;
            }

            // Region, frame rate and cursor settings are applied only when InitIntf succeeds; when
            // it fails, capturePin is not replaced either.
            if (this.screenCapture.InitIntf())
            {
                this.screenCapture.Left = this.Screen_Capture_Left;
                this.screenCapture.Top = this.Screen_Capture_Top;
                this.screenCapture.Right = this.Screen_Capture_Right;
                this.screenCapture.Bottom = this.Screen_Capture_Bottom;

                this.screenCapture.SetFrameRate(this.Screen_Capture_FrameRate);
                this.screenCapture.GrabMouseCursor = this.Screen_Capture_Grab_Mouse_Cursor;
                this.screenCapture.SetFullScreen(this.Screen_Capture_FullScreen);

                if (Screen_Capture_FullScreen == false)
                {
                    // In windowed mode the input size comes from the rectangle, e.g. Left 100,
                    // Right 740, Top 50, Bottom 530 gives 640 by 480.
                    this.VideoInWidth = Screen_Capture_Right - Screen_Capture_Left;
                    this.VideoInHeight = Screen_Capture_Bottom - Screen_Capture_Top;
                }
                else
                {
                    // retrieve PrimaryScreen width/height
                    this.VideoInHeight = Screen.PrimaryScreen.Bounds.Height;
                    this.VideoInWidth = Screen.PrimaryScreen.Bounds.Width;
                }

                // Update and then ApplyParameters push the settings above into the filter before
                // its output pin is taken.
                this.screenCapture.Update();
                this.screenCapture.ApplyParameters();

                // The old pin reference is released before GetOut overwrites the field, so the
                // screen filter's output becomes the head of the chain without the previous COM
                // reference being left held.
                DSHelper.ReleaseCOM(this.capturePin);
                this.capturePin = null;

                screenCapture.GetOut(out this.capturePin);
            }
        }

        /// <summary>
        /// Enable OpenCL
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool InitOpenCL()
        {
            try
            {
                // With no OpenCL object the result is false and no error is raised; an object that
                // is already initiated returns true at once, so repeated calls cost nothing.
                if (this.openCL != null)
                {
                    if (this.openCL.Initiated)
                    {
                        return true;
                    }

                    // Removing before adding keeps errorHandler subscribed once, however many
                    // times this method runs on the same object.
                    this.openCL.OnError -= this.errorHandler;
                    this.openCL.OnError += this.errorHandler;

                    if (this.openCL.Init())
                    {
                        return true;
                    }
                    else
                    {
                        RaiseOnError(Resources.Resources.Unable_to_init_OpenCL);
                        return false;
                    }
                }

                return false;
            }
            catch
            {
                // Any exception from Init is turned into the same error report and a false result
                // instead of propagating to the caller.
                RaiseOnError(Resources.Resources.Unable_to_init_OpenCL);
                return false;
            }
        }

        /// <summary>
        /// Adds the Video Effects Pro filter to the graph and applies the effects settings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConfigureVideoEffects()
        {
            bool shouldflip;

            this.videoEffects = new DSVideoEffectsPro();
            // The handler is attached before Init, so errors raised while the filter is added to
            // the graph already reach errorHandler.
            this.videoEffects.OnError += this.errorHandler;

            if (!this.videoEffects.Init(this.filterGraph))
            {
                RaiseOnError(Resources.Resources.nable_to_add_Video_Effects_Pro_filter);
                return;
            }

            // A ConnectIn result of 0 is treated as success, and only then does the effects output
            // replace capturePin. On failure the old pin is kept, an error is raised, and the
            // remaining setup still runs.
            if (this.videoEffects.ConnectIn(this.filterGraph, this.capturePin) == 0)
            {
                DSHelper.ReleaseCOM(this.capturePin);
                this.capturePin = null;

                this.videoEffects.GetOut(out this.capturePin);
            }
            else
            {
                RaiseOnError(Resources.Resources.Unable_to_get_Capture_Filter_output_pin);
            }

            this.videoEffects.Update();

            // Flip is requested only for MP4 or FFMPEG_DLL output combined with a preview mode:
            // MP4 with VideoPreview gives true, while MP4 with any other mode, or any other format
            // with VideoPreview, gives false.
            if ((this.Output_Format == VFVideoCaptureOutputFormat.MP4) || (this.Output_Format == VFVideoCaptureOutputFormat.FFMPEG_DLL))
            {
                if ((this.Mode == VFVideoCaptureMode.IPPreview) || (this.Mode == VFVideoCaptureMode.ScreenPreview) || (this.Mode == VFVideoCaptureMode.VideoPreview))
                {
                    shouldflip = true;
                }
                else
                {
                    shouldflip = false;
                }
            }
            else
            {
                shouldflip = false;
            }

            // The four literal true arguments are passed regardless of settings; only effects,
            // motion detection, chroma key and the flip flag vary.
            this.videoEffects.SetEnabled(this.Video_Effects_Enabled, this.MotionDetection_Enabled, this.ChromaKey_Enabled, true, true, true, true, shouldflip);
            this.videoEffects.OnBufferEvent24 += new EventHandler<VideoFrameBufferEventArgs2>(this.HandleVideoFrameBitmap);

            // OnBufferEvent24 is hooked in every case, whereas OnBufferEvent32 is hooked only for
            // the WPF renderer or when OpenCL is enabled.
            if ((this.Video_Renderer == VFVideoRenderer.WPF) || this.OpenCL_Enabled)
            {
                this.videoEffects.OnBufferEvent32 += new EventHandler<VideoFrameBufferEventArgs2>(this.HandleVideoFrameBuffer);
            }

            this.videoEffects.MotionAppHandle = IntPtr.Zero;
            // The motion properties are all copied before Motion_Update, so that call sees the
            // final values.
            this.videoEffects.MotionEnabled = this.MotionDetection_Enabled;

            this.videoEffects.MotionRed = this.MotionDetection_Compare_Red;
            this.videoEffects.MotionGreen = this.MotionDetection_Compare_Green;
            this.videoEffects.MotionBlue = this.MotionDetection_Compare_Blue;
            this.videoEffects.MotionGrayscale = this.MotionDetection_Compare_Greyscale;

            this.videoEffects.MotionCHLEnabled = this.MotionDetection_Highlight_Enabled;
            this.videoEffects.MotionCHLColor = this.MotionDetection_Highlight_Color;
            this.videoEffects.MotionCHLThreshold = this.MotionDetection_Highlight_Threshold;

            this.videoEffects.MotionMatrixWidth = this.MotionDetection_Matrix_Width;
            this.videoEffects.MotionMatrixHeight = this.MotionDetection_Matrix_Height;

            this.videoEffects.MotionFrameInterval = this.MotionDetection_FrameInterval;
            this.videoEffects.MotionDrop = this.MotionDetection_DropFrames_Enabled;
            this.videoEffects.MotionDropThreshold = this.MotionDetection_DropFrames_Threshold;

            this.videoEffects.OnMotionEvent -= this.HandleMotionEvent;
            this.videoEffects.OnMotionEvent += new EventHandler<MotionDetectionInternalEventArgs>(this.HandleMotionEvent);
            this.videoEffects.Motion_Update();

            // The chroma key values and image file name are set before ApplyParameters, which runs
            // last so every property above is in place when the filter is updated.
            this.videoEffects.ChromaContrastHigh = this.chromaKeyContrastHigh;
            this.videoEffects.ChromaContrastLow = this.chromaKeyContrastLow;
            this.videoEffects.ChromaKeyColor = this.chromaKeyColor;

            this.videoEffects.ChromaKeyImageFilename = this.ChromaKey_ImageFilename;

            this.videoEffects.ApplyParameters();
        }

        /// <summary>
        /// Re-raises the filter's motion level as a public event with this instance as sender;
        /// nothing happens when no handler is attached.
        /// </summary>
        private void HandleMotionEvent(object sender, MotionDetectionInternalEventArgs e)
        {
            this.motionDetectedHandler?.Invoke(this, new MotionDetectionEventArgs(e.Level));
        }

        private void AddVideoEffect(global::VisioForge.MediaFramework.VisioForge.IVFEffects45 effects, global::VisioForge.MediaFramework.VisioForge.VFVideoEffect.Settings settings)
        {
            // An effect the filter refuses (e.g. a logo file it cannot read) is reported as the
            // live setters report it, and the other effects and the start go on.
            try
            {
                effects.effect += settings;
            }
            catch (Exception ex)
            {
                // Outside Debug_Mode the exception is swallowed silently; in Debug_Mode only its
                // message is reported.
                if (Debug_Mode)
                {
                    RaiseOnError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Adds the 3rd party DirectShow filters to the graph, one for each device name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddThirdPartyFilter()
        {
            // For each requested name, filterDevices is scanned for the first device whose trimmed
            // name equals the trimmed request. Every path after a match ends in break, so at most
            // one filter is added per name, and a name with no match adds nothing and raises no
            // error.
            for (int i = 0; i < videoFilterNames.Count; i++)
            {
                DsDevice[] devices = filterDevices;

                for (int j = 0; j < devices.Length; j++)
                {
                    DsDevice device = devices[j];

                    if (device.Name.Trim() != videoFilterNames[i].Trim())
                    {
                        continue;
                    }

                    IBaseFilter filter;
                    // The filter is added by moniker under a display name built from resource
                    // text, a fixed GUID string and the requested name.
                    this.filterGraph.AddSourceFilterForMoniker(device.Mon, null, Resources.Resources.Filter__ + "{05AAF398-8C39-4ba0-A247-155E6BA68D3F}" + Resources.Resources.___ + videoFilterNames[i], out filter);

                    if (filter == null)
                    {
                        RaiseOnError(Resources.Resources.Unable_to_add_3rd_party_DirectShow_filter);
                        break;
                    }

                    // Only the filter's first input pin is tried; a filter without one raises an
                    // error and is left in the graph unconnected.
                    IPin inputPin = DirectShowLib.DsFindPin.ByDirection(filter, PinDirection.Input, 0);

                    if (inputPin == null)
                    {
                        RaiseOnError(Resources.Resources.Unable_to_get_3rd_party_DirectShow_filter_input_pin);
                        break;
                    }

                    // On success (hr 0), the new filter's first output pin becomes capturePin, so
                    // the next name in the list is chained after this one.
                    int hr = this.filterGraph.Connect(this.capturePin, inputPin);

                    if (hr == 0)
                    {
                        DSHelper.ReleaseCOM(this.capturePin);
                        this.capturePin = null;

                        DSHelper.ReleaseCOM(inputPin);

                        this.capturePin = DirectShowLib.DsFindPin.ByDirection(filter, PinDirection.Output, 0);

                        // A filter with no output pin leaves capturePin null after the error is
                        // raised, so later stages receive no pin to connect to.
                        if (this.capturePin == null)
                        {
                            RaiseOnError(Resources.Resources.Unable_to_get_3rd_party_DirectShow_filter_output_pin);
                        }
                    }
                    else
                    {
                        // On a failed connection capturePin is kept, so the chain continues past
                        // this filter as if it had not been added.
                        RaiseOnError(Resources.Resources.Unable_to_connect_3rd_party_DirectShow_filter);
                        DSHelper.ReleaseCOM(inputPin);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Creates the WMV encoder and connects the audio input.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConfigureWmvEncoder()
        {
            // Any previous encoder is stopped and disposed first, and exceptions from that
            // teardown are ignored so that a new encoder is still created.
            try
            {
                if (wmvEncoder != null)
                {
                    wmvEncoder.Stop();
                    wmvEncoder.Dispose();
                    wmvEncoder = null;
                }
            }
            catch
            {
            }

            this.wmvEncoder = new DSWMVEncoder();
            this.wmvEncoder.Filename = Output_Filename;

            this.wmvEncoder.WMV_Custom_Audio_Codec = this.WMV_Custom_Audio_Codec;
            this.wmvEncoder.WMV_Custom_Audio_Format = this.WMV_Custom_Audio_Format;
            this.wmvEncoder.WMV_Custom_Audio_Mode = this.WMV_Custom_Audio_Mode;
            this.wmvEncoder.WMV_Custom_Audio_PeakBitrate = this.WMV_Custom_Audio_PeakBitrate;
            this.wmvEncoder.WMV_Custom_Audio_PeakBufferSize = this.WMV_Custom_Audio_PeakBufferSize;
            this.wmvEncoder.WMV_Custom_Audio_rfc1766langid = this.WMV_Custom_Audio_LanguageID;
            this.wmvEncoder.WMV_Custom_Audio_StreamPresent = this.WMV_Custom_Audio_StreamPresent;
            this.wmvEncoder.WMV_Custom_Profile_Description = this.WMV_Custom_Profile_Description;
            this.wmvEncoder.WMV_Custom_Profile_Language = this.WMV_Custom_Profile_Language;
            this.wmvEncoder.WMV_Custom_Profile_Name = this.WMV_Custom_Profile_Name;
            this.wmvEncoder.WMV_External_Profile_File_Name = this.WMV_External_Profile_File_Name;
            this.wmvEncoder.WMV_Internal_Profile_Name = this.WMV_Internal_Profile_Name;
            this.wmvEncoder.WMV_Mode = this.WMV_Mode;
            this.wmvEncoder.WMV_V8_Profile_Name = this.WMV_V8_Profile_Name;

            this.wmvEncoder.WMVProfile = this.wmvCustomProfile;
            this.wmvEncoder.WMVInternalProfilesData = this.ProfileDescriptions;
            this.wmvEncoder.WMVInternalProfilesNames = this.ProfileNames;
            this.wmvEncoder.WMV8Profiles = this.WmvProfiles;

            // Multiplexing is enabled only when there is an audio pin and audio recording is
            // requested, e.g. Audio_RecordAudio true with a null audioInPin gives false.
            this.wmvEncoder.MultiMux = (this.audioInPin != null) && this.Audio_RecordAudio;
            this.wmvEncoder.MotionJpeg = false;

            this.wmvEncoder.OnError += this.errorHandler;

            // If Init on audioGraph fails, audioInPin is neither connected nor released and keeps
            // its reference.
            if (!this.wmvEncoder.Init(this.audioGraph))
            {
                return;
            }

            this.wmvEncoder.ApplyParameters();
            this.wmvEncoder.ConnectAudioIn(this.audioGraph, this.audioInPin);

            // Once the pin has been handed to ConnectAudioIn, the field's reference is released
            // and cleared, so later code sees a null audioInPin.
            DSHelper.ReleaseCOM(this.audioInPin);
            this.audioInPin = null;
        }
    }

    #endregion
}
