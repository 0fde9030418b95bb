/*
 * Static adapters let the capture pipeline drive DirectShow wrapper objects through parameters
 * typed only as object. The wrappers cover DV, AVI, custom, LAME, ACM, WMV and MPEG encoders,
 * resize, sample grabber, VU meter, network and screen sources, OpenCL and video-effects filters.
 * Each wrapper helper casts its arguments to the concrete wrapper class and, where needed, to
 * IFilterGraph2 or IPin, then makes a single property write or call and returns that call's result
 * unchanged. A wrong runtime type therefore throws InvalidCastException inside the helper. No
 * helper keeps state of its own; all state lives in the instances passed in. The remaining helpers
 * return message text as object, or wrap small calls to string, Path, Screen and DSHelper.
 */
using DirectShowLib;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.OpenCL;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
	public sealed partial class VideoCaptureSlave : IDisposable
	{
		/// <summary>
		/// Every method here is marked NoInlining, so the JIT keeps each as its own frame and never
		/// merges it into the caller. This one attaches the given upstream pin to the DV encoder's
		/// audio input inside the graph and returns the encoder's int result as is. The graph must
		/// be an IFilterGraph2 and the pin an IPin, or a cast throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ConnectDvAudioIn(object encoder, object graph, object pin)
		{
			return ((DSDVEncoder)encoder).ConnectAudioIn((IFilterGraph2)graph, (IPin)pin);
		}

		/// <summary>
		/// Returns the DV encoder's own Build result for the graph. A false result raises no
		/// exception here; the caller must check it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool BuildDvEncoder(object encoder, object graph)
		{
			return ((DSDVEncoder)encoder).Build((IFilterGraph2)graph);
		}

		/// <summary>
		/// Calls Clear on the DV encoder. No graph is needed, since the wrapper is only cleared.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StopDvEncoder(object encoder)
		{
			((DSDVEncoder)encoder).Clear();
		}

		/// <summary>
		/// The (string) cast passes a null filename through as null, while any non-string object
		/// throws InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDvFilename(object encoder, object filename)
		{
			((DSDVEncoder)encoder).Filename = (string)filename;
		}

		/// <summary>
		/// Writes the flag into the encoder's Type2 property unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDvType(object encoder, bool value)
		{
			((DSDVEncoder)encoder).Type2 = value;
		}

		/// <summary>
		/// The enum value is stored without validation, so an undefined numeric VFDVVideoFormat
		/// value reaches the encoder as is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDvVideoFormat(object encoder, VFDVVideoFormat format)
		{
			((DSDVEncoder)encoder).VideoFormat = format;
		}

		/// <summary>
		/// Video-pin counterpart of ConnectDvAudioIn; the encoder's int result is returned without
		/// interpretation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ConnectDvVideoIn(object encoder, object graph, object pin)
		{
			return ((DSDVEncoder)encoder).ConnectVideoIn((IFilterGraph2)graph, (IPin)pin);
		}

		/// <summary>
		/// Returns the localized DV connection failure text from the resources, typed as object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDvConnectErrorText()
		{
			return Resources.Resources.Unable_to_connect_DV_Encoder;
		}

		/// <summary>
		/// AVI encoder audio settings start here. Each value is copied straight into the matching
		/// DSAVIEncoder property with no range check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviAudioEnabled(object encoder, bool value)
		{
			((DSAVIEncoder)encoder).AudioEnabled = value;
		}

		/// <summary>
		/// A channel count of zero or a negative count is not rejected here; it is stored as given.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviAudioChannels(object encoder, int channels)
		{
			((DSAVIEncoder)encoder).AudioChannels = channels;
		}

		/// <summary>
		/// The bitrate is copied as an int with no unit conversion or clamping.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviLameCbrBitrate(object encoder, int bitrate)
		{
			((DSAVIEncoder)encoder).AudioLameCBRBitrate = bitrate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviLameCopyright(object encoder, bool value)
		{
			((DSAVIEncoder)encoder).AudioLameCopyright = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviLameCrcProtected(object encoder, bool value)
		{
			((DSAVIEncoder)encoder).AudioLameCRCProtected = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviLameDisableShortBlocks(object encoder, bool value)
		{
			((DSAVIEncoder)encoder).AudioLameDisableShortBlocks = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviLameForceMono(object encoder, bool value)
		{
			((DSAVIEncoder)encoder).AudioLameForceMono = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviLameModeFixed(object encoder, bool value)
		{
			((DSAVIEncoder)encoder).AudioLameModeFixed = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviLameOriginal(object encoder, bool value)
		{
			((DSAVIEncoder)encoder).AudioLameOriginal = value;
		}

		/// <summary>
		/// Copies the flag into AudioLameStrictlyEnforceVBRMinBitrate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviLameStrictlyEnforceVbrMinBitrate(object encoder, bool value)
		{
			((DSAVIEncoder)encoder).AudioLameStrictlyEnforceVBRMinBitrate = value;
		}

		/// <summary>
		/// Copies the flag into AudioLameVBRMode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAviLameVbrMode(object encoder, bool value)
		{
			((DSAVIEncoder)encoder).AudioLameVBRMode = value;
		}

		/// <summary>
		/// Returns the bool from the AVI encoder's Init for this graph; false is passed back
		/// without throwing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool InitAviEncoder(object encoder, object graph)
		{
			return ((DSAVIEncoder)encoder).Init((IFilterGraph2)graph);
		}

		/// <summary>
		/// Calls InitIntf on the AVI encoder; unlike InitAviEncoder it takes no graph argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PrepareAviEncoder(object encoder)
		{
			((DSAVIEncoder)encoder).InitIntf();
		}

		/// <summary>
		/// Connects the given pin to the AVI encoder's video input and returns the encoder's int
		/// result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ConnectAviVideoIn(object encoder, object graph, object pin)
		{
			return ((DSAVIEncoder)encoder).ConnectVideoIn((IFilterGraph2)graph, (IPin)pin);
		}

		/// <summary>
		/// Reads ForcedVideoWidth from the AVI encoder; the value is not checked or adjusted here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetAviForcedVideoWidth(object encoder)
		{
			return ((DSAVIEncoder)encoder).ForcedVideoWidth;
		}

		/// <summary>
		/// Reads ForcedVideoHeight from the AVI encoder; the value is not checked or adjusted here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetAviForcedVideoHeight(object encoder)
		{
			return ((DSAVIEncoder)encoder).ForcedVideoHeight;
		}

		/// <summary>
		/// Unlike the other message helpers, this returns a fixed English literal rather than a
		/// resource string, so it does not follow the resource culture.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAviConnectErrorText()
		{
			return "Unable to connect AVI encoder video input.";
		}

		/// <summary>
		/// Custom encoder settings start here. They are written into DSCustomEncoder properties
		/// without validation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCustomAudioEnabled(object encoder, bool value)
		{
			((DSCustomEncoder)encoder).AudioEnabled = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCustomAudioChannels(object encoder, int channels)
		{
			((DSCustomEncoder)encoder).AudioChannels = channels;
		}

		/// <summary>
		/// The sample rate is an int copied as given; for example, 44100 is stored as 44100.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCustomAudioSampleRate(object encoder, int sampleRate)
		{
			((DSCustomEncoder)encoder).AudioSampleRate = sampleRate;
		}

		/// <summary>
		/// The codec is passed as a name string; a null object becomes a null codec name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCustomAudioCodec(object encoder, object codec)
		{
			((DSCustomEncoder)encoder).AudioCodec = (string)codec;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCustomVideoCodec(object encoder, object codec)
		{
			((DSCustomEncoder)encoder).VideoCodec = (string)codec;
		}

		/// <summary>
		/// Copies the flag into AudioCodecUseFiltersCategory.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCustomAudioCodecUseFiltersCategory(object encoder, bool value)
		{
			((DSCustomEncoder)encoder).AudioCodecUseFiltersCategory = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCustomVideoCodecUseFiltersCategory(object encoder, bool value)
		{
			((DSCustomEncoder)encoder).VideoCodecUseFiltersCategory = value;
		}

		/// <summary>
		/// Calls Init on the custom encoder with the graph; this helper returns void, so it hands
		/// no result back to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitCustomEncoder(object encoder, object graph)
		{
			((DSCustomEncoder)encoder).Init((IFilterGraph2)graph);
		}

		/// <summary>
		/// Connects the given pin to the custom encoder's audio input and returns the encoder's int
		/// result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ConnectCustomAudioIn(object encoder, object graph, object pin)
		{
			return ((DSCustomEncoder)encoder).ConnectAudioIn((IFilterGraph2)graph, (IPin)pin);
		}

		/// <summary>
		/// Casts to DSSimpleBaseFilter, whereas BuildFilter, PrepareEncoder and ClearBaseFilter
		/// cast to DSBaseFilter. An object must therefore be of the class each helper expects.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StopFilter(object filter)
		{
			((DSSimpleBaseFilter)filter).Clear();
		}

		/// <summary>
		/// Calls Dispose on the wrapper; the same object is not cleared first by this helper.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeFilter(object filter)
		{
			((DSSimpleBaseFilter)filter).Dispose();
		}

		/// <summary>
		/// A generic build step for any DSBaseFilter. It returns the bool from Init for the graph.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool BuildFilter(object filter, object graph)
		{
			return ((DSBaseFilter)filter).Init((IFilterGraph2)graph);
		}

		/// <summary>
		/// Calls InitIntf on any DSBaseFilter; no graph is involved.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PrepareEncoder(object encoder)
		{
			((DSBaseFilter)encoder).InitIntf();
		}

		/// <summary>
		/// Despite the generic name, this requires a DSMSMPEGEncoder; any other wrapper type throws
		/// InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FinishEncoderGraph(object encoder, object graph)
		{
			((DSMSMPEGEncoder)encoder).Build((IFilterGraph2)graph);
		}

		/// <summary>
		/// The pin is passed to DSHelper.ReleaseCOM as a plain object, with no cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReleasePin(object pin)
		{
			DSHelper.ReleaseCOM(pin);
		}

		/// <summary>
		/// Guid is a value type, so the category is copied into the filter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFilterCategory(object filter, Guid category)
		{
			((DSCatFilter)filter).Category = category;
		}

		/// <summary>
		/// Connects the given upstream pin to the category filter's input and returns its int
		/// result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ConnectCatFilter(object filter, object graph, object pin)
		{
			return ((DSCatFilter)filter).ConnectIn((IFilterGraph2)graph, (IPin)pin);
		}

		/// <summary>
		/// Network source settings start here. Protocol, credentials and frame size are each stored
		/// as separate property writes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetNetworkSourceProtocol(object source, VFIPHTTPCameraProtocol protocol)
		{
			((DSNetworkSource)source).Protocol = protocol;
		}

		/// <summary>
		/// Stores the login string as given; a null object is stored as null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetIpLogin(object source, object username)
		{
			((DSNetworkSource)source).Username = (string)username;
		}

		/// <summary>
		/// Stores the password string as given; it is neither read back nor logged here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetIpPassword(object source, object password)
		{
			((DSNetworkSource)source).Password = (string)password;
		}

		/// <summary>
		/// Copies the height into the network source's VideoHeight property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetNetworkSourceVideoHeight(object source, int height)
		{
			((DSNetworkSource)source).VideoHeight = height;
		}

		/// <summary>
		/// Copies the width into the network source's VideoWidth property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetNetworkSourceVideoWidth(object source, int width)
		{
			((DSNetworkSource)source).VideoWidth = width;
		}

		/// <summary>
		/// Calls Apply on the network source with no arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ConfigureNetworkSource(object source)
		{
			((DSNetworkSource)source).Apply();
		}

		/// <summary>
		/// Forwards the pin direction and media-type Guid to GetFreePinByMediaType and returns its
		/// result as object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBaseFilterFreePin(object filter, PinDirection direction, Guid mediaType)
		{
			return ((DSBaseFilter)filter).GetFreePinByMediaType(direction, mediaType);
		}

		/// <summary>
		/// Error text used when the IP camera's video output pin cannot be obtained.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetIpNoVideoPinErrorText()
		{
			return Resources.Resources.Unable_to_get_IP_camera_output_video_pin__Please_contact_support;
		}

		/// <summary>
		/// Error text used when the IP capture source filter interface cannot be initialized.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetIpInterfaceErrorText()
		{
			return Resources.Resources.Unable_to_init_IP_capture_source_filter_interface;
		}

		/// <summary>
		/// Error text used when the IP capture source filter cannot be added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetIpInitErrorText()
		{
			return Resources.Resources.Unable_to_add_IP_capture_source_filter;
		}

		/// <summary>
		/// string.Concat(object[]) turns null elements into empty text and calls ToString on the
		/// others. For example, {"a", 1, null} yields "a1". A null array throws
		/// ArgumentNullException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatObjectArray(object values)
		{
			return string.Concat((object[])values);
		}

		/// <summary>
		/// LAME encoder settings start here. Each is a direct property write on DSLameEncoder.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLameEncoderFileName(object encoder, object fileName)
		{
			((DSLameEncoder)encoder).FileName = (string)fileName;
		}

		/// <summary>
		/// Copies the bitrate into CBRBitrate unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLameEncoderCbrBitrate(object encoder, int bitrate)
		{
			((DSLameEncoder)encoder).CBRBitrate = bitrate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLameEncoderCopyright(object encoder, bool value)
		{
			((DSLameEncoder)encoder).Copyright = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLameEncoderCrcProtected(object encoder, bool value)
		{
			((DSLameEncoder)encoder).CrcProtected = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLameEncoderDisableShortBlocks(object encoder, bool value)
		{
			((DSLameEncoder)encoder).DisableShortBlocks = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLameEncoderEnableXingVbrTag(object encoder, bool value)
		{
			((DSLameEncoder)encoder).EnableXingVBRTag = value;
		}

		/// <summary>
		/// The quality int is stored without clamping to any range.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLameEncoderEncodingQuality(object encoder, int quality)
		{
			((DSLameEncoder)encoder).EncodingQuality = quality;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLameEncoderStrictIsoCompliance(object encoder, bool value)
		{
			((DSLameEncoder)encoder).StrictIsoCompliance = value;
		}

		/// <summary>
		/// Copies the bitrate into VBRMinBitrate unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLameEncoderVbrMinBitrate(object encoder, int bitrate)
		{
			((DSLameEncoder)encoder).VBRMinBitrate = bitrate;
		}

		/// <summary>
		/// Copies the flag into VBRMode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLameEncoderVbrMode(object encoder, bool value)
		{
			((DSLameEncoder)encoder).VBRMode = value;
		}

		/// <summary>
		/// Returns the bool from the LAME encoder's Init for the graph.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool InitLameEncoder(object encoder, object graph)
		{
			return ((DSLameEncoder)encoder).Init((IFilterGraph2)graph);
		}

		/// <summary>
		/// ACM encoder settings start here; BPS is copied as an int.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAcmEncoderBps(object encoder, int bps)
		{
			((DSACMEncoder)encoder).BPS = bps;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAcmEncoderChannels(object encoder, int channels)
		{
			((DSACMEncoder)encoder).Channels = channels;
		}

		/// <summary>
		/// The encoder is selected by name string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAcmEncoderName(object encoder, object name)
		{
			((DSACMEncoder)encoder).EncoderName = (string)name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAcmEncoderFileName(object encoder, object fileName)
		{
			((DSACMEncoder)encoder).FileName = (string)fileName;
		}

		/// <summary>
		/// Copies the flag into AddFileWriter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAcmEncoderAddFileWriter(object encoder, bool value)
		{
			((DSACMEncoder)encoder).AddFileWriter = value;
		}

		/// <summary>
		/// Returns the bool from the ACM encoder's Build for the graph.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool BuildAcmEncoder(object encoder, object graph)
		{
			return ((DSACMEncoder)encoder).Build((IFilterGraph2)graph);
		}

		/// <summary>
		/// Returns the bool from the resize wrapper's InitIntf.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool InitResizeInterface(object resize)
		{
			return ((DSResize)resize).InitIntf();
		}

		/// <summary>
		/// Crop and size values below are stored as given, with no check against the frame size.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetResizeCropLeft(object resize, int value)
		{
			((DSResize)resize).CropLeft = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetResizeCropRight(object resize, int value)
		{
			((DSResize)resize).CropRight = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetResizeCropTop(object resize, int value)
		{
			((DSResize)resize).CropTop = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetResizeWidth(object resize, int width)
		{
			((DSResize)resize).Width = width;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetResizeHeight(object resize, int height)
		{
			((DSResize)resize).Height = height;
		}

		/// <summary>
		/// The resize mode enum is stored without validation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetResizeMode(object resize, VFResizeMode mode)
		{
			((DSResize)resize).Mode = mode;
		}

		/// <summary>
		/// Passes the graph and CLSID to InitCLSID and returns its bool.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool InitBaseFilterClsid(object filter, object graph, Guid clsid)
		{
			return ((DSBaseFilter)filter).InitCLSID((IFilterGraph2)graph, clsid);
		}

		/// <summary>
		/// Returns the bool from the sample grabber's InitIntf.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool InitSampleGrabberInterface(object grabber)
		{
			return ((DSSampleGrabber)grabber).InitIntf();
		}

		/// <summary>
		/// Copies the flag into the sample grabber's OneShot property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSampleGrabberOneShot(object grabber, bool value)
		{
			((DSSampleGrabber)grabber).OneShot = value;
		}

		/// <summary>
		/// Copies the flag into the sample grabber's BufferSamples property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSampleGrabberBufferSamples(object grabber, bool value)
		{
			((DSSampleGrabber)grabber).BufferSamples = value;
		}

		/// <summary>
		/// Calls SetMediaType on the grabber with no arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSampleGrabberMediaType(object grabber)
		{
			((DSSampleGrabber)grabber).SetMediaType();
		}

		/// <summary>
		/// The method selector is an int stored as given.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSampleGrabberMethodToCall(object grabber, int method)
		{
			((DSSampleGrabber)grabber).MethodToCall = method;
		}

		/// <summary>
		/// Copies the flag into the sample grabber's MediaTypeFilled property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSampleGrabberMediaTypeFilled(object grabber, bool value)
		{
			((DSSampleGrabber)grabber).MediaTypeFilled = value;
		}

		/// <summary>
		/// Text used when the audio sample grabber cannot be connected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SampleGrabberConnectFailedMessage()
		{
			return Resources.Resources.Unable_to_connect_audio_sample_grabber;
		}

		/// <summary>
		/// Calls ApplyParameters on the grabber with no arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ApplySampleGrabberParameters(object grabber)
		{
			((DSSampleGrabber)grabber).ApplyParameters();
		}

		/// <summary>
		/// Reads the grabber's SampleRate property and returns it as an int.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetSampleGrabberSampleRate(object grabber)
		{
			return ((DSSampleGrabber)grabber).SampleRate;
		}

		/// <summary>
		/// Reads the grabber's BytesPerSecond property and returns it as an int.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetSampleGrabberBytesPerSecond(object grabber)
		{
			return ((DSSampleGrabber)grabber).BytesPerSecond;
		}

		/// <summary>
		/// VU meter format values are plain ints. For 16-bit stereo PCM at 44100 Hz, the bytes per
		/// second would be 44100 × 2 × 2 = 176400.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetVuMeterBytesPerSecond(object meter, int value)
		{
			((VUMeter)meter).BytesPerSecond = value;
		}

		/// <summary>
		/// In that same format, the block align would be 2 channels × 2 bytes = 4.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetVuMeterBlockAlign(object meter, int value)
		{
			((VUMeter)meter).BlockAlign = value;
		}

		/// <summary>
		/// Progress text for a finished capture source init.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CaptureSourceInitializedMessage()
		{
			return Resources.Resources.Video_capture_device_Init___done;
		}

		/// <summary>
		/// Text used when the crossbar properties cannot be applied.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CrossbarRoutingFailedMessage()
		{
			return Resources.Resources.Unable_to_apply_crossbar_properties;
		}

		/// <summary>
		/// Progress text for a finished device init.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object DeviceInitializedMessage()
		{
			return Resources.Resources.Video_capture_device_InitDevice___done;
		}

		/// <summary>
		/// Generic "done" text from the resources.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object VideoFormatAppliedMessage()
		{
			return Resources.Resources.Done;
		}

		/// <summary>
		/// The frame rate is a double, so fractional rates are kept as given.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetScreenCaptureFrameRate(object capture, double frameRate)
		{
			((DSScreenCapture)capture).FrameRate = frameRate;
		}

		/// <summary>
		/// Copies the flag into the screen capture's FullScreen property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetScreenCaptureFullScreen(object capture, bool value)
		{
			((DSScreenCapture)capture).FullScreen = value;
		}

		/// <summary>
		/// Returns the WinForms primary Screen object, typed as object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPrimaryScreen()
		{
			return Screen.PrimaryScreen;
		}

		/// <summary>
		/// Returns the screen capture wrapper's Intf2 property as object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetScreenCaptureIntf2(object capture)
		{
			return ((DSScreenCapture)capture).Intf2;
		}

		/// <summary>
		/// OpenCL Init takes no graph; its bool is returned as is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool InitOpenCl(object openCl)
		{
			return ((DSOpenCL)openCl).Init();
		}

		/// <summary>
		/// Text used when OpenCL cannot be initialized.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOpenClInitError()
		{
			return Resources.Resources.Unable_to_init_OpenCL;
		}

		/// <summary>
		/// Returns the bool from the video effects wrapper's Init for the graph.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool InitVideoEffectsPro(object effects, object graph)
		{
			return ((DSVideoEffectsPro)effects).Init((IFilterGraph2)graph);
		}

		/// <summary>
		/// Returns the bool from the video effects wrapper's InitIntf.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool InitVideoEffectsProInterface(object effects)
		{
			return ((DSVideoEffectsPro)effects).InitIntf();
		}

		/// <summary>
		/// Property names such as MotionBlue and MotionCHLColor are used exactly as the wrapper
		/// declares them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetVideoEffectsMotionBlue(object effects, bool value)
		{
			((DSVideoEffectsPro)effects).MotionBlue = value;
		}

		/// <summary>
		/// The color is passed as a raw int, with no conversion.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetVideoEffectsMotionChlColor(object effects, int color)
		{
			((DSVideoEffectsPro)effects).MotionCHLColor = color;
		}

		/// <summary>
		/// The matrix width is stored as given, with no bounds check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetVideoEffectsMotionMatrixWidth(object effects, int width)
		{
			((DSVideoEffectsPro)effects).MotionMatrixWidth = width;
		}

		/// <summary>
		/// Copies the flag into MotionDropFramesEnabled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetVideoEffectsMotionDropFramesEnabled(object effects, bool value)
		{
			((DSVideoEffectsPro)effects).MotionDropFramesEnabled = value;
		}

		/// <summary>
		/// Copies the value into ChromaContrastLow.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetVideoEffectsChromaContrastLow(object effects, int value)
		{
			((DSVideoEffectsPro)effects).ChromaContrastLow = value;
		}

		/// <summary>
		/// The image path is stored as a string; a null object is stored as null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetVideoEffectsChromaImageFilename(object effects, object filename)
		{
			((DSVideoEffectsPro)effects).ChromaImageFilename = (string)filename;
		}

		/// <summary>
		/// Removes leading and trailing white space, for example " cam " becomes "cam". A null
		/// input throws NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object TrimString(object text)
		{
			return ((string)text).Trim();
		}

		/// <summary>
		/// Text used when a third-party DirectShow filter's output pin cannot be obtained.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetThirdPartyFilterOutputPinError()
		{
			return Resources.Resources.Unable_to_get_3rd_party_DirectShow_filter_output_pin;
		}

		/// <summary>
		/// Calls Clear on any DSBaseFilter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearBaseFilter(object filter)
		{
			((DSBaseFilter)filter).Clear();
		}

		/// <summary>
		/// WMV encoder settings start here. Each is a direct write to a DSWMVEncoder property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderFilename(object encoder, object filename)
		{
			((DSWMVEncoder)encoder).Filename = (string)filename;
		}

		/// <summary>
		/// The stream mode enum is stored without validation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderAudioMode(object encoder, VFWMVStreamMode mode)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Audio_Mode = mode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderAudioPeakBitrate(object encoder, int bitrate)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Audio_PeakBitrate = bitrate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderAudioStreamPresent(object encoder, bool value)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Audio_StreamPresent = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderProfileDescription(object encoder, object description)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Profile_Description = (string)description;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderProfileLanguage(object encoder, object language)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Profile_Language = (string)language;
		}

		/// <summary>
		/// Copies the name into WMV_Internal_Profile_Name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderInternalProfileName(object encoder, object name)
		{
			((DSWMVEncoder)encoder).WMV_Internal_Profile_Name = (string)name;
		}

		/// <summary>
		/// Copies the name into WMV_V8_Profile_Name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderV8ProfileName(object encoder, object name)
		{
			((DSWMVEncoder)encoder).WMV_V8_Profile_Name = (string)name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderAudioPresent(object encoder, bool value)
		{
			((DSWMVEncoder)encoder).AudioPresent = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderVideoPresent(object encoder, bool value)
		{
			((DSWMVEncoder)encoder).VideoPresent = value;
		}

		/// <summary>
		/// Returns the bool from the WMV encoder's Init for the graph.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool InitWmvEncoder(object encoder, object graph)
		{
			return ((DSWMVEncoder)encoder).Init((IFilterGraph2)graph);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderAudioFormat(object encoder, object format)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Audio_Format = (string)format;
		}

		/// <summary>
		/// The byte parameter limits callers to values from 0 to 255.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderAudioPeakBufferSize(object encoder, byte size)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Audio_PeakBufferSize = size;
		}

		/// <summary>
		/// The language ID string is stored as given, with no format check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderAudioRfc1766LangId(object encoder, object languageId)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Audio_rfc1766langid = (string)languageId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderVideoCodec(object encoder, object codec)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Video_Codec = (string)codec;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderVideoBitrate(object encoder, int bitrate)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Video_Bitrate = bitrate;
		}

		/// <summary>
		/// Smoothness is a byte, so it is limited to 0–255.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderVideoSmoothness(object encoder, byte smoothness)
		{
			((DSWMVEncoder)encoder).WMV_Custom_Video_Smoothness = smoothness;
		}

		/// <summary>
		/// Copies the path into WMV_External_Profile_File_Name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderExternalProfileFileName(object encoder, object fileName)
		{
			((DSWMVEncoder)encoder).WMV_External_Profile_File_Name = (string)fileName;
		}

		/// <summary>
		/// Path.GetTempPath returns the current user's temp folder path, ending with a directory
		/// separator.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTempDirectory()
		{
			return Path.GetTempPath();
		}

		/// <summary>
		/// Copies the width into InputVideoWidth.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderInputVideoWidth(object encoder, int width)
		{
			((DSWMVEncoder)encoder).InputVideoWidth = width;
		}

		/// <summary>
		/// Copies the height into InputVideoHeight.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWmvEncoderInputVideoHeight(object encoder, int height)
		{
			((DSWMVEncoder)encoder).InputVideoHeight = height;
		}

		/// <summary>
		/// Calls ApplyParameters on the WMV encoder with no arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ApplyWmvEncoderParameters(object encoder)
		{
			((DSWMVEncoder)encoder).ApplyParameters();
		}
	}
}
