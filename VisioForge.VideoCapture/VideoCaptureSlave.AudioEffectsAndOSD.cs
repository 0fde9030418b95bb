/*
 * Applies per-filter audio effect settings and draws on-screen-display (OSD) overlay layers onto
 * the capture preview. Each audio method looks up a filter by index in audioEffects, returns early
 * when the index is at or past Filters_Count, writes one or more properties, and swallows any
 * exception, so a failed call leaves no trace. OSD_Init creates the Direct3D 9 object and a
 * windowed device tied to displayControl's handle. OSD_Layers_Apply uses that device, so it must
 * run after OSD_Init: it renders a layer's image into a bitmap the size of the control, copies the
 * bitmap into a system-memory surface, and passes that surface to the VMR9 or EVR mixer as an
 * alpha bitmap. OSD_Destroy releases both Direct3D objects and clears the fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

using DirectShowLib;
using DirectShowLib.DirectX;

using MediaFoundation.EVR;
using MediaFoundation.Misc;

using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    ///     Video capture slave engine.
    /// </summary>
    public sealed partial class VideoCaptureSlave : System.IDisposable
    {
        //--------------------------
        #region Audio effects: equalizer

        /// <summary>
        ///     Get equalizer band.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Audio_Effects_Equalizer_Band_Get(int id, int index)
        {
            // Stays 0 unless the band read succeeds, so callers get 0 for a bad id, for a thrown
            // exception and for a real band value of 0 alike.
            int res = 0;

            try
            {
                // Only an id at or above the filter count is turned away here. Any other failed
                // lookup or read throws into the catch below, which also returns 0.
                if (id >= audioEffects.Filters_Count())
                {
                    return 0;
                }

                res = audioEffects.Filters_Get(id).GetEqualizer_Band(index);
            }
            catch
            {
                return 0;
            }

            return res;
        }

        /// <summary>
        ///     Set equalizer band.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Equalizer_Band_Set(int id, int index, int value)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // The casts wrap silently instead of clamping: a value of 130 reaches the filter
                // as -126, and a negative index becomes a large ushort.
                audioEffects.Filters_Get(id).SetEqualizer_Band((ushort) index, (sbyte) value);
            }
            catch
            {
            }
        }

        /// <summary>
        ///     Get equalizer presets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> Audio_Effects_Equalizer_Presets()
        {
            // Unlike the other members, this one has no try/catch, so an exception raised while
            // reading the preset list reaches the caller. The caller gets whatever list object
            // audioEffects exposes.
            return audioEffects.EqualizerPresets;
        }

        /// <summary>
        ///     Set preset by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Equalizer_Preset_Set(int id, string name)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // The preset name goes to the filter unchecked. An unknown name is handled by the
                // filter or dropped by the empty catch.
                audioEffects.Filters_Get(id).SetEqualizer_Preset(name);
            }
            catch
            {
            }
        }
        #endregion

        //--------------------------
        #region Audio Effects
        /// <summary>
        /// Flanger effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Flanger(int id, float delay, float frequency, bool phaseInvert, bool separate)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // Each property write fetches the filter again. If one setter throws, the settings
                // already written stay applied and the rest are skipped, with no error reported.
                audioEffects.Filters_Get(id).Flanger_Delay = delay;

                audioEffects.Filters_Get(id).Flanger_Frequency = frequency;

                audioEffects.Filters_Get(id).Flanger_PhaseInverse = phaseInvert;

                audioEffects.Filters_Get(id).Flanger_Separate = separate;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the high-pass cutoff and the separate flag on filter id, with the same bounds check
        /// and silent failure as the other effect setters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_HighPass(int id, int cutOff, bool separate)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                audioEffects.Filters_Get(id).HighPass_CutOff = cutOff;

                audioEffects.Filters_Get(id).HighPass_Separate = separate;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pattern as the high-pass setter, applied to the low-pass cutoff and separate flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_LowPass(int id, int cutOff, bool separate)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                audioEffects.Filters_Get(id).LowPass_CutOff = cutOff;

                audioEffects.Filters_Get(id).LowPass_Separate = separate;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pattern, applied to the notch filter's cutoff and separate flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Notch(int id, int cutOff, bool separate)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                audioEffects.Filters_Get(id).Notch_CutOff = cutOff;

                audioEffects.Filters_Get(id).Notch_Separate = separate;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes frequency, gain, Q and the separate flag in that order. A throw partway through
        /// leaves only the earlier values set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_ParametricEQ(int id, float frequency, float gain, float q, bool separate)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                audioEffects.Filters_Get(id).ParametricEQ_Frequency = frequency;

                audioEffects.Filters_Get(id).ParametricEQ_Gain = gain;

                audioEffects.Filters_Get(id).ParametricEQ_Q = q;

                audioEffects.Filters_Get(id).ParametricEQ_Separate = separate;
            }
            catch
            {
            }
        }

        /// <summary>
        ///     Invert audio samples.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_PhaseInvert(int id, bool invert, bool separate)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // Inversion is switched through a method call, while the separate flag is set as a
                // property right after it.
                audioEffects.Filters_Get(id).PhaseInvert_Set(invert);

                audioEffects.Filters_Get(id).PhaseInvert_Separate = separate;
            }
            catch
            {
            }
        }

        /// <summary>
        ///     Phaser effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Phaser(int id, byte depth, byte dryWetRatio, byte feedback, float frequency,
            bool separate, byte stages, float startPhase)
        {
            // When this flag check is false, the call does nothing: no setting is written and no
            // error is raised.
            if (global::FeatureFlags.FeatureFlags.IsEnabled(16))
            {
                try
                {
                    if (id >= audioEffects.Filters_Count())
                    {
                        return;
                    }

                    // The seven phaser parameters are written one at a time in this order, so a
                    // failure on a later one leaves the earlier ones in effect.
                    audioEffects.Filters_Get(id).Phaser_Depth = depth;
                    audioEffects.Filters_Get(id).Phaser_DryWetRatio = dryWetRatio;
                    audioEffects.Filters_Get(id).Phaser_Feedback = feedback;
                    audioEffects.Filters_Get(id).Phaser_Frequency = frequency;
                    audioEffects.Filters_Get(id).Phaser_Separate = separate;
                    audioEffects.Filters_Get(id).Phaser_Stages = stages;
                    audioEffects.Filters_Get(id).Phaser_StartPhase = startPhase;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        ///     PitchScale effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_PitchScale(int id, VFFFTSize fftSize, int pitch, byte quality, bool separate)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // The FFT size is written before pitch, quality and the separate flag, and each
                // write is a separate property set on the same filter.
                audioEffects.Filters_Get(id).PitchScale_FFTSize = fftSize;

                audioEffects.Filters_Get(id).PitchScale_Pitch = pitch;

                audioEffects.Filters_Get(id).PitchScale_Quality = quality;

                audioEffects.Filters_Get(id).PitchScale_Separate = separate;
            }
            catch
            {
            }
        }

        /// <summary>
        ///     PitchShift effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_PitchShift(int id, int pitch)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // Only the pitch is set. This effect has no separate flag in this call.
                audioEffects.Filters_Get(id).PitchShift_Pitch = pitch;
            }
            catch
            {
            }
        }

        /// <summary>
        ///     Set audio channel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_SetCurrentChannel(int id, byte channel)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // Chooses which channel later per-channel settings on this filter apply to, as far
                // as the filter's SetCurrentChannel defines it.
                audioEffects.Filters_Get(id).SetCurrentChannel(channel);
            }
            catch
            {
            }
        }

        /// <summary>
        ///     Sound3D effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Sound3D(int id, int volume)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // Only the volume of the 3D sound effect is set here.
                audioEffects.Filters_Get(id).Sound3D_Volume = volume;
            }
            catch
            {
            }
        }

        /// <summary>
        ///     Tempo effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_Tempo(int id, int tempo)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // The tempo value goes to the filter as given, with no range check at this level.
                audioEffects.Filters_Get(id).Tempo_Tempo = tempo;
            }
            catch
            {
            }
        }

        /// <summary>
        ///     TrebleEnhancer effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_TrebleEnhancer(int id, int frequency, bool separate, int volume)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // Frequency, separate flag and volume are set in this order on the same filter.
                audioEffects.Filters_Get(id).TrebleEnhancer_Frequency = frequency;
                audioEffects.Filters_Get(id).TrebleEnhancer_Separate = separate;
                audioEffects.Filters_Get(id).TrebleEnhancer_Volume = volume;
            }
            catch
            {
            }
        }

        /// <summary>
        ///     TrueBass effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Audio_Effects_TrueBass(int id, int frequency, bool separate, int volume)
        {
            try
            {
                if (id >= audioEffects.Filters_Count())
                {
                    return;
                }

                // Same order as the treble enhancer: frequency, then separate flag, then volume.
                audioEffects.Filters_Get(id).TrueBass_Frequency = frequency;
                audioEffects.Filters_Get(id).TrueBass_Separate = separate;
                audioEffects.Filters_Get(id).TrueBass_Volume = volume;
            }
            catch
            {
            }
        }
        #endregion

        //--------------------------
        #region OSD layers

        /// <summary>
        ///     Destroy OSD.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Destroy()
        {
            try
            {
                // The Direct3D object is disposed before the device's COM reference is released.
                if (direct3D != null)
                {
                    direct3D.Dispose();
                }

                if (direct3DDevice != null)
                {
                    // The device is released through the COM helper rather than Dispose, because
                    // it is held as a raw IDirect3DDevice9 interface.
                    DSHelper.ReleaseCOM(direct3DDevice);
                }

                // The fields are cleared only after both releases succeed. A second call then
                // finds both null and returns true without doing anything.
                direct3D = null;
                direct3DDevice = null;
            }
            catch
            {
                // If a release throws, the fields keep their old references and false is returned.
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Init OSD.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Init()
        {
            object obj;

            var res = false;
            try
            {
                // If creation throws, the catch returns false. If it returns null, res stays false
                // and no device is made.
                direct3D = Direct3D.Direct3DCreate9(32);

                if (direct3D != null)
                {
                    // Returning here leaves direct3D assigned, so OSD_Destroy is the way to
                    // release it.
                    if (displayControl == null)
                    {
                        return false;
                    }

                    displayMode = default(D3DDISPLAYMODE);

                    // The back buffer takes the current desktop format of adapter 0, which lets a
                    // windowed device be created on that display.
                    direct3D.GetAdapterDisplayMode(0, out displayMode);

                    presentParameters = new D3DPRESENT_PARAMETERS
                    {
                        Windowed = true,
                        SwapEffect = D3DSWAPEFFECT.Discard,
                        BackBufferFormat = displayMode.Format,
                        hDeviceWindow = displayControl.Handle
                    };

                    // Creates a hardware (HAL) device on adapter 0 with software vertex
                    // processing. The focus window argument is zero, so the device window in
                    // presentParameters is used.
                    direct3D.CreateDevice(0, D3DDEVTYPE.Hal, IntPtr.Zero, CreateFlags.SoftwareVertexProcessing, ref presentParameters,
                        out obj);
                    // res becomes true once CreateDevice returns without throwing.
                    direct3DDevice = obj as IDirect3DDevice9;

                    res = true;
                }
            }
            catch
            {
                res = false;
            }

            return res;
        }

        /// <summary>
        ///     Apply OSD layers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OSD_Layers_Apply(int id)
        {
            VFOSDLayer layer;
            var height = 0;
            Bitmap bitmap = null;
            Graphics g = null;

            var fResult = false;

            try
            {
                if (displayControl == null)
                {
                    return false;
                }

                // An id outside osdLayers throws and ends in the catch, which returns false.
                layer = osdLayers[id];

                // Create the surface if it does not exist.
                if (layer.Surface == null)
                {
                    // The surface is made only the first time, at the control's size at that
                    // moment, in A8R8G8B8 format to match the 32bpp ARGB bitmap below. It sits in
                    // system memory so it can be filled from the CPU.
                    direct3DDevice.CreateOffscreenPlainSurface((uint) displayControl.Width,
                        (uint) displayControl.Height, D3DFORMAT.A8R8G8B8,
                        D3DPOOL.SystemMem, out var mobj, null);
                    layer.Surface = mobj as IDirect3DSurface9;
                }

                // Get the width of the window.
                var width = displayControl.Width / 2 * 2;

                // Get the height.
                height = displayControl.Height / 2 * 2;

                // Create the bitmap.
                bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // Create the graphics interface.
                g = Graphics.FromImage(bitmap);

                // The layer image is drawn at its location and scaled to its stored width and
                // height inside a bitmap the size of the control. Width and height are first
                // rounded down to even values, for example 641 becomes 640.
                g.DrawImage(layer.Image, layer.Location.X, layer.Location.Y, layer.Width,
                    layer.Height);

                // Convert the bitmap to a surface.
                Direct3D.FillD3DSurfaceFromBitmap(layer.Surface, ref bitmap);

                // Dispose the bitmap.
                bitmap.Dispose();

                // Dispose the graphics interface.
                g.Dispose();

                // The two renderer branches are separate if statements, but Video_Renderer holds
                // one value, so at most one branch runs. For any other renderer the surface is
                // filled and nothing is handed to a mixer.
                if (Video_Renderer == VFVideoRenderer.VideoMixingRenderer9)
                {
                    var alphaBitmap = default(VMR9AlphaBitmap);
                    alphaBitmap.dwFlags = VMR9AlphaBitmapFlags.EntireDDS;
                    alphaBitmap.hdc = IntPtr.Zero;
                    alphaBitmap.pDDS = layer.Surface;
                    alphaBitmap.clrSrcKey = Color.GreenYellow.ToArgb();
                    // Transparency is scaled from 0–255 to 0–1: 255 gives 1.0 (opaque) and 128
                    // gives about 0.502.
                    alphaBitmap.fAlpha = (float)layer.Transparency / 255;
                    alphaBitmap.rSrc = new DsRect(new Rectangle(0, 0, 0, 0));
                    // The destination rectangle is normalized, so 0 to 1 on both axes spans the
                    // whole video area whatever its pixel size.
                    alphaBitmap.rDest.left = 0;
                    alphaBitmap.rDest.top = 0;
                    alphaBitmap.rDest.right = 1f;
                    alphaBitmap.rDest.bottom = 1f;

                    // The renderer is queried with as, so a renderer without IVMRMixerBitmap9
                    // raises the error event instead of throwing.
                    IVMRMixerBitmap9 mixerBitmap = dsMainScreen.dsVideoRenderer as IVMRMixerBitmap9;

                    if (mixerBitmap == null)
                    {
                        RaiseOnError(Resources.Resources.Unable_to_set_OSD_alpha_bitmap__VMR9);
                    }
                    else
                    {
                        // A nonzero HRESULT raises the error event, but the method still goes on
                        // and returns true.
                        int hr = mixerBitmap.SetAlphaBitmap(ref alphaBitmap);

                        if (hr != 0)
                        {
                            RaiseOnError(Resources.Resources.Unable_to_set_OSD_alpha_bitmap__VMR9);
                        }
                    }
                }

                if (Video_Renderer == VFVideoRenderer.EnhancedVideoRenderer)
                {
                    // Create the alpha bitmap.
                    MFVideoAlphaBitmap evrAlphaBitmap = new MFVideoAlphaBitmap();

                    // The EVR parameters use White as the source color key and add the Alpha flag,
                    // so fAlpha is applied. The VMR9 branch uses GreenYellow and only EntireDDS.
                    evrAlphaBitmap.paras = new MFVideoAlphaBitmapParams();
                    evrAlphaBitmap.paras.dwFlags = MFVideoAlphaBitmapFlags.EntireDDS | MFVideoAlphaBitmapFlags.Alpha;
                    evrAlphaBitmap.paras.rcSrc = new MFRect(new Rectangle(0, 0, 0, 0));
                    evrAlphaBitmap.paras.nrcDest = new MFVideoNormalizedRect(0f, 0f, 1f, 1f);
                    evrAlphaBitmap.paras.clrSrcKey = Color.White.ToArgb();
                    evrAlphaBitmap.paras.fAlpha = (float)layer.Transparency / 255;
                    evrAlphaBitmap.paras.dwFilterMode = 1u;
                    // With GetBitmapFromDC false, the mixer takes the Direct3D surface set below
                    // instead of a device context.
                    evrAlphaBitmap.GetBitmapFromDC = false;

                    // The EVR mixer is reached through a direct cast, so a renderer that lacks
                    // IMFVideoMixerBitmap throws into the catch and the method returns false,
                    // unlike the VMR9 path.
                    evrAlphaBitmap.surface = layer.Surface;

                    //set overlay
                    int evrHr = ((IMFVideoMixerBitmap)dsMainScreen.pColorRenderer).SetAlphaBitmap(evrAlphaBitmap);

                    // Check for error.
                    if (evrHr != 0)
                    {
                        // As with VMR9, a failed SetAlphaBitmap only raises the error event. The
                        // method still returns true.
                        RaiseOnError(Resources.Resources.Unable_to_set_OSD_alpha_bitmap__EVR);
                    }
                }

                // True means the method got this far without an exception, even when an error
                // event was raised on the way.
                fResult = true;
            }
            catch
            {
                // Any exception from layer lookup, surface creation, drawing, filling or the EVR
                // cast ends here with a false result.
                fResult = false;

                // A failed draw or fill still frees the bitmap and its graphics.
                g?.Dispose();
                // Disposing again after the normal-path Dispose calls has no further effect. The
                // null checks cover a throw that happens before these objects exist.
                bitmap?.Dispose();
            }
            return fResult;
        }
        #endregion
    }
}
