using System;
using System.Drawing;
using System.Drawing.Imaging;

using DirectShowLib;

using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Availability of all VFDVCommand commands.

        /// <summary>
        /// Get current DV (or HDV) video capture device mode
        /// </summary>
        /// <returns>Mode</returns>
        public VFDVCommand DV_GetMode()
        {
            ExtTransportModes mode = 0;

            if (captureSource == null || extTransport == null)
            {
                return VFDVCommand.Stop;
            }

            extTransport.get_Mode(out mode);

            switch (mode)
            {
                case ExtTransportModes.ETM_PLAY:
                    return VFDVCommand.Play;

                case ExtTransportModes.ETM_STOP:
                    return VFDVCommand.Stop;

                case ExtTransportModes.ETM_FREEZE:
                    return VFDVCommand.Pause;

                case ExtTransportModes.ETM_REW:
                    return VFDVCommand.Rew;

                case ExtTransportModes.ETM_FF:
                    return VFDVCommand.FastForward;

                case ExtTransportModes.ETM_STEP_FWD:
                    return VFDVCommand.StepFw;

                case ExtTransportModes.ETM_STEP_REV:
                    return VFDVCommand.StepRev;

                case ExtTransportModes.ETM_PLAY_FASTEST_FWD:
                    return VFDVCommand.PlayFastestFwd;

                case ExtTransportModes.ETM_PLAY_SLOWEST_FWD:
                    return VFDVCommand.PlaySlowestFwd;

                case ExtTransportModes.ETM_PLAY_FASTEST_REV:
                    return VFDVCommand.PlayFastestRev;

                case ExtTransportModes.ETM_PLAY_SLOWEST_REV:
                    return VFDVCommand.PlaySlowestRev;

                case ExtTransportModes.ETM_RECORD:
                    return VFDVCommand.Record;

                case ExtTransportModes.ETM_RECORD_FREEZE:
                    return VFDVCommand.RecordPause;

                case ExtTransportModes.ETM_PLAY_SLOW_FWD_6:
                    return VFDVCommand.PlaySlowFwd6;

                case ExtTransportModes.ETM_PLAY_SLOW_FWD_5:
                    return VFDVCommand.PlaySlowFwd5;

                case ExtTransportModes.ETM_PLAY_SLOW_FWD_4:
                    return VFDVCommand.PlaySlowFwd4;

                case ExtTransportModes.ETM_PLAY_SLOW_FWD_3:
                    return VFDVCommand.PlaySlowFwd3;

                case ExtTransportModes.ETM_PLAY_SLOW_FWD_2:
                    return VFDVCommand.PlaySlowFwd2;

                case ExtTransportModes.ETM_PLAY_SLOW_FWD_1:
                    return VFDVCommand.PlaySlowFwd1;

                case ExtTransportModes.ETM_PLAY_FAST_FWD_1:
                    return VFDVCommand.PlayFastFwd1;

                case ExtTransportModes.ETM_PLAY_FAST_FWD_2:
                    return VFDVCommand.PlayFastFwd2;

                case ExtTransportModes.ETM_PLAY_FAST_FWD_3:
                    return VFDVCommand.PlayFastFwd3;

                case ExtTransportModes.ETM_PLAY_FAST_FWD_4:
                    return VFDVCommand.PlayFastFwd4;

                case ExtTransportModes.ETM_PLAY_FAST_FWD_5:
                    return VFDVCommand.PlayFastFwd5;

                case ExtTransportModes.ETM_PLAY_FAST_FWD_6:
                    return VFDVCommand.PlayFastFwd6;

                case ExtTransportModes.ETM_PLAY_SLOW_REV_6:
                    return VFDVCommand.PlaySlowRev6;

                case ExtTransportModes.ETM_PLAY_SLOW_REV_5:
                    return VFDVCommand.PlaySlowRev5;

                case ExtTransportModes.ETM_PLAY_SLOW_REV_4:
                    return VFDVCommand.PlaySlowRev4;

                case ExtTransportModes.ETM_PLAY_SLOW_REV_3:
                    return VFDVCommand.PlaySlowRev3;

                case ExtTransportModes.ETM_PLAY_SLOW_REV_2:
                    return VFDVCommand.PlaySlowRev2;

                case ExtTransportModes.ETM_PLAY_SLOW_REV_1:
                    return VFDVCommand.PlaySlowRev1;

                case ExtTransportModes.ETM_PLAY_FAST_REV_1:
                    return VFDVCommand.PlayFastRev1;

                case ExtTransportModes.ETM_PLAY_FAST_REV_2:
                    return VFDVCommand.PlayFastRev2;

                case ExtTransportModes.ETM_PLAY_FAST_REV_3:
                    return VFDVCommand.PlayFastRev3;

                case ExtTransportModes.ETM_PLAY_FAST_REV_4:
                    return VFDVCommand.PlayFastRev4;

                case ExtTransportModes.ETM_PLAY_FAST_REV_5:
                    return VFDVCommand.PlayFastRev5;

                case ExtTransportModes.ETM_PLAY_FAST_REV_6:
                    return VFDVCommand.PlayFastRev6;

                case ExtTransportModes.ETM_REV_PLAY:
                    return VFDVCommand.Reverse;

                case ExtTransportModes.ETM_REVERSE_FREEZE:
                    return VFDVCommand.ReverseFreeze;

                default:
                    return VFDVCommand.Stop;
            }        
        }

        /// <summary>
        /// Send specified DV (or HDV) command to video capture device
        /// </summary>
        /// <param name="command">Command</param>
        /// <returns>True if successful</returns>
        public bool DV_SendCommand(VFDVCommand command)
        {
            ExtTransportModes map = ExtTransportModes.ETM_PLAY;

            if (captureSource == null)
            {
                return false;
            }

            if (extTransport == null)
            {
                return false;
            }

            switch (command)
            {
                case VFDVCommand.Play:
                    map = ExtTransportModes.ETM_PLAY;
                    break;

                case VFDVCommand.Stop:
                    map = ExtTransportModes.ETM_STOP;
                    break;

                case VFDVCommand.Pause:
                    map = ExtTransportModes.ETM_FREEZE;
                    break;

                case VFDVCommand.Rew:
                    map = ExtTransportModes.ETM_REW;
                    break;

                case VFDVCommand.FastForward:
                    map = ExtTransportModes.ETM_FF;
                    break;

                case VFDVCommand.StepFw:
                    map = ExtTransportModes.ETM_STEP_FWD;
                    break;

                case VFDVCommand.StepRev:
                    map = ExtTransportModes.ETM_STEP_REV;
                    break;

                case VFDVCommand.PlayFastestFwd:
                    map = ExtTransportModes.ETM_PLAY_FASTEST_FWD;
                    break;

                case VFDVCommand.PlaySlowestFwd:
                    map = ExtTransportModes.ETM_PLAY_SLOWEST_FWD;
                    break;

                case VFDVCommand.PlayFastestRev:
                    map = ExtTransportModes.ETM_PLAY_FASTEST_REV;
                    break;

                case VFDVCommand.PlaySlowestRev:
                    map = ExtTransportModes.ETM_PLAY_SLOWEST_REV;
                    break;

                case VFDVCommand.Record:
                    map = ExtTransportModes.ETM_RECORD;
                    break;

                case VFDVCommand.RecordPause:
                    map = ExtTransportModes.ETM_RECORD_FREEZE;
                    break;

                case VFDVCommand.PlaySlowFwd6:
                    map = ExtTransportModes.ETM_PLAY_SLOW_FWD_6;
                    break;

                case VFDVCommand.PlaySlowFwd5:
                    map = ExtTransportModes.ETM_PLAY_SLOW_FWD_5;
                    break;

                case VFDVCommand.PlaySlowFwd4:
                    map = ExtTransportModes.ETM_PLAY_SLOW_FWD_4;
                    break;

                case VFDVCommand.PlaySlowFwd3:
                    map = ExtTransportModes.ETM_PLAY_SLOW_FWD_3;
                    break;

                case VFDVCommand.PlaySlowFwd2:
                    map = ExtTransportModes.ETM_PLAY_SLOW_FWD_2;
                    break;

                case VFDVCommand.PlaySlowFwd1:
                    map = ExtTransportModes.ETM_PLAY_SLOW_FWD_1;
                    break;

                case VFDVCommand.PlayFastFwd1:
                    map = ExtTransportModes.ETM_PLAY_FAST_FWD_1;
                    break;

                case VFDVCommand.PlayFastFwd2:
                    map = ExtTransportModes.ETM_PLAY_FAST_FWD_2;
                    break;

                case VFDVCommand.PlayFastFwd3:
                    map = ExtTransportModes.ETM_PLAY_FAST_FWD_3;
                    break;

                case VFDVCommand.PlayFastFwd4:
                    map = ExtTransportModes.ETM_PLAY_FAST_FWD_4;
                    break;

                case VFDVCommand.PlayFastFwd5:
                    map = ExtTransportModes.ETM_PLAY_FAST_FWD_5;
                    break;

                case VFDVCommand.PlayFastFwd6:
                    map = ExtTransportModes.ETM_PLAY_FAST_FWD_6;
                    break;

                case VFDVCommand.PlaySlowRev6:
                    map = ExtTransportModes.ETM_PLAY_SLOW_REV_6;
                    break;

                case VFDVCommand.PlaySlowRev5:
                    map = ExtTransportModes.ETM_PLAY_SLOW_REV_5;
                    break;

                case VFDVCommand.PlaySlowRev4:
                    map = ExtTransportModes.ETM_PLAY_SLOW_REV_4;
                    break;

                case VFDVCommand.PlaySlowRev3:
                    map = ExtTransportModes.ETM_PLAY_SLOW_REV_3;
                    break;

                case VFDVCommand.PlaySlowRev2:
                    map = ExtTransportModes.ETM_PLAY_SLOW_REV_2;
                    break;

                case VFDVCommand.PlaySlowRev1:
                    map = ExtTransportModes.ETM_PLAY_SLOW_REV_1;
                    break;

                case VFDVCommand.PlayFastRev1:
                    map = ExtTransportModes.ETM_PLAY_FAST_REV_1;
                    break;

                case VFDVCommand.PlayFastRev2:
                    map = ExtTransportModes.ETM_PLAY_FAST_REV_2;
                    break;

                case VFDVCommand.PlayFastRev3:
                    map = ExtTransportModes.ETM_PLAY_FAST_REV_3;
                    break;

                case VFDVCommand.PlayFastRev4:
                    map = ExtTransportModes.ETM_PLAY_FAST_REV_4;
                    break;

                case VFDVCommand.PlayFastRev5:
                    map = ExtTransportModes.ETM_PLAY_FAST_REV_5;
                    break;

                case VFDVCommand.PlayFastRev6:
                    map = ExtTransportModes.ETM_PLAY_FAST_REV_6;
                    break;

                case VFDVCommand.Reverse:
                    map = ExtTransportModes.ETM_REV_PLAY;
                    break;

                case VFDVCommand.ReverseFreeze:
                    map = ExtTransportModes.ETM_REVERSE_FREEZE;
                    break;
            }

            int hr = extTransport.put_Mode(map);
            if (hr == 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Extra filters

        /// <summary> 
        /// Gets a value indicating whether filter exists. 
        /// </summary> 
        /// <returns>
        /// true if exists, false if not exists.
        /// </returns>
        public bool Filter_Exists_Matroska_Muxer()
        {
            return Filter_Supported(filterDevices, "Matroska Muxer");
        }

        private static bool Filter_Supported(DsDevice[] devices, string name)
        {
            if (devices == null)
            {
                return false;
            }

            foreach (DsDevice device in devices)
            {
                if (device.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary> 
        /// Gets a value indicating whether filter supported. 
        /// </summary> 
        /// <returns>
        /// true if supported, false if not supported.
        /// </returns>
        public static bool Filter_Supported_EVR()
        {
            Guid clsid = new Guid("{FA10746C-9B63-4b6c-BC49-FC300EA5F256}");
            bool res = false;
            IFilterGraph2 graph = null;

            try
            {
                graph = (IFilterGraph2)new FilterGraph();
                IBaseFilter filter = FilterGraphTools.AddFilterFromClsid(graph, clsid, "VideoFXEVR");

                if (filter != null)
                {
                    res = true;
                    DSHelper.ReleaseCOM(filter);
                }

                // cleanup
                DSHelper.ReleaseCOM(graph);
            }
            catch
            {
                res = false;
                DSHelper.ReleaseCOM(graph);
            }

            return res;
        }

        /// <summary> 
        /// Gets a value indicating whether filter supported. 
        /// </summary> 
        /// <returns>
        /// true if supported, false if not supported.
        /// </returns>
        public static bool Filter_Supported_VMR9()
        {
            Guid clsid = new Guid(Video_Renderers.VMR9_Clsid);
            bool res = false;
            IFilterGraph2 graph = null;

            try
            {
                graph = (IFilterGraph2)new FilterGraph();
                IBaseFilter filter = FilterGraphTools.AddFilterFromClsid(graph, clsid, "Video Mixing Renderer 9");

                if (filter != null)
                {
                    res = true;
                    DSHelper.ReleaseCOM(filter);
                }

                // cleanup
                DSHelper.ReleaseCOM(graph);
            }
            catch
            {
                DSHelper.ReleaseCOM(graph);
                return false;
            }

            return res;
        }
        #endregion

        #region Frame engine
        /// <summary>
        /// Get current video frame
        /// </summary>
        /// <returns>Video frame as Bitmap</returns>
        public Bitmap Frame_GetCurrent()
        {
            Bitmap bmp = null;

            try
            {
                if (currentFrame != null && 
                    (currentFrame.PixelFormat != framePixelFormat
                    || currentFrame.Width != frameWidth || currentFrame.Height != frameHeight))
                {
                    currentFrame.Dispose();
                    currentFrame = null;
                }

                if (currentFrame == null)
                {
                    currentFrame = new Bitmap(frameWidth, frameHeight, framePixelFormat);
                }
            
                ImageHelper.ByteArrayToBitmap(frameBuffer, frameWidth, frameHeight, framePixelFormat, ref currentFrame);

                // The caller gets a copy of its own, so a later frame or size change does not
                // overwrite or dispose the bitmap it holds.
                bmp = (Bitmap)currentFrame.Clone();
            }
            catch
            {     
            }

            return bmp;
        }

        /// <summary>
        /// Copy current frame as Bitmap object to clipboard (if Bitmap is available).
        /// </summary>
        public void Frame_CopyToClipboard()
        {
#if !UWP // Clipboard is not supported in UWP
            try
            {
                if (currentFrame != null)
                {
                    if (currentFrame.PixelFormat != framePixelFormat
                        || currentFrame.Width != frameWidth
                        || currentFrame.Height != frameHeight)
                    {
                        currentFrame.Dispose();
                        currentFrame = null;
                    }
                }

                if (currentFrame == null)
                {
                    currentFrame = new Bitmap(frameWidth, frameHeight, framePixelFormat);
                }

                ImageHelper.ByteArrayToBitmap(frameBuffer, frameWidth, frameHeight, framePixelFormat, ref currentFrame);

                System.Windows.Forms.Clipboard.SetImage(currentFrame);
            }
            catch (Exception ex)
            {
                RaiseOnError(ex.Message);
            }
#endif
        }

        /// <summary>
        /// Get current video frame as array of bytes.
        /// </summary>
        /// <returns>Video frame (or null if no frame is available)</returns>
        public byte[] Frame_GetCurrentAsBuffer()
        {
            byte[] res = null;

            try
            {
                res = frameBuffer;
            }
            catch { }

            return res;
        }
        #endregion
    }
}
