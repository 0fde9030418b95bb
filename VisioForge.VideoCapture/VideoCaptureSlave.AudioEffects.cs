/*
 * Lets a caller build and tune a list of audio DSP effects held in the audioEffects field.
 * Audio_Effects_Add appends a new filter, and every other setter addresses an existing filter by
 * an integer id that is compared against Filters_Count before any property is written. The setters
 * wrap their work in a try/catch that discards any exception, so a bad id or a failed assignment
 * makes the call return silently. Some properties are reached through the audioEffects indexer
 * cast to VFDSPFilter and others through Filters_Get, and each value is written as a separate
 * property assignment.
 */
using System;
using System.Windows;
using System.Windows.Forms;

using VisioForge.MediaFramework;
using VisioForge.MediaFramework.AudioEffects;

using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : System.IDisposable
    {
        /// <summary>
        /// Builds a new VFDSPFilter and passes it to Filters_Add; there is no try/catch here, so an
        /// exception from the list reaches the caller. The effect's parameters stay at the filter's
        /// defaults until one of the setters below is called with this filter's id.
        /// </summary>
        public void Audio_Effects_Add(VFAudioEffectType type, bool enabled)
        {
            VFDSPFilter fil = new VFDSPFilter();
            // StartTime and StopTime both start at -1, and none of the setters in this class
            // change them.
            fil.StartTime = -1;
            fil.StopTime = -1;
            // The effect enum is shifted by one when converted: for example, a VFAudioEffectType
            // whose integer value is 2 yields DCFilterType 3. Reordering either enumeration
            // changes which filter type gets created.
            fil.FilterType = (DCFilterType)((int)type + 1);
            fil.Enabled = enabled;
            audioEffects.Filters_Add(fil);
        }

        /// <summary>
        /// An id at or past Filters_Count is ignored. Any exception inside the block, including one
        /// from Filters_Get, is caught and dropped, so the caller gets no sign that nothing was
        /// set.
        /// </summary>
        public void Audio_Effects_Amplify(int id, int volume, bool separate)
        {
            try
            {
                if (id < audioEffects.Filters_Count())
                {
                    audioEffects.Filters_Get(id).Amplify_Separate = separate;
                    audioEffects.Filters_Get(id).Amplify_Volume = volume;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The two cut-offs are written through the indexer cast to VFDSPFilter, and the Separate
        /// flag is written through Filters_Get. If the cast throws, the catch swallows it, and any
        /// property already assigned before the failure stays set.
        /// </summary>
        public void Audio_Effects_BandPass(int id, float cutOffHigh, float cutOffLow, bool separate)
        {
            try
            {
                if (id < audioEffects.Filters_Count())
                {
                    ((VFDSPFilter)audioEffects[id]).BandPass_CutOffHigh = cutOffHigh;
                    ((VFDSPFilter)audioEffects[id]).BandPass_CutOffLow = cutOffLow;
                    audioEffects.Filters_Get(id).BandPass_Separate = separate;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The byte is stored unchanged as the filter's ChannelOrder. Ids out of range and any
        /// exceptions are dropped in the same way as in the other setters.
        /// </summary>
        public void Audio_Effects_ChannelOrder(int id, byte order)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    this.audioEffects.Filters_Get(id).ChannelOrder = order;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is the only member here that checks audioEffects for null. When the field is null,
        /// the call does nothing.
        /// </summary>
        public void Audio_Effects_Clear()
        {
            if (this.audioEffects != null) this.audioEffects.Filters_Clear();
        }

        /// <summary>
        /// Unlike the setters, this method has no null check and no try/catch, so any exception
        /// from Filters_Count propagates to the caller.
        /// </summary>
        public int Audio_Effects_Count()
        {
            return this.audioEffects.Filters_Count();
        }

        /// <summary>
        /// Writes seven chorus values one at a time. An exception partway through leaves the
        /// earlier values applied and the later ones unchanged, with no error reported.
        /// </summary>
        public void Audio_Effects_DS_Chorus(int id, float delay, float depth, float feedback, float frequency, int phase, bool waveformTriangle, float wetDryMix)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    ((VFDSPFilter)audioEffects[id]).DS_Chorus_Delay = delay;
                    ((VFDSPFilter)audioEffects[id]).DS_Chorus_Depth = depth;
                    ((VFDSPFilter)audioEffects[id]).DS_Chorus_Frequency = frequency;
                    ((VFDSPFilter)audioEffects[id]).DS_Chorus_Phase = phase;
                    ((VFDSPFilter)audioEffects[id]).DS_Chorus_Waveform_Triangle = waveformTriangle;
                    audioEffects.Filters_Get(id).DS_Chorus_Feedback = feedback;
                    audioEffects.Filters_Get(id).DS_Chorus_WetDryMix = wetDryMix;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets six compressor values in the order attack, pre-delay, gain, ratio, release,
        /// threshold. A failure midway keeps the values already written.
        /// </summary>
        public void Audio_Effects_DS_Compressor(int id, float attack, float gain, float preDelay, float ratio, float release, float threshold)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    ((VFDSPFilter)audioEffects[id]).DS_Compressor_Attack = attack;
                    audioEffects.Filters_Get(id).DS_Compressor_PreDelay = preDelay;
                    audioEffects.Filters_Get(id).DS_Compressor_Gain = gain;
                    ((VFDSPFilter)audioEffects[id]).DS_Compressor_Ratio = ratio;
                    ((VFDSPFilter)audioEffects[id]).DS_Compressor_Release = release;
                    audioEffects.Filters_Get(id).DS_Compressor_Threshold = threshold;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes five distortion values, mixing indexer-cast and Filters_Get access. The same
        /// silent, partial-update behaviour applies.
        /// </summary>
        public void Audio_Effects_DS_Distortion(int id, float edge, float gain, float postEQBandwidth, float postEQCenterFrequency, float preLowpassCutoff)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    ((VFDSPFilter)audioEffects[id]).DS_Distortion_Edge = edge;
                    audioEffects.Filters_Get(id).DS_Distortion_Gain = gain;
                    audioEffects.Filters_Get(id).DS_Distortion_PostEQBandwidth = postEQBandwidth;
                    ((VFDSPFilter)audioEffects[id]).DS_Distortion_PostEQCenterFrequency = postEQCenterFrequency;
                    ((VFDSPFilter)audioEffects[id]).DS_Distortion_PreLowpassCutoff = preLowpassCutoff;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The left and right delays are set independently. panDelayUseMax is a plain flag stored
        /// as DS_Echo_PanDelay_UseMax.
        /// </summary>
        public void Audio_Effects_DS_Echo(int id, float feedback, float leftDelay, float rightDelay, bool panDelayUseMax, float wetDryMix)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    ((VFDSPFilter)audioEffects[id]).DS_Echo_Feedback = feedback;
                    this.audioEffects.Filters_Get(id).DS_Echo_LeftDelay = leftDelay;
                    audioEffects.Filters_Get(id).DS_Echo_RightDelay = rightDelay;
                    ((VFDSPFilter)audioEffects[id]).DS_Echo_PanDelay_UseMax = panDelayUseMax;
                    this.audioEffects.Filters_Get(id).DS_Echo_WetDryMix = wetDryMix;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mirrors the chorus setter's parameter list but writes the DS_Flanger_ properties. Phase
        /// is an int and the waveform is chosen by a bool.
        /// </summary>
        public void Audio_Effects_DS_Flanger(int id, float delay, float depth, float feedback, float frequency, int phase, bool waveformTriangle, float wetDryMix)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    ((VFDSPFilter)audioEffects[id]).DS_Flanger_Delay = delay;
                    ((VFDSPFilter)audioEffects[id]).DS_Flanger_Depth = depth;
                    this.audioEffects.Filters_Get(id).DS_Flanger_Feedback = feedback;
                    ((VFDSPFilter)audioEffects[id]).DS_Flanger_Frequency = frequency;
                    this.audioEffects.Filters_Get(id).DS_Flanger_Phase = phase;
                    ((VFDSPFilter)audioEffects[id]).DS_Flanger_Waveform_Triangle = waveformTriangle;
                    ((VFDSPFilter)audioEffects[id]).DS_Flanger_WetDryMix = wetDryMix;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only two values are written, both through the indexer cast. A cast failure is swallowed
        /// like every other exception here.
        /// </summary>
        public void Audio_Effects_DS_Gargle(int id, int rateHz, bool waveFormTriangle)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    ((VFDSPFilter)audioEffects[id]).DS_Gargle_RateHz = rateHz;
                    ((VFDSPFilter)audioEffects[id]).DS_Gargle_WaveForm_Triangle = waveFormTriangle;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Bandwidth, centre and gain are each fetched with a separate Filters_Get call.
        /// </summary>
        public void Audio_Effects_DS_ParamEQ(int id, float bandwidth, float center, float gain)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    audioEffects.Filters_Get(id).DS_ParamEQ_Bandwidth = bandwidth;
                    this.audioEffects.Filters_Get(id).DS_ParamEQ_Center = center;
                    this.audioEffects.Filters_Get(id).DS_ParamEQ_Gain = gain;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes fourteen reverb values in sequence, mixing float, int and a string preset that is
        /// stored as given. If an exception occurs midway, the earlier assignments remain in effect
        /// and the rest are skipped without notice.
        /// </summary>
        public void Audio_Effects_DS_Reverb(int id, float decayHFRatio, float decayTime, float density, float diffusion, float HFReference, string preset, int quality, int reflections, float reflectionsDelay, int reverb, float reverbDelay, int room, int roomHF, float roomRollOffFactor)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    ((VFDSPFilter)audioEffects[id]).DS_Reverb_DecayHFRatio = decayHFRatio;
                    this.audioEffects.Filters_Get(id).DS_Reverb_DecayTime = decayTime;
                    ((VFDSPFilter)audioEffects[id]).DS_Reverb_Density = density;
                    ((VFDSPFilter)audioEffects[id]).DS_Reverb_Diffusion = diffusion;
                    this.audioEffects.Filters_Get(id).DS_Reverb_HFReference = HFReference;
                    audioEffects.Filters_Get(id).DS_Reverb_Preset = preset;
                    this.audioEffects.Filters_Get(id).DS_Reverb_Quality = quality;
                    this.audioEffects.Filters_Get(id).DS_Reverb_Reflections = reflections;
                    this.audioEffects.Filters_Get(id).DS_Reverb_ReflectionsDelay = reflectionsDelay;
                    this.audioEffects.Filters_Get(id).DS_Reverb_Reverb = reverb;
                    ((VFDSPFilter)audioEffects[id]).DS_Reverb_ReverbDelay = reverbDelay;
                    audioEffects.Filters_Get(id).DS_Reverb_Room = room;
                    audioEffects.Filters_Get(id).DS_Reverb_RoomHF = roomHF;
                    audioEffects.Filters_Get(id).DS_Reverb_RoomRolloffFactor = roomRollOffFactor;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Four waves-reverb values, all set through Filters_Get.
        /// </summary>
        public void Audio_Effects_DS_WavesReverb(int id, float highFreqRTRatio, float inGain, float reverbMix, float reverbTime)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    audioEffects.Filters_Get(id).DS_WavesReverb_HighFreqRTRatio = highFreqRTRatio;
                    audioEffects.Filters_Get(id).DS_WavesReverb_InGain = inGain;
                    this.audioEffects.Filters_Get(id).DS_WavesReverb_ReverbMix = reverbMix;
                    this.audioEffects.Filters_Get(id).DS_WavesReverb_ReverbTime = reverbTime;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Takes attack time, maximum amplification and release time as ints and writes them to the
        /// dynamic amplifier properties of the filter.
        /// </summary>
        public void Audio_Effects_DynamicAmplify(int id, int attackTime, int maxAmplification, int releaseTime)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    audioEffects.Filters_Get(id).DynamicAmplify_AttackTime = attackTime;
                    audioEffects.Filters_Get(id).DynamicAmplify_MaxAmplification = maxAmplification;
                    this.audioEffects.Filters_Get(id).DynamicAmplify_ReleaseTime = releaseTime;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads DynamicAmplify_CurrentAmplification and widens it to double. An id at or past the
        /// count and any exception both return 0.0, so a zero result cannot be told apart from a
        /// real zero reading.
        /// </summary>
        public double Audio_Effects_DynamicAmplify_GetCurrentAmp(int id)
        {
            try
            {
                if (id < audioEffects.Filters_Count())
                {
                    return (double)audioEffects.Filters_Get(id).DynamicAmplify_CurrentAmplification;
                }

                // This is reached when the id fails the range check.
                return 0.0;
            }
            catch
            {
                // This is reached when reading the count or the property throws.
                return 0.0;
            }
        }

        /// <summary>
        /// numDelays is a byte, so it can only carry values from 0 to 255. Four of the five values
        /// go through the indexer cast, and highpass goes through Filters_Get.
        /// </summary>
        public void Audio_Effects_EchoDelay(int id, int delayAmp, int delay, bool highpass, bool killMain, byte numDelays)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    ((VFDSPFilter)audioEffects[id]).EchoDelay_Delay = delay;
                    ((VFDSPFilter)audioEffects[id]).EchoDelay_DelayAmp = delayAmp;
                    audioEffects.Filters_Get(id).EchoDelay_Highpass = highpass;
                    ((VFDSPFilter)audioEffects[id]).EchoDelay_KillMain = killMain;
                    ((VFDSPFilter)audioEffects[id]).EchoDelay_NumDelays = numDelays;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Toggles the same Enabled property that Audio_Effects_Add sets when the filter is
        /// created.
        /// </summary>
        public void Audio_Effects_Enable(int id, bool enable)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    this.audioEffects.Filters_Get(id).Enabled = enable;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the FFT size enum value and the Separate flag through the indexer cast. An
        /// out-of-range id or a failed cast leaves both unchanged.
        /// </summary>
        public void Audio_Effects_Equalizer(int id, VFFFTSize fftSize, bool separate)
        {
            try
            {
                if (id < this.audioEffects.Filters_Count())
                {
                    ((VFDSPFilter)audioEffects[id]).Equalizer_FFTSize = fftSize;
                    ((VFDSPFilter)audioEffects[id]).Equalizer_Separate = separate;
                }
            }
            catch
            {
            }
        }
    }
}
