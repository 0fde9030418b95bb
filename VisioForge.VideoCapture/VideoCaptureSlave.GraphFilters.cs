/*
 * Builds the DirectShow filter chains for a capture session: the video source, an optional resizer
 * and intermediate video filter, an audio sample grabber that feeds a level meter, and LAME or ACM
 * audio encoders. The builders pass the chain along through two shared pin fields, capturePin for
 * video and audioInPin for audio. Each builder connects its new filter to the current pin,
 * releases that COM pin, and then stores the filter's output pin in the same field so the next
 * builder can continue the chain. BuildVideoCaptureSource sets capturePin and the input size that
 * BuildVideoResizer then uses. ConfigureVolumeMeter reads its format from the grabber that
 * BuildSampleGrabber creates.
 */
using System;
using System.Runtime.CompilerServices;

using DirectShowLib;

using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

using VUMeter = VisioForge.MediaFramework.VUMeter;

namespace VisioForge.VideoCapture
{
	public sealed partial class VideoCaptureSlave : IDisposable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateLameAudioEncoder(bool addDump)
		{
			// Errors while tearing down the previous encoder are ignored, so a new encoder is
			// still built.
			try
			{
				if (lameEncoder != null)
				{
					lameEncoder.Clear();
					lameEncoder.Dispose();
					lameEncoder = null;
				}
			}
			catch
			{
			}

			DSLameEncoder encoder = new DSLameEncoder();
			encoder.Filename = Output_Filename;
			encoder.AddDump = addDump;
			encoder.CBRBitrate = Audio_LAME_CBR_Bitrate;
			encoder.ChannelsMode = Audio_LAME_Channels_Mode;
			encoder.Copyright = Audio_LAME_Copyright;
			encoder.CRCProtected = Audio_LAME_CRC_Protected;
			encoder.DisableShortBlocks = Audio_LAME_Disable_Short_Blocks;
			encoder.EnableXingVBRTag = Audio_LAME_Enable_Xing_VBR_Tag;
			encoder.EncodingQuality = Audio_LAME_Encoding_Quality;
			encoder.ForceMono = Audio_LAME_Force_Mono;
			encoder.KeepAllFrequencies = Audio_LAME_Keep_All_Frequencies;
			encoder.ModeFixed = Audio_LAME_Mode_Fixed;
			encoder.Original = Audio_LAME_Original;
			encoder.SampleRate = Audio_LAME_Sample_Rate;
			encoder.StrictlyEnforceVBRMinBitrate = Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate;
			encoder.StrictISOCompliance = Audio_LAME_Strict_ISO_Compliance;
			encoder.VBRMaxBitrate = Audio_LAME_VBR_Max_Bitrate;
			encoder.VBRMinBitrate = Audio_LAME_VBR_Min_Bitrate;
			encoder.VBRMode = Audio_LAME_VBR_Mode;
			encoder.VBRQuality = Audio_LAME_VBR_Quality;
			encoder.VoiceEncodingMode = Audio_LAME_Voice_Encoding_Mode;
			lameEncoder = encoder;

			// If Init fails, the new encoder stays assigned but is not connected, and audioInPin
			// is left unchanged.
			if (!lameEncoder.Init(audioGraph))
			{
				return;
			}

			// After connecting, the old pin is released and nulled, so later code neither reuses
			// it nor releases it twice.
			lameEncoder.ConnectIn(audioGraph, audioInPin);
			DSHelper.ReleaseCOM(audioInPin);
			audioInPin = null;
			lameEncoder.Build(audioGraph);

			// With addDump set, no output pin is fetched, so audioInPin stays null and the audio
			// chain ends at this encoder.
			if (addDump)
			{
				return;
			}

