/*
 * Sets up the video screen before a graph runs. ApplyVideoSettings first clears any renderer left
 * on the shared dsMainScreen, then creates or reuses it and copies flip, size, window handle,
 * stretch, zoom and deinterlace settings onto it. Only then does it bind the screen to the graph.
 * The eight listed modes get Init_Lib and the display window; any other mode gets Init_None, and
 * only when a capture pin exists.
 */
using System;

using VisioForge.Types;
using VisioForge.MediaFramework.Classes;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        private void ApplyVideoSettings()
        {
            PrepareScreen();
            ApplyScreenSettings();

            // Any other mode with no capture pin leaves the screen configured but not bound to the
            // graph.
            if (Mode == VFVideoCaptureMode.VideoPreview || Mode == VFVideoCaptureMode.VideoCapture ||
                Mode == VFVideoCaptureMode.ScreenPreview || Mode == VFVideoCaptureMode.ScreenCapture ||
                Mode == VFVideoCaptureMode.IPPreview || Mode == VFVideoCaptureMode.IPCapture ||
                Mode == VFVideoCaptureMode.DecklinkSourcePreview || Mode == VFVideoCaptureMode.DecklinkSourceCapture)
            {
                dsMainScreen.Init_Lib(Video_Renderer);
                dsMainScreen.VideoInWidth = VideoInWidth;
                dsMainScreen.VideoInHeight = VideoInHeight;
                // The count of picture-in-picture devices is passed along with the window and
                // graph.
                dsMainScreen.SetWindow(displayControl, filterGraph, pipDevices.Count);

                if (Video_Renderer == Types.VFVideoRenderer.QuickTime)
                {
                    // Under the QuickTime renderer, the WPF property-change handler is raised
                    // after the window is bound.
                    if (wpfPropertiesChangedHandler != null)
                        wpfPropertiesChangedHandler(this, new EventArgs());
                }
            }
            else if (capturePin != null)
            {
                dsMainScreen.Init_None(filterGraph);
            }
        }

        /// <summary>
        /// Releases a renderer left from an earlier graph, so the screen is set up afresh.
        /// </summary>
        private void PrepareScreen()
        {
            if (dsMainScreen != null && dsMainScreen.Filter != null)
            {
                dsMainScreen.Clear();
            }
        }

        private void ApplyScreenSettings()
        {
            if (dsMainScreen == null)
            {
                // The screen is created only once and then reused. Because OnError is subscribed
                // only here, later calls add no duplicate handler.
                dsMainScreen = new DSScreen();
                dsMainScreen.OnError += errorHandler;
            }

            if (wpfFillParametersHandler != null)
                wpfFillParametersHandler(this, new EventArgs());

            dsMainScreen.SetScreenFlags(false);
            dsMainScreen.SetFlipXImage(Screen_Flip_Horizontal);
            dsMainScreen.FlipVertical = Screen_Flip_Vertical;

            // Without a display control, the screen gets zero size and a null window handle.
            if (displayControl == null)
            {
                dsMainScreen.Height = 0;
                dsMainScreen.Width = 0;
                dsMainScreen.ScreenHandle = System.IntPtr.Zero;
            }
            else
            {
                dsMainScreen.Height = displayControl.Height;
                dsMainScreen.Width = displayControl.Width;
                dsMainScreen.ScreenHandle = displayControl.Handle;
            }

            dsMainScreen.SetStretchMode(Screen_Stretch);

            dsMainScreen.ZoomValue = screenZoomRatio;
            dsMainScreen.ZoomShiftX = zoomShiftX;
            dsMainScreen.ZoomShiftY = zoomShiftY;

            dsMainScreen.DeinterlaceMode = Video_Renderer_Deinterlace_Mode;
            dsMainScreen.DeinterlaceUseDefault = Video_Renderer_Deinterlace_UseDefault;
        }
    }
}
