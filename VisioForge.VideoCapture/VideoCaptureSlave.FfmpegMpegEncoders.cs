/*
 * Sets up two MPEG encoder paths in the slave's audioGraph: one configured from the FFMPEG_
 * settings and one that takes only the output file name. Each Create method throws away any
 * previous encoder instance, adds the new one through BuildFilter and connects capturePin to input
 * 1. The matching Connect method then attaches audioInPin to input 2, so Create must run before
 * it. Each pin field is released and set to null once it is connected.
 */
#region

using System;
using DirectShowLib;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

#endregion

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        private void ConnectEncoderInput()
        {
            // Input 2 is the audio input. Unlike the MS path, this method does not call
            // FinishEncoderGraph.
            ffmpegEncoder.ConnectInX(audioGraph, 2, audioInPin);
            // Setting the field to null after the release keeps later code from releasing the same
            // COM reference again.
            DSHelper.ReleaseCOM(audioInPin);
            audioInPin = null;
        }

        private void CreateFfmpegEncoder(string filename)
        {
            // The old encoder is cleared and disposed so that two instances never sit in the
            // graph.
            if (ffmpegEncoder != null)
            {
                ffmpegEncoder.Clear();
                ffmpegEncoder.Dispose();
                ffmpegEncoder = null;
            }

            DSFFMPEGEncoder dsffmpegEncoder = new DSFFMPEGEncoder();
            dsffmpegEncoder.Filename = filename;
            dsffmpegEncoder.OutputFormat = FFMPEG_OutputFormat;
            // The encoder expects an audio stream only when audio recording is turned on.
            dsffmpegEncoder.AudioAvailable = Audio_RecordAudio;
            dsffmpegEncoder.VideoBitrate = FFMPEG_VideoBitrate;
            dsffmpegEncoder.VideoMaxBitrate = FFMPEG_VideoMaxBitrate;
            dsffmpegEncoder.VideoMinBitrate = FFMPEG_VideoMinBitrate;
            dsffmpegEncoder.VideoWidth = FFMPEG_VideoWidth;
            dsffmpegEncoder.VideoHeight = FFMPEG_VideoHeight;
            dsffmpegEncoder.AudioBitrate = FFMPEG_AudioBitrate;
            dsffmpegEncoder.AudioChannels = FFMPEG_AudioChannels;
            dsffmpegEncoder.AudioSampleRate = FFMPEG_AudioSampleRate;
            dsffmpegEncoder.AspectRatioH = FFMPEG_AspectRatioH;
            dsffmpegEncoder.AspectRatioW = FFMPEG_AspectRatioW;
            dsffmpegEncoder.Interlace = FFMPEG_Interlace;
            dsffmpegEncoder.TVSystem = FFMPEG_TVSystem;
            dsffmpegEncoder.VideoBufferSize = FFMPEG_VideoBufferSize;
            ffmpegEncoder = dsffmpegEncoder;

            // If BuildFilter fails, the method returns before capturePin is connected or released.
            if (!BuildFilter(ffmpegEncoder, audioGraph))
            {
                return;
            }

            PrepareEncoder(ffmpegEncoder);

            ffmpegEncoder.ConnectInX(audioGraph, 1, capturePin);
            DSHelper.ReleaseCOM(capturePin);
            capturePin = null;

            // Update runs last, after the filter is built, prepared and connected to video.
            ffmpegEncoder.Update();
        }

        private void ConnectMsMpegEncoderInput()
        {
            msMpegEncoder.ConnectInX(audioGraph, 2, audioInPin);
            DSHelper.ReleaseCOM(audioInPin);
            audioInPin = null;

            FinishEncoderGraph(msMpegEncoder, audioGraph);
        }

        private void CreateMsMpegEncoder()
        {
            // Errors during disposal are swallowed, so a new encoder is still created.
            try
            {
                if (msMpegEncoder != null)
                {
                    msMpegEncoder.Clear();
                    msMpegEncoder.Dispose();
                    msMpegEncoder = null;
                }
            }
            catch
            {
            }

            DSMSMPEGEncoder dsmsmpegEncoder = new DSMSMPEGEncoder();
            dsmsmpegEncoder.Filename = Output_Filename;
            msMpegEncoder = dsmsmpegEncoder;

            // Removing the handler before adding it keeps errorHandler from being attached twice.
            msMpegEncoder.OnError -= errorHandler;
            msMpegEncoder.OnError += errorHandler;

            if (!BuildFilter(msMpegEncoder, audioGraph))
            {
                return;
            }

            msMpegEncoder.ConnectInX(audioGraph, 1, capturePin);
            DSHelper.ReleaseCOM(capturePin);
            capturePin = null;

            // With no audio recording, no audio input will follow, so the graph is finished here.
            // Otherwise ConnectMsMpegEncoderInput finishes it.
            if (!Audio_RecordAudio)
            {
                FinishEncoderGraph(msMpegEncoder, audioGraph);
            }
        }
    }
}