			// Otherwise the encoder's output becomes the new audioInPin for any filter added after
			// it.
			lameEncoder.GetOut(out audioInPin);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateAcmAudioEncoder()
		{
			try
			{
				if (acmEncoder != null)
				{
					acmEncoder.Clear();
					((DSSimpleBaseFilter)acmEncoder).Dispose();
					acmEncoder = null;
				}
			}
			catch
			{
			}

			DSACMEncoder encoder = new DSACMEncoder();
			encoder.BPS = Audio_Codec_BPS;
			encoder.Channels = Audio_Codec_Channels;
			encoder.SampleRate = Audio_Codec_SampleRate;
			encoder.CodecName = Audio_Codec_Name;
			encoder.Filename = Output_Filename;
			// AddDump is fixed to true here, and no output pin is taken afterward, so once
			// connected the ACM encoder ends the chain with audioInPin null.
			encoder.AddDump = true;
			acmEncoder = encoder;

			if (!acmEncoder.Init(audioGraph))
			{
				return;
			}

			acmEncoder.ConnectIn(audioGraph, audioInPin);
			DSHelper.ReleaseCOM(audioInPin);
			audioInPin = null;
			acmEncoder.Build(audioGraph);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildVideoResizer()
		{
			videoResizer = new DSResize();
			// If the resizer cannot be initialised, capturePin is left untouched and the chain
			// continues without it.
			if (videoResizer.Init(filterGraph))
			{
				videoResizer.ConnectIn(filterGraph, capturePin);
				DSHelper.ReleaseCOM(capturePin);
				capturePin = null;
				((DSBaseFilter)videoResizer).GetOut(out capturePin);

				// Crop and resize settings are applied only when the resizer actually linked, so
				// the tracked input size changes only then.
				if (videoResizer.IsConnected)
				{
					videoResizer.CropBottom = Video_Crop_Bottom;
					videoResizer.CropLeft = Video_Crop_Left;
					videoResizer.CropRight = Video_Crop_Right;
					videoResizer.CropTop = Video_Crop_Top;
					videoResizer.NewWidth = Video_Resize_NewWidth;
					videoResizer.NewHeight = Video_Resize_NewHeight;
					videoResizer.LetterBox = Video_Resize_LetterBox;
					videoResizer.ResizeMode = Video_Resize_Mode;
					videoResizer.SrcWidth = VideoInWidth;
					videoResizer.SrcHeight = VideoInHeight;
					videoResizer.Update();

					// In Default mode the size shrinks only by cropping. For example, 640x480 with
					// left 10, right 10, top 20 and bottom 0 becomes 620x460. Any other mode takes
					// the new size directly.
					if (Video_Resize_Mode != VisioForge.Types.VFResizeMode.Default)
					{
						VideoInWidth = Video_Resize_NewWidth;
						VideoInHeight = Video_Resize_NewHeight;
					}
					else
					{
						VideoInWidth = VideoInWidth - Video_Crop_Right - Video_Crop_Left;
						VideoInHeight = VideoInHeight - Video_Crop_Top - Video_Crop_Bottom;
					}
				}
			}

			// The intermediate filter is inserted only for the Default renderer. Other renderers
			// take capturePin as the resizer step left it.
			if (Video_Renderer != VisioForge.Types.VFVideoRenderer.Default)
			{
				return;
			}

			try
			{
				if (intermediateFilter != null)
				{
					intermediateFilter.Clear();
					intermediateFilter.Dispose();
					intermediateFilter = null;
				}
			}
			catch
			{
			}

			DSBaseFilter filter = new DSBaseFilter();
			((DSSimpleBaseFilter)filter).Name = ResourceStrings.GetString(2478);
			intermediateFilter = filter;
			((DSSimpleBaseFilter)intermediateFilter).OnError += errorHandler;

			// If Init with this class ID fails, capturePin keeps its previous value and the filter
			// is not inserted.
			if (!intermediateFilter.Init(filterGraph, new Guid("{9850A290-101C-11CF-9E26-00A0C9223196}")))
			{
				return;
			}

			intermediateFilter.ConnectIn(filterGraph, capturePin);
			DSHelper.ReleaseCOM(capturePin);
			capturePin = null;
			intermediateFilter.GetOut(out capturePin);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildSampleGrabber()
		{
			sampleGrabber = new DSSampleGrabber();
			// The return value of Init is not checked. The Created flag decides whether the
			// grabber is used.
			sampleGrabber.Init(filterGraph);
			if (!sampleGrabber.Created)
			{
				return;
			}

			sampleGrabber.GrabberMediaType = VisioForge.MediaFramework.Classes.VFSampleGrabberMediaType.Subtype;
			sampleGrabber.OneShot = false;
			sampleGrabber.BufferSamples = true;
			sampleGrabber.SetMediaType();
			sampleGrabber.OnBufferCB -= HandleSampleGrabberBuffer;
			sampleGrabber.OnBufferCB += HandleSampleGrabberBuffer;
			sampleGrabber.SetCallback(1);
			sampleGrabber.Preview = false;

			// A nonzero ConnectIn result counts as failure. audioInPin then stays on the original
			// pin, so downstream filters bypass the grabber.
			if (((DSBaseFilter)sampleGrabber).ConnectIn(filterGraph, audioInPin) != 0)
			{
				Log((string)SampleGrabberConnectFailedMessage());
			}
			else
			{
				DSHelper.ReleaseCOM(audioInPin);
				audioInPin = null;
				((DSBaseFilter)sampleGrabber).GetOut(out audioInPin);
			}

			// Apply and FillMediaType run even when the connection failed.
			sampleGrabber.Apply();
			sampleGrabber.FillMediaType();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConfigureVolumeMeter()
		{
			try
			{
				// The meter is created once and reused. Its format is refreshed on each call from
				// sampleGrabber, so the grabber must already be built. Any exception, including a
				// null grabber, is swallowed and leaves the meter unstarted.
				if (this.audioVuMeter == null)
				{
					this.audioVuMeter = new VUMeter();
				}

				this.audioVuMeter.SampleRate = sampleGrabber.SampleRate;
				this.audioVuMeter.Channels = sampleGrabber.Channels;
				this.audioVuMeter.AvgBytesPerSec = sampleGrabber.AvgBytesPerSec;
				this.audioVuMeter.BitsPerSample = sampleGrabber.BitsPerSample;
				this.audioVuMeter.BlockAlign = sampleGrabber.BlockAlign;
				// Removing the handler before adding it keeps one subscription on the reused meter
				// across repeated calls.
				this.audioVuMeter.OnAudioVUMeter -= HandleAudioVUMeter;
				this.audioVuMeter.OnAudioVUMeter += HandleAudioVUMeter;
				this.audioVuMeter.Start();
			}
			catch
			{
			}
		}

		private void HandleAudioVUMeter(object sender, VUMeterEventArgs e)
		{
			// Re-raises meter readings with this object as sender. With no subscriber, nothing
			// happens.
			this.vuMeterHandler?.Invoke(this, e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitBdaSource()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildVideoCaptureSource()
		{
			// Any previous source is torn down first. Failures are ignored so a fresh source can
			// still be built.
			if (captureSource != null)
			{
				try
				{
					captureSource.Clear();
					captureSource.Dispose();
					captureSource = null;
				}
				catch
				{
				}
			}

			// VideoCaptureMode is true only in View mode. The two DirectStream flags follow the
			// chosen output format.
			this.captureSource = new DSVideoCaptureSource
			{
				DevicesProfiles = deviceProfiles,
				Device = Video_CaptureDevice,
				DevicePath = Video_CaptureDevice_Path,
				VideoCaptureMode = (Mode == VisioForge.Types.VFVideoCaptureMode.View),
				DirectStreamDV = (Output_Format == VisioForge.Types.VFVideoCaptureOutputFormat.DirectCapture_DV),
				DirectStreamMPEG = (Output_Format == VisioForge.Types.VFVideoCaptureOutputFormat.DirectCapture_MPEG),
				OutputFilename = Output_Filename,
				DV_Decoder_Video_Resolution = DV_Decoder_Video_Resolution,
				VideoCapturePreferInternalMPEGEncoderName = Video_CaptureDevice_InternalMPEGEncoder_Name,
				MPEGAudioDecoder = MPEG_Audio_Decoder,
				MPEGVideoDecoder = MPEG_Video_Decoder
			};

			captureSource.OnError += errorHandler;
			// Init also returns the device's crossbar, if one was found, for the routing below.
			captureSource.Init(filterGraph, captureGraphBuilder, out crossbar);

			if (Debug_Mode)
			{
				Log((string)CaptureSourceInitializedMessage());
			}

			// Saved crossbar routes are applied in list order. The first failing route stops the
			// rest and is logged once.
			if (crossbar != null && crossBarConnections.Count > 0)
			{
				try
				{
					for (int i = 0; i < crossBarConnections.Count; i++)
					{
						crossbar.Connect(crossBarConnections[i].OutPin, crossBarConnections[i].InPin);
					}
				}
				catch
				{
					Log((string)CrossbarRoutingFailedMessage());
				}
			}

			captureSource.InitDevice(filterGraph, out extTransport, Video_CaptureFormat);
			if (Debug_Mode)
			{
				Log((string)DeviceInitializedMessage());
			}

			// The DV size set here can be replaced later when a video format is applied for View
			// or Preview.
			if (captureSource.DVAvailable)
			{
				VideoInWidth = captureSource.VideoInWidth;
				VideoInHeight = captureSource.VideoInHeight;
			}

			// The compressor output pin is preferred. If there is none, the source's own video
			// output pin is used, and that pin is assigned even when the search for it failed.
			this.capturePin = (IPin)captureSource.GetCompressorOutPin();
			if (Debug_Mode)
			{
				Log(Resources.Resources.We_got_video_output_pin);
			}

			if (capturePin == null)
			{
				if (!captureSource.FindVideoOutputPin())
				{
					Log(Resources.Resources.Unknown_input_media_format);
				}

				capturePin = captureSource.dsVideoOutputPin;
			}

			if (Mode == VisioForge.Types.VFVideoCaptureMode.View || Mode == VisioForge.Types.VFVideoCaptureMode.Preview)
			{
				try
				{
					if (capturePin != null)
					{
						captureSource.FindDroppedFramesIntf(captureGraphBuilder, out droppedFrames);

						// The requested format is applied only to devices that are not HDV, DV or
						// MPEG. The input size is then read back from the source.
						if (captureSource.DeviceType != VisioForge.Types.VFDeviceType.HDV &&
							captureSource.DeviceType != VisioForge.Types.VFDeviceType.DV &&
							captureSource.DeviceType != VisioForge.Types.VFDeviceType.MPEG)
						{
							if (Debug_Mode)
							{
								Log(Resources.Resources.Applying_video_format);
							}

							captureSource.SetVideoFormat(Video_CaptureFormat, Video_CaptureFormat_UseBest, Video_FrameRate);
							VideoInWidth = captureSource.VideoInWidth;
							VideoInHeight = captureSource.VideoInHeight;

							if (Debug_Mode)
							{
								Log((string)VideoFormatAppliedMessage());
							}
						}
					}
				}
				catch (Exception exception)
				{
					// Errors are reported through RaiseOnError instead of being thrown, so
					// building continues.
					RaiseOnError(exception.Message);
				}
			}

			// In the two graph modes, a still-missing pin is replaced by any free video output pin
			// on the device filter.
			if ((Mode == VisioForge.Types.VFVideoCaptureMode.GraphWithCallback || Mode == VisioForge.Types.VFVideoCaptureMode.GraphWithoutCallback) && capturePin == null)
			{
				capturePin = ((DSBaseFilter)captureSource.dsVideoIn).GetFreePinByMediaType(PinDirection.Output, MediaType.Video);
			}
		}

		/// <summary>
		/// Points a source at the selected device, with the profiles and decoders it may need.
		/// </summary>
		private void ConfigureVideoSource(ref DSVideoCaptureSource source)
		{
			// Only device and decoder fields are set here. The mode, output-format and file
			// settings that BuildVideoCaptureSource applies are left as they are on the passed
			// source.
			source.DevicesProfiles = deviceProfiles;
			source.Device = Video_CaptureDevice;
			source.DevicePath = Video_CaptureDevice_Path;
			source.DV_Decoder_Video_Resolution = DV_Decoder_Video_Resolution;
			source.MPEGAudioDecoder = MPEG_Audio_Decoder;
			source.MPEGVideoDecoder = MPEG_Video_Decoder;
		}
	}
}
