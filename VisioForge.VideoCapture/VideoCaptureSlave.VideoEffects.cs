using System;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Applies the specified video effect to the video stream.
        /// </summary>
        /// <param name="id">The effect Identifier. This is unique ID of the effect for the following changing settings of the effect.</param>
        /// <param name="startTime">The start time of the effect in seconds. Effect will be not applied before the time moment.</param>
        /// <param name="stopTime">The stop time of the effect in seconds. Effect will be not applied after the time moment.</param>
        /// <param name="enabled">The effect enabled flag (true if effect enabled).</param>
        /// <param name="effect">Video effect type.</param>
        /// <param name="amount">Effect amount (0..255). Not used for some effects.</param>
        public void Video_Effect_Ex(int id, int startTime, int stopTime, bool enabled, VFVideoEffectType effect, double amount)
        {
            try
            {
                // Check for already applied effect
                int i;
                bool exists = false;
                VFVideoEffect effect_struct;

                for (i = 0; i < effectList.Count; i++)
                {
                    // The first entry whose ID matches is the one used; any later entries with the
                    // same ID are never reached because the loop breaks after the first match.
                    effect_struct = effectList[i];
                    if (effect_struct.smp.ID == id)
                    {
                        exists = true;

                        // Every setting for this effect is written from the arguments, so a call
                        // with an existing ID replaces all of its parameters, including the type.
                        effect_struct.smp.ID = id;
                        effect_struct.smp.StartTime = startTime;
                        effect_struct.smp.StopTime = stopTime;
                        effect_struct.smp.Enabled = enabled;
                        effect_struct.smp.Type = (int)effect;
                        // AmountI takes the amount truncated toward zero, so 12.9 becomes 12.
                        // AmountD keeps the exact value for effects that read the fractional part.
                        effect_struct.smp.AmountI = (int)amount;
                        effect_struct.smp.AmountD = amount;

                        // Settings reach the running filter only while Status is Running and the
                        // effects interface is available. In any other state nothing is sent from
                        // here.
                        if (Status == VFVideoCaptureStatus.Running)
                        {
                            if (videoEffects != null)
                            {
                                if (this.videoEffects.IntfAvailable)
                                {
                                    // An existing effect is updated through effect_settings, not
                                    // added again through effect, so the filter does not receive a
                                    // second copy of the same ID.
                                    this.videoEffects.EffectsIntf.effect_settings = effect_struct.smp;
                                }
                            }
                        }

                        break;
                    }
                }

                // Returning here keeps an ID from being added twice to effectList and to the
                // filter.
                if (exists)
                {
                    return;
                }

                effect_struct = new VFVideoEffect();

                // InitVideoEffect runs before the fields are assigned, so any value it sets for a
                // field assigned below is overwritten. Fields not assigned below keep its
                // defaults.
                InitVideoEffect(ref effect_struct);

                effect_struct.smp.ID = id;
                effect_struct.smp.StartTime = startTime;
                effect_struct.smp.StopTime = stopTime;
                effect_struct.smp.Enabled = enabled;
                effect_struct.smp.Type = (int)effect;
                effect_struct.smp.AmountD = amount;
                effect_struct.smp.AmountI = (int)amount;

                // The effect is stored even when no filter is available, so effectList holds it
                // regardless of whether it could be sent.
                effectList.Add(effect_struct);

                // A new effect is passed to the filter through effect, while updates to existing
                // ones go through effect_settings.
                if (Status == VFVideoCaptureStatus.Running)
                {
                    if (this.videoEffects != null && this.videoEffects.IntfAvailable)
                    {
                        // Apply effect to the video stream 
                        this.videoEffects.EffectsIntf.effect += effect_struct.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported only in Debug_Mode. Otherwise the exception is swallowed and
                // the call returns with no signal to the caller.
                if (Debug_Mode)
                {
                    RaiseOnError(Resources.Resources.E_Video_Effect_Ex + ex.Message);
                }
            }
        }

        /// <summary>
        /// Keeps only pixels of color with Blue intensity in the specified range defined by properties 'Minimum' and 'Maximum'.
        /// </summary>
        /// <param name="id">The effect Identifier. This is unique ID of the effect for the following changing settings of the effect.</param>
        /// <param name="startTime">The start time of the effect in seconds. Effect will be not applied before the time moment.</param>
        /// <param name="stopTime">The stop time of the effect in seconds. Effect will be not applied after the time moment.</param>
        /// <param name="enabled">The effect enabled flag (true if effect enabled).</param>
        /// <param name="min">Minimum boundary to keep <see cref="VFVideoEffectType.BlueFilter"/> color.</param>
        /// <param name="max">Maximum boundary to keep <see cref="VFVideoEffectType.BlueFilter"/> color.</param>
        /// <param name="secondMode">If set it's true the specified color replaces all non matching RGB components; otherwise color is replaced with black color.</param>
        public void Video_Effects_Filter_Blue(int id, int startTime, int stopTime, bool enabled, int min, int max, bool secondMode)
        {
            try
            {
                // Check for already applied effect
                int i;
                bool exists = false;
                VFVideoEffect effect_struct;

                for (i = 0; i < effectList.Count; i++)
                {
                    effect_struct = effectList[i];
                    if (effect_struct.smp.ID == id)
                    {
                        exists = true;

                        // The type is chosen again on every update, so an existing ID can switch
                        // between BlueFilter and BlueFilterAlt through secondMode.
                        effect_struct.smp.ID = id;

                        if (secondMode)
                        {
                            effect_struct.smp.Type = (int)VFVideoEffectType.BlueFilterAlt;
                        }
                        else
                        {
                            effect_struct.smp.Type = (int)VFVideoEffectType.BlueFilter;
                        }

                        effect_struct.smp.StartTime = startTime;
                        effect_struct.smp.StopTime = stopTime;
                        effect_struct.smp.Enabled = enabled;
                        // min and max are stored as given. No check is made that min is less than
                        // or equal to max.
                        effect_struct.smp.MinI = min;
                        effect_struct.smp.MaxI = max;

                        if (Status == VFVideoCaptureStatus.Running)
                        {
                            if (this.videoEffects != null)
                            {
                                if (this.videoEffects.IntfAvailable)
                                {
                                    this.videoEffects.EffectsIntf.effect_settings = effect_struct.smp;
                                }
                            }
                        }

                        break;
                    }
                }

                if (exists)
                {
                    return;
                }

                effect_struct = new VFVideoEffect();
                InitVideoEffect(ref effect_struct);

                effect_struct.smp.ID = id;
                effect_struct.smp.StartTime = startTime;
                effect_struct.smp.StopTime = stopTime;
                effect_struct.smp.Enabled = enabled;

                // secondMode selects BlueFilterAlt and false selects BlueFilter, the same mapping
                // as in the update path above.
                effect_struct.smp.Type = secondMode ? (int)VFVideoEffectType.BlueFilterAlt : (int)VFVideoEffectType.BlueFilter;

                effect_struct.smp.MinI = min;
                effect_struct.smp.MaxI = max;

                effectList.Add(effect_struct);

                // Same condition as the update path. Status must be Running and the interface must be
                // available, otherwise the new effect stays only in effectList.
                if (Status == VFVideoCaptureStatus.Running)
                {
                    if (this.videoEffects != null && this.videoEffects.IntfAvailable)
                    {
                        // Apply effect to the video stream 
                        this.videoEffects.EffectsIntf.effect += effect_struct.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported only in Debug_Mode, with the blue filter message as the
                // prefix.
                if (Debug_Mode)
                {
                    RaiseOnError(Resources.Resources.E_Video_Effects_Filter_Blue + ex.Message);
                }
            }
        }

        /// <summary>
        /// Keeps only pixels of color with Red intensity in the specified range defined by properties 'Minimum' and 'Maximum'.
        /// </summary>
        /// <param name="id">The effect Identifier. This is unique ID of the effect for the following changing settings of the effect.</param>
        /// <param name="startTime">The start time of the effect in seconds. Effect will be not applied before the time moment.</param>
        /// <param name="stopTime">The stop time of the effect in seconds. Effect will be not applied after the time moment.</param>
        /// <param name="enabled">The effect enabled flag (true if effect enabled).</param>
        /// <param name="min">Minimum boundary to keep <see cref="VFVideoEffectType.RedFilter"/> color.</param>
        /// <param name="max">Maximum boundary to keep <see cref="VFVideoEffectType.RedFilter"/> color.</param>
        /// <param name="secondMode">If set it's true the specified color replaces all non matching RGB components; otherwise color is replaced with black color.</param>
        public void Video_Effects_Filter_Red(int id, int startTime, int stopTime, bool enabled, int min, int max, bool secondMode)
        {
            try
            {
                // Check for already applied effect
                int i;
                bool exists = false;
                VFVideoEffect effect_struct;

                for (i = 0; i < effectList.Count; i++)
                {
                    effect_struct = effectList[i];
                    if (effect_struct.smp.ID == id)
                    {
                        exists = true;

                        effect_struct.smp.ID = id;

                        effect_struct.smp.StartTime = startTime;
                        effect_struct.smp.StopTime = stopTime;
                        effect_struct.smp.Enabled = enabled;

                        // The condition is inverted compared with the other filters, but the
                        // mapping is the same: true gives RedFilterAlt and false gives RedFilter.
                        if (!secondMode)
                        {
                            effect_struct.smp.Type = (int)VFVideoEffectType.RedFilter;
                        }
                        else
                        {
                            effect_struct.smp.Type = (int)VFVideoEffectType.RedFilterAlt;
                        }

                        // min and max are stored as given. No range or ordering check is made
                        // here.
                        effect_struct.smp.MinI = min;
                        effect_struct.smp.MaxI = max;

                        if (Status == VFVideoCaptureStatus.Running)
                        {
                            if (videoEffects != null)
                            {
                                if (this.videoEffects.IntfAvailable)
                                {
                                    this.videoEffects.EffectsIntf.effect_settings = effect_struct.smp;
                                }
                            }
                        }

                        break;
                    }
                }

                if (exists)
                {
                    return;
                }

                effect_struct = new VFVideoEffect();
                InitVideoEffect(ref effect_struct);

                effect_struct.smp.ID = id;

                effect_struct.smp.StartTime = startTime;
                effect_struct.smp.StopTime = stopTime;
                effect_struct.smp.Enabled = enabled;

                // This uses the same secondMode mapping as the update branch, so new and updated
                // red filters are built the same way.
                if (secondMode)
                {
                    effect_struct.smp.Type = (int)VFVideoEffectType.RedFilterAlt;
                }
                else
                {
                    effect_struct.smp.Type = (int)VFVideoEffectType.RedFilter;
                }

                effect_struct.smp.MinI = min;
                effect_struct.smp.MaxI = max;

                this.effectList.Add(effect_struct);

                // The effect is passed to the filter only while Status is Running and the interface
                // is available.
                if (Status == VFVideoCaptureStatus.Running)
                {
                    if (this.videoEffects != null && this.videoEffects.IntfAvailable)
                    {
                        // Apply effect to the video stream 
                        this.videoEffects.EffectsIntf.effect += effect_struct.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported only in Debug_Mode, with the red filter message as the
                // prefix.
                if (Debug_Mode)
                {
                    RaiseOnError(Resources.Resources.E_Video_Effects_Filter_Red + ex.Message);
                }
            }
        }

        /// <summary>
        /// Keeps only pixels of color with Green intensity in the specified range defined by properties 'Minimum' and 'Maximum'.
        /// </summary>
        /// <param name="id">The effect Identifier. This is unique ID of the effect for the following changing settings of the effect.</param>
        /// <param name="startTime">The start time of the effect in seconds. Effect will be not applied before the time moment.</param>
        /// <param name="stopTime">The stop time of the effect in seconds. Effect will be not applied after the time moment.</param>
        /// <param name="enabled">The effect enabled flag (true if effect enabled).</param>
        /// <param name="min">Minimum boundary to keep <see cref="VFVideoEffectType.GreenFilter"/> color.</param>
        /// <param name="max">Maximum boundary to keep <see cref="VFVideoEffectType.GreenFilter"/> color.</param>
        /// <param name="secondMode">If set it's true the specified color replaces all non matching RGB components; otherwise color is replaced with black color.</param>
        public void Video_Effects_Filter_Green(int id, int startTime, int stopTime, bool enabled, int min, int max, bool secondMode)
        {
            try
            {
                // Check for already applied effect
                int i;
                bool exists = false;
                VFVideoEffect effect_struct;

                for (i = 0; i < effectList.Count; i++)
                {
                    effect_struct = effectList[i];
                    if (effect_struct.smp.ID == id)
                    {
                        exists = true;

                        effect_struct.smp.ID = id;
                        effect_struct.smp.StartTime = startTime;
                        effect_struct.smp.StopTime = stopTime;
                        effect_struct.smp.Enabled = enabled;

                        // secondMode picks GreenFilterAlt and false picks GreenFilter, including
                        // when an existing ID is updated.
                        if (secondMode)
                        {
                            effect_struct.smp.Type = (int)VFVideoEffectType.GreenFilterAlt;
                        }
                        else
                        {
                            effect_struct.smp.Type = (int)VFVideoEffectType.GreenFilter;
                        }

                        // min and max are passed through unchecked.
                        effect_struct.smp.MinI = min;
                        effect_struct.smp.MaxI = max;

                        if (Status == VFVideoCaptureStatus.Running)
                        {
                            if (videoEffects != null)
                            {
                                if (videoEffects.IntfAvailable)
                                {
                                    this.videoEffects.EffectsIntf.effect_settings = effect_struct.smp;
                                }
                            }
                        }

                        break;
                    }
                }

                if (exists)
                {
                    return;
                }

                effect_struct = new VFVideoEffect();

                InitVideoEffect(ref effect_struct);

                effect_struct.smp.ID = id;
                effect_struct.smp.StartTime = startTime;
                effect_struct.smp.StopTime = stopTime;
                effect_struct.smp.Enabled = enabled;

                if (secondMode)
                {
                    effect_struct.smp.Type = (int)VFVideoEffectType.GreenFilterAlt;
                }
                else
                {
                    effect_struct.smp.Type = (int)VFVideoEffectType.GreenFilter;
                }

                effect_struct.smp.MinI = min;
                effect_struct.smp.MaxI = max;
                // The effect is kept in effectList before any attempt to send it to the filter.
                effectList.Add(effect_struct);

                if (Status == VFVideoCaptureStatus.Running)
                {
                    // A new effect reaches the filter only while Status is Running and the interface
                    // is available.
                    if (videoEffects != null && this.videoEffects.IntfAvailable)
                    {
                        // Apply effect to the video stream 
                        this.videoEffects.EffectsIntf.effect += effect_struct.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported only in Debug_Mode, with the green filter message as the
                // prefix.
                if (Debug_Mode)
                {
                    RaiseOnError(Resources.Resources.E_Video_Effects_Filter_Green + ex.Message);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the marble effect shold be applied to the video stream.
        /// Marble effect randomly shifts pixels horizontally. Pixel colors are not changed but colors move so this effects looks like marble.
        /// </summary>
        /// <param name="id">The effect Identifier. This is unique ID of the effect for the following changing settings of the effect.</param>
        /// <param name="startTime">The start time of the effect in seconds. Effect will be not applied before the time moment.</param>
        /// <param name="stopTime">The stop time of the effect in seconds. Effect will be not applied after the time moment.</param>
        /// <param name="enabled">The effect enabled flag (true if effect enabled).</param>
        /// <param name="scale">Effect scale (0.0001..1).</param>
        /// <param name="turbulence">The distortion of the effect. Values duration from 0 to 100.</param>
        public void Video_Effects_Marble(int id, int startTime, int stopTime, bool enabled, double scale, int turbulence)
        {
            try
            {
                // Check for already applied effect
                bool exists = false;
                int i;
                VFVideoEffect effect_struct;

                for (i = 0; i < effectList.Count; i++)
                {
                    effect_struct = effectList[i];
                    if (effect_struct.smp.ID == id)
                    {
                        exists = true;

                        effect_struct.smp.ID = id;
                        effect_struct.smp.StartTime = startTime;
                        effect_struct.smp.StopTime = stopTime;
                        effect_struct.smp.Enabled = enabled;
                        // Updating an ID that was created by another method turns that entry into
                        // Marble, because the type is overwritten.
                        effect_struct.smp.Type = (int)VFVideoEffectType.Marble;
                        // scale and turbulence are stored unchecked. Values outside the ranges
                        // given in the documentation are passed through unchanged.
                        effect_struct.smp.ScaleD = scale;
                        effect_struct.smp.TurbulenceI = turbulence;

                        if (Status == VFVideoCaptureStatus.Running)
                        {
                            if (videoEffects != null)
                            {
                                if (this.videoEffects.IntfAvailable)
                                {
                                    this.videoEffects.EffectsIntf.effect_settings = effect_struct.smp;
                                }
                            }
                        }

                        break;
                    }
                }

                if (exists)
                {
                    return;
                }

                effect_struct = new VFVideoEffect();

                // Defaults from InitVideoEffect remain in every field that Marble does not set.
                InitVideoEffect(ref effect_struct);

                effect_struct.smp.ID = id;
                effect_struct.smp.StartTime = startTime;
                effect_struct.smp.StopTime = stopTime;
                effect_struct.smp.Enabled = enabled;
                effect_struct.smp.Type = (int)VFVideoEffectType.Marble;
                effect_struct.smp.ScaleD = scale;
                effect_struct.smp.TurbulenceI = turbulence;

                this.effectList.Add(effect_struct);

                // The new marble effect is sent only while Status is Running and the interface is
                // available.
                if (Status == VFVideoCaptureStatus.Running)
                {
                    if (this.videoEffects != null && this.videoEffects.IntfAvailable)
                    {
                        // Apply effect to the video stream 
                        this.videoEffects.EffectsIntf.effect += effect_struct.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported only in Debug_Mode, with the marble message as the prefix.
                if (Debug_Mode)
                {
                    RaiseOnError(Resources.Resources.E_Video_Effects_Marble + ex.Message);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the shake down should be applied to the video stream.
        /// The images vertically shakes.
        /// </summary>
        /// <param name="id">The effect Identifier. This is unique ID of the effect for the following changing settings of the effect.</param>
        /// <param name="startTime">The start time of the effect in seconds. Effect will be not applied before the time moment.</param>
        /// <param name="stopTime">The stop time of the effect in seconds. Effect will be not applied after the time moment.</param>
        /// <param name="enabled">The effect enabled flag (true if effect enabled).</param>
        /// <param name="factor">The power of the shake effect. <see cref="VFVideoEffectType.ShakeDown"/>. If set it's 0 then the effect disabled.</param>
        public void Video_Effects_ShakeDown(int id, int startTime, int stopTime, bool enabled, int factor)
        {
            try
            {
                // The lookup by ID follows the same pattern as the other effect methods, so each
                // ID maps to a single effect.
                bool exists = false;
                int i;
                VFVideoEffect effect_struct;

                for (i = 0; i < this.effectList.Count; i++)
                {
                    effect_struct = this.effectList[i];
                    if (effect_struct.smp.ID == id)
                    {
                        exists = true;

                        effect_struct.smp.ID = id;
                        effect_struct.smp.StartTime = startTime;
                        effect_struct.smp.StopTime = stopTime;
                        effect_struct.smp.Enabled = enabled;
                        // Updating an ID that belongs to another effect turns that entry into
                        // ShakeDown.
                        effect_struct.smp.Type = (int)VFVideoEffectType.ShakeDown;
                        // factor is stored unchecked. The documentation states that 0 disables the
                        // effect in the filter.
                        effect_struct.smp.FactorI = factor;

                        if (this.Status == VFVideoCaptureStatus.Running)
                        {
                            if (this.videoEffects != null)
                            {
                                if (this.videoEffects.IntfAvailable)
                                {
                                    this.videoEffects.EffectsIntf.effect_settings = effect_struct.smp;
                                }
                            }
                        }

                        break;
                    }
                }

                if (exists)
                {
                    return;
                }

                VFVideoEffect effect = new VFVideoEffect();
                // The new effect starts from the defaults set by InitVideoEffect before its own
                // fields are assigned.
                this.InitVideoEffect(ref effect);

                effect.smp.ID = id;
                effect.smp.StartTime = startTime;
                effect.smp.StopTime = stopTime;
                effect.smp.Enabled = enabled;
                effect.smp.Type = (int)VFVideoEffectType.ShakeDown;
                effect.smp.FactorI = factor;
                this.effectList.Add(effect);

                // The new shake effect is sent only while Status is Running and the interface is
                // available.
                if (this.Status == VFVideoCaptureStatus.Running)
                {
                    if (this.videoEffects != null && this.videoEffects.IntfAvailable)
                    {
                        // Apply effect to the video stream 
                        this.videoEffects.EffectsIntf.effect += effect.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported only in Debug_Mode. Otherwise the exception is ignored.
                if (Debug_Mode)
                    RaiseOnError(Resources.Resources.E_Video_Effects_ShakeDown + ex.Message);
            }
        }
    }
}
