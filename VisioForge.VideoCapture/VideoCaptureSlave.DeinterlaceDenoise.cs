/*
 * Records deinterlacing and denoising video effects for the capture object and, while capture is
 * running, hands them to the live effects interface. Each public method takes an effect ID and
 * scans the shared effectList for an entry with that ID. On a match it rewrites that entry's type,
 * time window, enabled flag and type-specific settings, and if capture is started it sends them to
 * EffectsIntf.effect_settings. With no match it builds a new effect, resets it through
 * InitVideoEffect, fills it the same way, appends it to effectList and, when started, adds it
 * through EffectsIntf.effect. Any exception is swallowed and reported through RaiseOnError only
 * when Debug_Mode is set.
 */
using System;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Slave video capture.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Gives a new effect the defaults of its settings.
        /// </summary>
        private static void Add_Video_Effects_Default_Values(ref VFVideoEffect effect)
        {
            // Every new effect passes through here before its fields are set, so any field a
            // public method leaves unassigned keeps whatever InitStruct gives it, such as the
            // Blend thresholds on a CAVT effect.
            effect.InitStruct();
        }

        /// <summary>
        /// Every public method below calls this to reset a freshly constructed effect. It forwards
        /// by ref, so the reset lands in the caller's variable before any field is assigned.
        /// </summary>
        private void InitVideoEffect(ref VFVideoEffect effect)
        {
            Add_Video_Effects_Default_Values(ref effect);
        }

        /// <summary>
        /// Deinterlace using Blend algorithm.
        /// </summary>
        /// <param name="id">The unique effect identifier.</param>
        /// <param name="startTime">The start time (in microseconds).</param>
        /// <param name="stopTime">The stop time (in microseconds).</param>
        /// <param name="enabled">True to enable effect.</param>
        /// <param name="threshold1">Threshold (pixel) for intra-field deinterlacing.</param>
        /// <param name="threshold2">Threshold (pixel) for inter-field deinterlacing.</param>
        /// <param name="constants1">Coefficient (in %) for intra-field deinterlacing decision (in range 0..100).</param>
        /// <param name="constants2">Threshold (in %) for inter-field deinterlacing decision decision (in range 0..100).</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Video_Effects_Deinterlace_Blend(int id, int startTime, int stopTime, bool enabled, byte threshold1, byte threshold2, double constants1, double constants2)
        {
            // The whole find-or-create sequence runs inside try, so a failure at any step,
            // including the live interface call, never reaches the caller as an exception.
            try
            {
                // a holds the effect being edited on either path and is assigned before every use,
                // so it needs no initial value.
                VFVideoEffect a;
                // found decides between the update path and the create path after the scan. It
                // stays false for an empty effectList, so the first call with any ID always
                // creates.
                bool found = false;
                // The scan is linear by ID. The first entry whose smp.ID equals id is taken and
                // break ends the loop, so if two entries shared one ID only the earlier one would
                // be touched.
                for (Int32 i = 0;
                i < effectList.Count; i++)
            {
                a = effectList[i];
                if (a.smp.ID == id)
                {
                    found = true;
                    a.smp.Enabled = enabled;
                    // startTime and stopTime are stored as given, with no check that start
                    // precedes stop. As int values in the documented microseconds they top out at
                    // 2,147,483,647, about 2147 seconds or 35.8 minutes.
                    a.smp.StartTime = startTime;
                    a.smp.StopTime = stopTime;
                    // The type is overwritten, not checked. Calling this with an ID last used by
                    // Video_Effects_Denoise_CAST turns that entry into a Blend deinterlacer, while
                    // its DenoiseCAST fields keep their old values.
                    a.smp.Type = EffectType.DeinterlaceBlend;
                    a.smp.DeintBlend.BlendThresh1 = threshold1;
                    a.smp.DeintBlend.BlendThresh2 = threshold2;
                    // constants1 and constants2 are documented as 0..100 but are stored as passed,
                    // so a value such as 150.0 reaches the settings unchanged.
                    a.smp.DeintBlend.BlendConstants1 = constants1;
                    a.smp.DeintBlend.BlendConstants2 = constants2;
                    // Settings go to the running graph only when capture is started and the
                    // interface exists. videoEffects is tested for null before IntfAvailable is
                    // read. When not started, nothing is sent to the interface here.
                    if (Status == VFVideoCaptureStatus.Started && videoEffects != null && videoEffects.IntfAvailable)
                    {
                        // An existing ID is pushed through effect_settings rather than added again
                        // through effect, which is the route used for new IDs below.
                        videoEffects.EffectsIntf.effect_settings = a.smp;
                    }
                    // found is already true, so after break the create block below is skipped.
                    break;
                }
            }
                // No entry matched, so a new effect is built with the same values as the update
                // path plus the ID itself.
                if (!found)
            {
                a = new VFVideoEffect();
                // The reset comes before any assignment, so fields not set below start from
                // InitStruct's defaults.
                InitVideoEffect(ref a);
                a.smp.ID = id;
                a.smp.Enabled = enabled;
                a.smp.StartTime = startTime;
                a.smp.StopTime = stopTime;
                a.smp.Type = EffectType.DeinterlaceBlend;
                a.smp.DeintBlend.BlendThresh1 = threshold1;
                a.smp.DeintBlend.BlendThresh2 = threshold2;
                a.smp.DeintBlend.BlendConstants1 = constants1;
                a.smp.DeintBlend.BlendConstants2 = constants2;
                // The effect joins effectList whether or not capture is running, so later calls
                // with the same id take the update path instead of adding a second entry.
                effectList.Add(a);
                if (Status == VFVideoCaptureStatus.Started && videoEffects != null && videoEffects.IntfAvailable)
                {
                    // New effects reach the live interface by combining a.smp into
                    // EffectsIntf.effect with +=, unlike the effect_settings assignment used for
                    // known IDs.
                    videoEffects.EffectsIntf.effect += a.smp;
                }
            }
            }
            catch (Exception ex)
            {
                // Errors are reported only in debug mode. Otherwise the failure is silent, and the
                // caller gets no sign that the effect was not stored or applied.
                if (Debug_Mode)
                {
                    // The exception message is passed as the format argument to this method's own
                    // resource string, so each effect setter reports with its own text.
                    RaiseOnError(string.Format(Resources.Resources.E_Video_Effects_Deinterlace_Blend, ex.Message));
                }
            }
        }

        /// <summary>
        /// Deinterlace using CAVT algorithm.
        /// </summary>
        /// <param name="id">The unique effect identifier.</param>
        /// <param name="startTime">The start time (in microseconds).</param>
        /// <param name="stopTime">The stop time (in microseconds).</param>
        /// <param name="enabled">True to enable effect.</param>
        /// <param name="threshold">Threshold (pixel) for intra-field deinterlacing.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Video_Effects_Deinterlace_CAVT(int id, int startTime, int stopTime, bool enabled, byte threshold)
        {
            // This follows the same find-or-create sequence as Video_Effects_Deinterlace_Blend,
            // with the single threshold stored in DeintCAVTThreshold.
            try
            {
                VFVideoEffect a;
                bool found = false;
                for (Int32 i = 0;
                    i < effectList.Count; i++)
                {
                    a = effectList[i];
                    if (a.smp.ID == id)
                    {
                        found = true;
                        a.smp.Enabled = enabled;
                        a.smp.StartTime = startTime;
                        a.smp.StopTime = stopTime;
                        // Reusing an ID from another effect type switches the entry to CAVT; that
                        // type's own fields are not cleared.
                        a.smp.Type = EffectType.DeinterlaceCAVT;
                        // threshold is a byte, so its range is 0..255 by type, and no other bound
                        // is applied.
                        a.smp.DeintCAVTThreshold = threshold;
                        if (Status == VFVideoCaptureStatus.Started && videoEffects != null && videoEffects.IntfAvailable)
                        {
                            // As in the Blend method, a known ID is updated in place on the
                            // running interface only while capture is started.
                            videoEffects.EffectsIntf.effect_settings = a.smp;
                        }
                        break;
                    }
                }
                if (!found)
                {
                    a = new VFVideoEffect();
                    // The reset comes first, so only the fields assigned below differ from the
                    // defaults.
                    InitVideoEffect(ref a);
                    a.smp.ID = id;
                    a.smp.Enabled = enabled;
                    a.smp.StartTime = startTime;
                    a.smp.StopTime = stopTime;
                    a.smp.Type = EffectType.DeinterlaceCAVT;
                    a.smp.DeintCAVTThreshold = threshold;
                    // The entry is stored before the live check, so it is kept for later even when
                    // capture has not started.
                    effectList.Add(a);
                    if (Status == VFVideoCaptureStatus.Started && videoEffects != null && videoEffects.IntfAvailable)
                    {
                        videoEffects.EffectsIntf.effect += a.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                {
                    // This uses the same debug-only reporting as the Blend method, with the CAVT
                    // resource string.
                    RaiseOnError(string.Format(Resources.Resources.E_Video_Effects_Deinterlace_CAVT, ex.Message));
                }
            }
        }

        /// <summary>
        /// Remove mosquito noise.
        /// </summary>
        /// <param name="id">The unique effect identifier.</param>
        /// <param name="startTime">The start time (in microseconds).</param>
        /// <param name="stopTime">The stop time (in microseconds).</param>
        /// <param name="enabled">True to enable effect, false to disable.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Video_Effects_Denoise_Mosquito(int id, int startTime, int stopTime, bool enabled)
        {
            // Mosquito denoise takes no tuning values. Apart from ID, time window and enabled
            // flag, only the type is written, so any other settings on a reused entry stay as they
            // were.
            try
            {
                VFVideoEffect a;
                bool found = false;
                for (int i = 0; i < effectList.Count; i++)
                {
                    a = effectList[i];
                    if (a.smp.ID == id)
                    {
                        found = true;
                        a.smp.Enabled = enabled;
                        a.smp.StartTime = startTime;
                        a.smp.StopTime = stopTime;
                        a.smp.Type = EffectType.DenoiseMosquito;
                        // The guard tests the same three conditions as the other methods in a
                        // different order. Because videoEffects is still checked for null before
                        // IntfAvailable, the order does not change the outcome.
                        if (videoEffects != null && videoEffects.IntfAvailable && Status == VFVideoCaptureStatus.Started)
                        {
                            videoEffects.EffectsIntf.effect_settings = a.smp;
                        }
                        break;
                    }
                }
                if (!found)
                {
                    a = new VFVideoEffect();
                    // A new mosquito effect relies entirely on InitStruct for every field besides
                    // the five assigned below.
                    InitVideoEffect(ref a);
                    a.smp.ID = id;
                    a.smp.Enabled = enabled;
                    a.smp.StartTime = startTime;
                    a.smp.StopTime = stopTime;
                    a.smp.Type = EffectType.DenoiseMosquito;
                    effectList.Add(a);
                    if (videoEffects != null && videoEffects.IntfAvailable && Status == VFVideoCaptureStatus.Started)
                    {
                        // The new effect is added to the running interface with +=, the same route
                        // the other methods use for unseen IDs.
                        videoEffects.EffectsIntf.effect += a.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                {
                    RaiseOnError(string.Format(Resources.Resources.E_Video_Effects_Denoise_Mosquito, ex.Message));
                }
            }
        }

        /// <summary>
        /// Deinterlace using Triangle algorithm.
        /// </summary>
        /// <param name="id">The unique effect identifier.</param>
        /// <param name="startTime">The start time (in microseconds).</param>
        /// <param name="stopTime">The stop time (in microseconds).</param>
        /// <param name="enabled">True to enable effect.</param>
        /// <param name="weight">Adjustable blending weight in range from 0 to 255.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Video_Effects_Deinterlace_Triangle(int id, int startTime, int stopTime, bool enabled, byte weight)
        {
            // This is the same find-or-create sequence, with the blending weight stored in
            // DeintTriangleWeight.
            try
            {
                VFVideoEffect a;
                bool found = false;
                for (int i = 0; i < effectList.Count; i++)
                {
                    a = effectList[i];
                    if (a.smp.ID == id)
                    {
                        found = true;
                        a.smp.Enabled = enabled;
                        a.smp.StartTime = startTime;
                        a.smp.StopTime = stopTime;
                        a.smp.Type = EffectType.DeinterlaceTriangle;
                        // weight is a byte, so the documented 0..255 range is exactly what the
                        // type allows.
                        a.smp.DeintTriangleWeight = weight;
                        if (Status == VFVideoCaptureStatus.Started && videoEffects != null && videoEffects.IntfAvailable)
                        {
                            videoEffects.EffectsIntf.effect_settings = a.smp;
                        }
                        break;
                    }
                }
                if (!found)
                {
                    a = new VFVideoEffect();
                    InitVideoEffect(ref a);
                    a.smp.ID = id;
                    a.smp.Enabled = enabled;
                    a.smp.StartTime = startTime;
                    a.smp.StopTime = stopTime;
                    a.smp.Type = EffectType.DeinterlaceTriangle;
                    // This must match the update path above, or an effect's settings would depend
                    // on whether its ID already existed.
                    a.smp.DeintTriangleWeight = weight;
                    effectList.Add(a);
                    if (Status == VFVideoCaptureStatus.Started && videoEffects != null && videoEffects.IntfAvailable)
                    {
                        videoEffects.EffectsIntf.effect += a.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                {
                    // This uses the same debug-only reporting, with the Triangle resource string.
                    RaiseOnError(string.Format(Resources.Resources.E_Video_Effects_Deinterlace_Triangle, ex.Message));
                }
            }
        }

        /// <summary>
        /// Remove adaptive noise.
        /// </summary>
        /// <param name="id">The unique effect identifier.</param>
        /// <param name="startTime">The start time (in microseconds).</param>
        /// <param name="stopTime">The stop time (in microseconds).</param>
        /// <param name="enabled">True to enable effect, false to disable.</param>
        /// <param name="threshold">Adaptive noise cleanup threshold (in range 8..88).</param>
        /// <param name="blurMode">Adaptive noise cleanup blur mode.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Video_Effects_Denoise_Adaptive(int id, int startTime, int stopTime, bool enabled, byte threshold, byte blurMode)
        {
            // This is the same find-or-create sequence, with two settings: a threshold and a blur
            // mode.
            try
            {
                VFVideoEffect a;
                bool found = false;
                for (int i = 0; i < effectList.Count; i++)
                {
                    a = effectList[i];
                    if (a.smp.ID == id)
                    {
                        found = true;
                        a.smp.Enabled = enabled;
                        a.smp.StartTime = startTime;
                        a.smp.StopTime = stopTime;
                        a.smp.Type = EffectType.DenoiseAdaptive;
                        // The documented range for threshold is 8..88, but the byte is stored as
                        // passed, so a value such as 5 or 200 goes to the settings unchanged.
                        a.smp.DenoiseAdaptiveThreshold = threshold;
                        // blurMode is stored as a raw byte, and no set of allowed modes is checked
                        // here.
                        a.smp.DenoiseAdaptiveBlurMode = blurMode;
                        if (Status == VFVideoCaptureStatus.Started && videoEffects != null && videoEffects.IntfAvailable)
                        {
                            videoEffects.EffectsIntf.effect_settings = a.smp;
                        }
                        break;
                    }
                }
                if (!found)
                {
                    a = new VFVideoEffect();
                    InitVideoEffect(ref a);
                    a.smp.ID = id;
                    a.smp.Enabled = enabled;
                    a.smp.StartTime = startTime;
                    a.smp.StopTime = stopTime;
                    a.smp.Type = EffectType.DenoiseAdaptive;
                    // Both adaptive settings are written on the create path too, so new and
                    // updated effects carry the same values.
                    a.smp.DenoiseAdaptiveThreshold = threshold;
                    a.smp.DenoiseAdaptiveBlurMode = blurMode;
                    effectList.Add(a);
                    if (Status == VFVideoCaptureStatus.Started && videoEffects != null && videoEffects.IntfAvailable)
                    {
                        videoEffects.EffectsIntf.effect += a.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                {
                    // This uses the same debug-only reporting, with the Adaptive resource string.
                    RaiseOnError(string.Format(Resources.Resources.E_Video_Effects_Denoise_Adaptive, ex.Message));
                }
            }
        }

        /// <summary>
        /// Remove time-varying noise.
        /// </summary>
        /// <param name="id">The unique effect identifier.</param>
        /// <param name="startTime">The start time (in microseconds).</param>
        /// <param name="stopTime">The stop time (in microseconds).</param>
        /// <param name="enabled">true to enable effect, false to disable.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Video_Effects_Denoise_CAST(int id, int startTime, int stopTime, bool enabled)
        {
            // Only ID, timing and enabled flag come from the caller. All ten DenoiseCAST settings
            // are fixed constants written identically on both paths.
            try
            {
                VFVideoEffect a;
                bool found = false;
                for (Int32 i = 0;
                i < effectList.Count; i++)
            {
                a = effectList[i];
                if (a.smp.ID == id)
                {
                    found = true;
                    a.smp.Enabled = enabled;
                    a.smp.StartTime = startTime;
                    a.smp.StopTime = stopTime;
                    a.smp.Type = EffectType.DenoiseCAST;
                    // Rewriting the constants on every update means a reused entry always ends
                    // with these values, whatever its DenoiseCAST fields held before.
                    a.smp.DenoiseCAST.BlockWidth = 4;
                    a.smp.DenoiseCAST.BlockHeight = 4;
                    a.smp.DenoiseCAST.TemporalDifferenceThreshold = 16;
                    a.smp.DenoiseCAST.NumberOfMotionPixelsThreshold = 0;
                    a.smp.DenoiseCAST.StrongEdgeThreshold = 8;
                    a.smp.DenoiseCAST.EdgePixelWeight = 128;
                    a.smp.DenoiseCAST.NonEdgePixelWeight = 16;
                    a.smp.DenoiseCAST.GaussianThresholdY = 12;
                    a.smp.DenoiseCAST.GaussianThresholdUV = 6;
                    a.smp.DenoiseCAST.HistoryWeight = 192;
                    if (Status == VFVideoCaptureStatus.Started && videoEffects != null && videoEffects.IntfAvailable)
                    {
                        videoEffects.EffectsIntf.effect_settings = a.smp;
                    }
                    break;
                }
            }
                if (!found)
            {
                a = new VFVideoEffect();
                InitVideoEffect(ref a);
                a.smp.ID = id;
                a.smp.Enabled = enabled;
                a.smp.StartTime = startTime;
                a.smp.StopTime = stopTime;
                a.smp.Type = EffectType.DenoiseCAST;
                // These are the same constants as the update path. Keep the two blocks in step
                // when changing one, or an effect's values would depend on whether its ID already
                // existed.
                a.smp.DenoiseCAST.BlockWidth = 4;
                a.smp.DenoiseCAST.BlockHeight = 4;
                a.smp.DenoiseCAST.TemporalDifferenceThreshold = 16;
                a.smp.DenoiseCAST.NumberOfMotionPixelsThreshold = 0;
                a.smp.DenoiseCAST.StrongEdgeThreshold = 8;
                a.smp.DenoiseCAST.EdgePixelWeight = 128;
                a.smp.DenoiseCAST.NonEdgePixelWeight = 16;
                a.smp.DenoiseCAST.GaussianThresholdY = 12;
                a.smp.DenoiseCAST.GaussianThresholdUV = 6;
                a.smp.DenoiseCAST.HistoryWeight = 192;
                // The add and the started check share one line. As elsewhere, the effect is stored
                // first and only then offered to the live interface.
                effectList.Add(a); if (Status == VFVideoCaptureStatus.Started && videoEffects != null && videoEffects.IntfAvailable)
                {
                    videoEffects.EffectsIntf.effect += a.smp;
                }
            }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                {
                    // Unlike the other methods, the message is built with string.Concat, so the
                    // exception text is appended directly after the resource string instead of
                    // being passed as a format argument.
                    RaiseOnError(string.Concat(Resources.Resources.E_Video_Effects_Denoise_CAST, ex.Message));
                }
            }
        }
    }
}
