namespace VisioForge.MediaFramework.AudioEffects
{
    // DSP effect kinds of the audio effects filter; the engine maps VFAudioEffectType n to DCFilterType n + 1.
    public enum DCFilterType
    {
        None = 0,
        Amplify,
        BandPass,
        ChannelOrder,
        DS_Chorus,
        DS_Compressor,
        DS_Distortion,
        DS_Echo,
        DS_Flanger,
        DS_Gargle,
        DS_ParamEQ,
        DS_Reverb,
        DS_WavesReverb,
        DynamicAmplify,
        EchoDelay,
        Equalizer,
        Flanger,
        HighPass,
        LowPass,
        Notch,
        ParametricEQ,
        PhaseInvert,
        Phaser,
        PitchScale,
        PitchShift,
        Sound3D,
        Tempo,
        TrebleEnhancer,
        TrueBass
    }
}
