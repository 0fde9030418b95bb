using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Forms;
using DirectShowLib;
using MediaFoundation;
using MediaFoundation.EVR;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Represents extension of main video capture.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Clears OSD layers.
        /// </summary>
        public void OSD_Layers_Clear()
        {
            // The layer list is emptied before the renderer is touched, so the layers are gone
            // even if disabling the renderer bitmap fails.
            osdLayers.Clear();

            try
            {
                if (Video_Renderer == VFVideoRenderer.VMR_9_Windowed)
                {
                    // Disabling the VMR-9 alpha bitmap removes the overlay image from the window;
                    // the other fields are filled only because the structure is passed whole.
                    VMR9AlphaBitmap AlphaBmp = new VMR9AlphaBitmap
                        {
                            dwFlags = VMR9AlphaBitmapFlags.Disable,
                            hdc = IntPtr.Zero,
                            pDDS = null,
                            clrSrcKey = Color.Black.ToArgb(),
                            fAlpha = 1.0f,
                            rSrc = new DsRect(new Rectangle(0, 0, 0, 0))
                        };

                    // The destination rectangle uses normalized coordinates, where 0..1 covers the
                    // whole video window.
                    AlphaBmp.rDest.left = 0.0f;
                    AlphaBmp.rDest.top = 0.0f;
                    AlphaBmp.rDest.right = 1.0f;
                    AlphaBmp.rDest.bottom = 1.0f;

                    var m_Mixer = dsMainScreen.dsVideoRenderer as IVMRMixerBitmap9;

                    if (m_Mixer == null)
                    {
                        RaiseOnError(Resources.Resources.Unable_to_get_VMR_9_Mixer_Bitmap_interface);
                        return;
                    }

                    int hr = m_Mixer.SetAlphaBitmap(ref AlphaBmp);
                    if (hr != 0)
                    {
                        RaiseOnError(DsError.GetErrorText(hr));
                    }
                }
                else if (Video_Renderer == VFVideoRenderer.EnhancedVideoRenderer_Windowed)
                {
                    // For EVR a direct cast is used, so a missing interface throws and is
                    // swallowed by the catch below.
                    var m_Mixer = (IMFVideoMixerBitmap)dsMainScreen.dsMFMixerBitmap;

                    int hr = m_Mixer.ClearAlphaBitmap();
                    if (hr != 0)
                    {
                        RaiseOnError(DsError.GetErrorText(hr));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates OSD layer.
        /// </summary>
        /// <param name="left">The left position.</param>
        /// <param name="top">The top position.</param>
        /// <param name="width">The width of layer.</param>
        /// <param name="height">The height of layer.</param>
        /// <returns>True if success; otherwise False is returned.</returns>
        public bool OSD_Layers_Create(Int32 left, Int32 top, Int32 width, Int32 height)
        {
            try
            {
                // The constructor already receives the size; Width and Height are set again below.
                VFOSDLayer layer = new VFOSDLayer(width, height) { Left = left, Top = top };

                layer.Width = width;
                layer.Height = height;

                // The new layer's id is its index, which is Count - 1 after this Add. The method
                // returns only a bool, so the caller has to track the index.
                osdLayers.Add(layer);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes OSD layer.
        /// </summary>
        /// <param name="id">The uniqued layer id (returns by the <see cref="VisioForge.VideoCapture.VideoCaptureSlave.OSD_Layers_Create"/> function).</param>
        /// <returns>True if success; otherwise False is returned.</returns>
        public bool OSD_Layers_Delete(Int32 id)
        {
            try
            {
                // Ids are list indexes, so deleting a layer shifts every later layer's id down by
                // one.
                osdLayers.RemoveAt(id);

                try
                {
                    // The overlay is removed from the renderer entirely, not only the deleted
                    // layer; the remaining layers stay in the list.
                    if (Video_Renderer == VFVideoRenderer.VMR_9_Windowed)
                    {
                        VMR9AlphaBitmap AlphaBmp = new VMR9AlphaBitmap
                            {
                                dwFlags = VMR9AlphaBitmapFlags.Disable,
                                hdc = IntPtr.Zero,
                                pDDS = null,
                                clrSrcKey = Color.White.ToArgb(),
                                fAlpha = 1.0f,
                                rSrc = new DsRect(new Rectangle(0, 0, 0, 0))
                            };

                        AlphaBmp.rDest.left = 0.0f;
                        AlphaBmp.rDest.top = 0.0f;
                        AlphaBmp.rDest.right = 1.0f;
                        AlphaBmp.rDest.bottom = 1.0f;

                        var m_Mixer = dsMainScreen.dsVideoRenderer as IVMRMixerBitmap9;

                        if (m_Mixer == null)
                        {
                            RaiseOnError(Resources.Resources.Unable_to_get_VMR_9_Mixer_Bitmap_interface);
                        }
                        else
                        {
                            int hr = m_Mixer.SetAlphaBitmap(ref AlphaBmp);
                            if (hr != 0)
                            {
                                RaiseOnError(DsError.GetErrorText(hr));
                            }
                        }
                    }
                    else if (Video_Renderer == VFVideoRenderer.EnhancedVideoRenderer_Windowed)
                    {
                        var m_Mixer = (IMFVideoMixerBitmap)dsMainScreen.dsMFMixerBitmap;

                        m_Mixer.ClearAlphaBitmap();
                    }
                }
                catch
                {
                }

                // The method reports success once the layer is removed, even if clearing the
                // renderer overlay failed.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Draws image to layer.
        /// </summary>
        /// <param name="id">The uniqued layer id (returns by the <see cref="VisioForge.VideoCapture.VideoCaptureSlave.OSD_Layers_Create"/> function).</param>
        /// <param name="filename">The name of the image file.</param>
        /// <param name="left">The horizontal position at which to draw the image.</param>
        /// <param name="top">The vertical position at which to draw the image.</param>
        /// <param name="useColorKey">use color key if true</param>
        /// <param name="colorKey">color key to be used if "useColorKey" is true</param>
        /// <returns>True if success; otherwise False is returned.</returns>
        public bool OSD_Layers_Draw_ImageFromFile(int id, string filename, int left, int top, bool useColorKey, Color colorKey)
        {
            // Zero source and destination sizes tell DrawImageToLayer to draw the whole image at its own
            // size.
            return DrawImageToLayer(id, filename, 0, 0, 0, 0, left, top, 0, 0, useColorKey, colorKey);
        }

        /// <summary>
        /// Draws image to layer. Extended version.
        /// </summary>
        /// <param name="id">The uniqued layer id (returns by the <see cref="VisioForge.VideoCapture.VideoCaptureSlave.OSD_Layers_Create"/> function).</param>
        /// <param name="filename">The name of the image file.</param>
        /// <param name="srcLeft">The srcLeft.</param>
        /// <param name="srcTop">The srcTop.</param>
        /// <param name="srcWidth">Width of the source.</param>
        /// <param name="srcHeight">Height of the source.</param>
        /// <param name="destLeft">The destLeft.</param>
        /// <param name="destTop">The destTop.</param>
        /// <param name="destWidth">Width of the dest.</param>
        /// <param name="destHeight">Height of the dest.</param>
        /// <param name="useColorKey">use color key if true</param>
        /// <param name="colorKey">color key to be used if "useColorKey" is true</param>
        /// <returns>True if success; otherwise False is returned.</returns>
        public bool OSD_Layers_Draw_ImageFromFileEx(int id, string filename, int srcLeft, int srcTop, int srcWidth, int srcHeight, int destLeft, int destTop, int destWidth, int destHeight, bool useColorKey, Color colorKey)
        {
            return DrawImageToLayer(id, filename, srcLeft, srcTop, srcWidth, srcHeight, destLeft, destTop, destWidth, destHeight, useColorKey, colorKey);
        }

        private bool DrawImageToLayer(int id, string filename, int srcLeft, int srcTop, int srcWidth, int srcHeight, int destLeft, int destTop, int destWidth, int destHeight, bool useColorKey, Color colorKey)
        {
            Rectangle r;
            try
            {
                Bitmap im = new Bitmap(filename);

                ImageAttributes ia = new ImageAttributes();
                bool drawn = true;

                // Any failure while drawing, such as an invalid id, makes the method return false,
                // as does a file that cannot be loaded.
                try
                {
                    VFOSDLayer layer = osdLayers[id];

                    r = new Rectangle();
                    r.X = destLeft;
                    r.Y = destTop;

                    // Only destWidth is tested. A zero width means natural size, and destHeight is
                    // then ignored.
                    if (destWidth == 0)
                    {
                        r.Width = im.Width;
                        r.Height = im.Height;
                    }
                    else
                    {
                        r.Width = destWidth;
                        r.Height = destHeight;
                    }

                    if (useColorKey)
                    {
                        ia.SetColorKey(colorKey, colorKey, ColorAdjustType.Bitmap);
                    }
                    else
                    {
                        // Without a colour key, null attributes are passed to DrawImage so that no
                        // colour remapping is applied.
                        ia.Dispose();
                        ia = null;
                    }

                    // Only srcWidth is tested. A zero width draws the whole image, and the other
                    // source values are ignored.
                    if (srcWidth == 0)
                    {
                        layer.Graphics.DrawImage(im, r, 0, 0, im.Width, im.Height, GraphicsUnit.Pixel, ia);
                    }
                    else
                    {
                        layer.Graphics.DrawImage(im, r, srcLeft, srcTop, srcWidth, srcHeight, GraphicsUnit.Pixel, ia);
                    }
                }
                catch
                {
                    drawn = false;
                }

                im.Dispose();

                if (ia != null)
                {
                    ia.Dispose();
                }

                return drawn;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Draws text to layer.
        /// </summary>
        /// <param name="id">The uniqued layer id (returns by the <see cref="VisioForge.VideoCapture.VideoCaptureSlave.OSD_Layers_Create"/> function).</param>
        /// <param name="left">The X position of text.</param>
        /// <param name="top">The Y position of text.</param>
        /// <param name="text">The text which should be displayed.</param>
        /// <param name="font">Font properties.</param>
        /// <param name="color">The color of text.</param>
        /// <returns>True if success; otherwise False is returned.</returns>
        public bool OSD_Layers_Draw_Text(int id, int left, int top, string text, Font font, Color color)
        {
            try
            {
                VFOSDLayer layer = osdLayers[id];

                PointF pnt = new PointF(left, top);
                SolidBrush sb = new SolidBrush(color);
                layer.Graphics.DrawString(text, font, sb, pnt);
                sb.Dispose();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets bitmap of layer.
        /// </summary>
        /// <param name="id">The uniqued layer id (returns by the <see cref="VisioForge.VideoCapture.VideoCaptureSlave.OSD_Layers_Create"/> function).</param>
        /// <param name="bitmap">The bitmap.</param>
        /// <returns>True if success; otherwise False is returned.</returns>
        public bool OSD_Layers_GetBitmap(int id, out Bitmap bitmap)
        {
            bitmap = null;

            try
            {
                VFOSDLayer layer = osdLayers[id];
                // The layer's own bitmap is returned, not a copy; drawing on the layer later
                // changes what the caller holds.
                bitmap = layer.Bitmap;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sets transparency to layer.
        /// </summary>
        /// <param name="id">id The uniqued layer id (returns by the <see cref="VisioForge.VideoCapture.VideoCaptureSlave.OSD_Layers_Create"/> function).</param>
        /// <param name="value">The value.</param>
        /// <returns>True if success; otherwise False is returned.</returns>
        public bool OSD_Layers_SetTransparency(int id, byte value)
        {
            try
            {
                VFOSDLayer layer = osdLayers[id];

                // A byte is always within 0..255, so neither clamp branch can run; the value is
                // stored as given.
                if (value > 255)
                {
                    layer.Transparency = 255;
                    return true;
                }
                
                if (value < 0)
                {
                    layer.Transparency = 0;
                    return true;
                }
                
                layer.Transparency = value;
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfigurePip()
        {
            IAMCrossbar pCrossbar = null;

            try
            {
                // Only the first entry of pipDevices is ever used; extra entries are ignored.
                if (pipDevices.Count > 0)
                {
                    try
                    {
                        VFPIP pip = pipDevices[0];

                        pipSource = new DSPIPSource();

                        // If the PIP filter cannot be added to the graph, the method returns
                        // quietly and the capture pin is left untouched.
                        if (!pipSource.Init(filterGraph))
                        {
                            return;
                        }

                        pipSource.Reset();

                        // The public PIP_Mode values map to filter modes: Vertical_Bottom to
                        // Static, Horizontal_Left to Dynamic, and every other value to
                        // Transparent.
                        if (PIP_Mode == VFPIPMode.Vertical_Bottom)
                        {
                            pipSource.Mode = PIPMode.Static;
                        }
                        else if (PIP_Mode == VFPIPMode.Horizontal_Left)
                        {
                            pipSource.Mode = PIPMode.Dynamic;
                        }
                        else
                        {
                            pipSource.Mode = PIPMode.Transparent;
                        }

                        pipSource.ApplyMode();

                        // A failed connection returns without an error event, and capturePin still
                        // holds the original main pin.
                        int hr = pipSource.ConnectInput(filterGraph, capturePin);
                        if (hr != 0)
                        {
                            return;
                        }

                        // The main capture pin is now consumed by the PIP filter's first input, and
                        // the filter's output takes its place at once, so a failure below still
                        // leaves the main video for later graph building.
                        pipSource.GetOut(out capturePin);

                        pip.dsDevice.Name = pip.Name;

                        pip.dsDevice.DevicesProfiles = deviceProfiles;
                        pip.dsDevice.VideoCaptureMode = false;
                        pip.dsDevice.DirectStreamDV = false;
                        pip.dsDevice.DirectStreamMPEG = false;
                        pip.dsDevice.AudioDevice = String.Empty;
                        pip.dsDevice.DV_Decoder_Resolution = DV_Decoder_Video_Resolution;
                        pip.dsDevice.CrossbarVideoInput = String.Empty;

                        pip.dsDevice.MPEGAudioDecoder = MPEG_Audio_Decoder;
                        pip.dsDevice.MPEGVideoDecoder = MPEG_Video_Decoder;

                        // Init and Connect failures are reported but do not stop the method; it
                        // still tries to find an output pin below.
                        if (pip.dsDevice.Init(filterGraph, captureGraphBuilder, out pCrossbar))
                        {
                            if (pip.dsDevice.Connect(filterGraph))
                            {
                                pip.dsDevice.ApplyVideoFormat(pip.Format, pip.UseBestFormat, pip.FrameRate);
                            }
                            else
                            {
                                RaiseOnError("Unable to connect device.");
                            }
                        }
                        else
                        {
                            RaiseOnError("Init failed for in our code.");
                        }

                        // Crossbar routing is applied only when the device exposes a crossbar. A
                        // failure on one route skips the remaining routes.
                        if (pCrossbar != null)
                        {
                            pip.CrossbarConnections.Clear();
                            pip.CrossBar_Fill();

                            if (pip.CrossbarConnections.Count > 0)
                            {
                                try
                                {
                                    for (int k = 0; k < pip.CrossbarConnections.Count; k++)
                                    {
                                        pCrossbar.Route(pip.CrossbarConnections[k].OutputPin, pip.CrossbarConnections[k].InputPin);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                        // Some devices have no output pin cached after Connect, so it is looked up
                        // explicitly before giving up.
                        if (pip.dsDevice.dsVideoOutputPin == null)
                        {
                            pip.dsDevice.FindVideoOutputPin();
                        }

                        if (pip.dsDevice.dsVideoOutputPin == null)
                        {
                            RaiseOnError(Resources.Resources.Unable_to_find_PIP_video_out);
                            // The device is cleared so that a half-built PIP source is not left in
                            // the graph.
                            pip.dsDevice.Clear();
                            return;
                        }

                        // The PIP device feeds input 2 of the PIP filter; input 1 already holds
                        // the main capture pin connected above.
                        hr = pipSource.ConnectInput(filterGraph, 2, pip.dsDevice.dsVideoOutputPin);
                        if (hr != 0)
                        {
                            return;
                        }

                        // From here on the PIP filter's output replaces the main capture pin, so
                        // every downstream filter receives the combined picture.
                        DSHelper.ReleaseCOM(capturePin);
                        pipSource.GetOut(out capturePin);

                        // Only the mode mapped to PIPMode.Dynamic uses an explicit rectangle,
                        // alpha and flip; the other two modes size the output from the device
                        // frames.
                        if (PIP_Mode == VFPIPMode.Horizontal_Left)
                        {
                            pipSource.X = pipDevices[0].Left;
                            pipSource.Y = pipDevices[0].Top;
                            pipSource.Width = pipDevices[0].Width;
                            pipSource.Height = pipDevices[0].Height;

                            pipSource.UpdatePIPPosition();
                            pipSource.PIPLayerAlpha = PIP_Layer_Transparency;

                            pipSource.PIPLayerFlipX = PIP_Layer_FlipX;
                            pipSource.PIPLayerFlipY = PIP_Layer_FlipY;

                            pipSource.UpdatePIPLayer();
                        }
                        else if (PIP_Mode == VFPIPMode.Vertical_Bottom)
                        {
                            // In this mode the PIP picture is placed below the main one, so the
                            // reported input height grows by the PIP device's height, e.g. 480 +
                            // 480 = 960, while the width stays the same.
                            VideoInHeight += pipDevices[0].dsDevice.VideoInHeight;
                        }
                        else
                        {
                            // Every mode other than Horizontal_Left and Vertical_Bottom widens the
                            // reported input by the PIP device's width, e.g. 640 + 640 = 1280,
                            // with the height unchanged.
                            VideoInWidth += pipDevices[0].dsDevice.VideoInWidth;
                        }
                    }
                    catch (Exception exception)
                    {
                        RaiseOnError(exception.Message);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // The crossbar is released on every exit path, the early returns inside the inner
                // try and the swallowed exceptions included.
                DSHelper.ReleaseCOM(pCrossbar);
            }
        }
    }
}
