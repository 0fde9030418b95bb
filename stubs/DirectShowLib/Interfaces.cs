// Stands in for the DirectShow COM interfaces (strmif.h, control.h, qedit.h, vmr9.h, axextend.idl) of DirectShowLib.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    /// <summary>
    /// Declares the DirectShow COM interfaces as plain C# interfaces whose methods return HRESULTs
    /// as int. They lack the ComImport and InterfaceType attributes that DirectShowLib gives them,
    /// so .NET treats them as managed interfaces rather than COM vtables. Many of them declare only
    /// some of the real methods.
    /// </summary>
    public interface IPersist
    {
        int GetClassID(out Guid pClassID);
    }

    public interface IMediaFilter : IPersist
    {
        int Stop();
        int Pause();
        int Run(long tStart);
        int GetState(int dwMilliSecsTimeout, out FilterState filtState);
    }

    public interface IBaseFilter : IMediaFilter
    {
        int EnumPins(out IEnumPins ppEnum);
        int FindPin(string Id, out IPin ppPin);
        int QueryFilterInfo(out FilterInfo pInfo);
        int JoinFilterGraph(IFilterGraph pGraph, string pName);
    }

    public interface IPin
    {
        int Connect(IPin pReceivePin, AMMediaType pmt);
        int ReceiveConnection(IPin pReceivePin, AMMediaType pmt);
        int Disconnect();
        int ConnectedTo(out IPin ppPin);
        int ConnectionMediaType(AMMediaType pmt);
        int QueryPinInfo(out PinInfo pInfo);
        int QueryDirection(out PinDirection pPinDir);
        int QueryAccept(AMMediaType pmt);
        int EnumMediaTypes(out IEnumMediaTypes ppEnum);
    }

    /// <summary>
    /// Only Next is declared here and on the other enumerators, while DirectShow's enumerator
    /// interfaces also have Skip, Reset and Clone.
    /// </summary>
    public interface IEnumPins
    {
        int Next(int cPins, IPin[] ppPins, IntPtr pcFetched);
    }

    public interface IEnumMediaTypes
    {
        int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, IntPtr pcFetched);
    }

    public interface IEnumFilters
    {
        int Next(int cFilters, IBaseFilter[] ppFilter, IntPtr pcFetched);
    }

    public interface IMediaSample
    {
        int GetPointer(out IntPtr ppBuffer);
        int GetActualDataLength();
        int SetMediaType(AMMediaType pMediaType);
    }

    [Guid("56a8689f-0ad4-11ce-b03a-0020af0ba770")]
    public interface IFilterGraph
    {
        int AddFilter(IBaseFilter pFilter, string pName);
        int RemoveFilter(IBaseFilter pFilter);
        int EnumFilters(out IEnumFilters ppEnum);
        int FindFilterByName(string pName, out IBaseFilter ppFilter);
        int ConnectDirect(IPin ppinOut, IPin ppinIn, AMMediaType pmt);
        int Disconnect(IPin ppin);
    }

    [Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770")]
    public interface IGraphBuilder : IFilterGraph
    {
        int Connect(IPin ppinOut, IPin ppinIn);
    }

    [Guid("36b73882-c2c8-11cf-8b46-00805f6cef60")]
    public interface IFilterGraph2 : IGraphBuilder
    {
        int AddSourceFilterForMoniker(IMoniker pMoniker, IBindCtx pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter);
    }

    [Guid("56a868b1-0ad4-11ce-b03a-0020af0ba770")]
    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
        int GetState(int msTimeout, out FilterState pfs);
    }

    [Guid("56a868b6-0ad4-11ce-b03a-0020af0ba770")]
    public interface IMediaEvent
    {
        int WaitForCompletion(int msTimeout, out EventCode pEvCode);
    }

    /// <summary>
    /// This interface has no members, unlike DirectShow's IMediaSeeking, which declares the
    /// position, rate and capability methods.
    /// </summary>
    [Guid("36b73880-c2c8-11cf-8b46-00805f6cef60")]
    public interface IMediaSeeking
    {
    }

    public interface IVideoWindow
    {
        int put_WindowStyle(WindowStyle windowStyle);
        int put_Visible(OABool visible);
        int put_Owner(IntPtr owner);
        int SetWindowPosition(int left, int top, int width, int height);
    }

    public interface IBasicVideo
    {
        int SetSourcePosition(int Left, int Top, int Width, int Height);
        int SetDestinationPosition(int Left, int Top, int Width, int Height);
        int GetVideoSize(out int pWidth, out int pHeight);
    }

    public interface IBasicAudio
    {
        int put_Volume(int lVolume);
        int get_Volume(out int plVolume);
        int put_Balance(int lBalance);
        int get_Balance(out int plBalance);
    }

    /// <summary>
    /// RenderStream, GetFiltergraph, AllocCapFile, CopyCaptureFile, FindPin and ControlStream of
    /// the real interface are not declared.
    /// </summary>
    [Guid("93E5A4E0-2D50-11d2-ABFA-00A0C9C6E38D")]
    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder pfg);
        int SetOutputFileName(Guid pType, string lpstrFile, out IBaseFilter ppbf, out IFileSinkFilter ppSink);
        int FindInterface(DsGuid pCategory, DsGuid pType, IBaseFilter pbf, Guid riid, out object ppint);
    }

    [Guid("a2104830-7c70-11cf-8bce-00aa00a3f1a6")]
    public interface IFileSinkFilter
    {
        int SetFileName(string pszFileName, AMMediaType pmt);
    }

    [Guid("6B652FFF-11FE-4fce-92AD-0266B5D7C78F")]
    public interface ISampleGrabber
    {
        int SetOneShot(bool OneShot);
        int SetMediaType(AMMediaType pmt);
        int GetConnectedMediaType(AMMediaType pmt);
        int SetBufferSamples(bool BufferThem);
        int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
    }

    [Guid("0579154A-2B53-4994-B0D0-E773148EFF85")]
    public interface ISampleGrabberCB
    {
        int SampleCB(double SampleTime, IMediaSample pSample);
        int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
    }

    [Guid("C6E13340-30AC-11d0-A18C-00A0C9118956")]
    public interface IAMStreamConfig
    {
        int SetFormat(AMMediaType pmt);
        int GetFormat(out AMMediaType pmt);
        int GetNumberOfCapabilities(out int piCount, out int piSize);
        int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC);
    }

    /// <summary>
    /// The Connect method has no counterpart in DirectShow's IAMCrossbar, which routes only through
    /// Route.
    /// </summary>
    [Guid("C6E13380-30AC-11d0-A18C-00A0C9118956")]
    public interface IAMCrossbar
    {
        int get_PinCounts(out int OutputPinCount, out int InputPinCount);
        int CanRoute(int OutputPinIndex, int InputPinIndex);
        int Route(int OutputPinIndex, int InputPinIndex);
        int get_IsRoutedTo(int OutputPinIndex, out int InputPinIndex);
        int get_CrossbarPinInfo(bool IsInputPin, int PinIndex, out int PinIndexRelated, out PhysicalConnectorType PhysicalType);
        int Connect(int OutputPinIndex, int InputPinIndex);
    }

    [Guid("211A8761-03AC-11d1-8D13-00AA00BD8339")]
    public interface IAMTuner
    {
        int put_Channel(int lChannel, AMTunerSubChannel lVideoSubChannel, AMTunerSubChannel lAudioSubChannel);
        int get_Channel(out int plChannel, out AMTunerSubChannel plVideoSubChannel, out AMTunerSubChannel plAudioSubChannel);
        int ChannelMinMax(out int lChannelMin, out int lChannelMax);
        int put_CountryCode(int lCountryCode);
        int get_CountryCode(out int plCountryCode);
        int SignalPresent(out AMTunerSignalStrength plSignalStrength);
        int put_Mode(AMTunerModeType lMode);
        int get_Mode(out AMTunerModeType plMode);
        int GetAvailableModes(out AMTunerModeType plModes);
    }

    [Guid("211A8766-03AC-11d1-8D13-00AA00BD8339")]
    public interface IAMTVTuner : IAMTuner
    {
        int get_TVFormat(out AnalogVideoStandard plAnalogVideoStandard);
        int get_NumInputConnections(out int plNumInputConnections);
        int put_InputType(int lIndex, TunerInputType InputType);
        int get_InputType(int lIndex, out TunerInputType pInputType);
        int get_ConnectInput(out int plIndex);
        int get_VideoFrequency(out int lFreq);
        int get_AudioFrequency(out int lFreq);
    }

    /// <summary>
    /// This interface has no members, unlike DirectShow's IAMTVAudio, which declares the TV audio
    /// mode methods.
    /// </summary>
    [Guid("83EC1C30-23D1-11d1-99E6-00A0C9560266")]
    public interface IAMTVAudio
    {
    }

    [Guid("C6E13350-30AC-11d0-A18C-00A0C9118956")]
    public interface IAMAnalogVideoDecoder
    {
        int put_TVFormat(AnalogVideoStandard lAnalogVideoStandard);
        int get_TVFormat(out AnalogVideoStandard plAnalogVideoStandard);
        int get_HorizontalLocked(out bool plLocked);
    }

    [Guid("C6E13360-30AC-11d0-A18C-00A0C9118956")]
    public interface IAMVideoProcAmp
    {
        int GetRange(VideoProcAmpProperty Property, out int pMin, out int pMax, out int pSteppingDelta, out int pDefault, out VideoProcAmpFlags pCapsFlags);
        int Set(VideoProcAmpProperty Property, int lValue, VideoProcAmpFlags Flags);
        int Get(VideoProcAmpProperty Property, out int lValue, out VideoProcAmpFlags Flags);
    }

    [Guid("C6E13344-30AC-11d0-A18C-00A0C9118956")]
    public interface IAMDroppedFrames
    {
        int GetNumDropped(out int plDropped);
        int GetNumNotDropped(out int plNotDropped);
    }

    [Guid("A03CD5F0-3045-11cf-8C44-00AA006B6814")]
    public interface IAMExtTransport
    {
        int put_Mode(ExtTransportModes Mode);
        int get_Mode(out ExtTransportModes pMode);
    }

    [Guid("54C39221-8380-11d0-B3F0-00AA003761C5")]
    public interface IAMAudioInputMixer
    {
        int put_MixLevel(double Level);
    }

    [Guid("B196B28B-BAB4-101A-B69C-00AA00341D07")]
    public interface ISpecifyPropertyPages
    {
        int GetPages(out DsCAUUID pPages);
    }

    /// <summary>
    /// QuerySupported of the real interface is not declared.
    /// </summary>
    [Guid("31EFAC30-515C-11d0-A9AA-00AA0061BE93")]
    public interface IKsPropertySet
    {
        int Set(Guid guidPropSet, int dwPropID, IntPtr pInstanceData, int cbInstanceData, IntPtr pPropData, int cbPropData);
        int Get(Guid guidPropSet, int dwPropID, IntPtr pInstanceData, int cbInstanceData, IntPtr pPropData, int cbPropData, out int pcbReturned);
    }

    /// <summary>
    /// SelectedFilter, which DirectShow's callback interface also declares, is missing here.
    /// </summary>
    [Guid("4995f511-9ddb-4f12-bd3b-f04611807b79")]
    public interface IAMGraphBuilderCallback
    {
        int CreatedFilter(IBaseFilter pFil);
    }

    [Guid("fc4801a3-2ba9-11cf-a229-00aa003d7352")]
    public interface IObjectWithSite
    {
        int SetSite(object pUnkSite);
    }

    [Guid("8f43c3cc-3e70-4f44-8d19-2fa8afd5aa75")]
    public interface IVMRWindowlessControl9
    {
        int SetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect);
        int SetAspectRatioMode(VMR9AspectRatioMode AspectRatioMode);
        int SetVideoClippingWindow(IntPtr hwnd);
    }

    [Guid("1a777eaa-47c8-4930-b2c9-8fee1c1b0f3b")]
    public interface IVMRMixerControl9
    {
        int SetAlpha(int dwStreamID, float Alpha);
        int SetOutputRect(int dwStreamID, ref NormalizedRect pRect);
        int GetOutputRect(int dwStreamID, out NormalizedRect pRect);
    }

    [Guid("ced175e5-1935-4820-81bd-ff6ad00c9108")]
    public interface IVMRMixerBitmap9
    {
        int SetAlphaBitmap(ref VMR9AlphaBitmap pBmpParms);
    }

    [Guid("5a804648-4f66-4867-9c43-4f5c822cf1b8")]
    public interface IVMRFilterConfig9
    {
        int SetNumberOfStreams(int dwMaxStreams);
        int SetRenderingMode(VMR9Mode Mode);
    }

    [Guid("a215fb8d-13c2-4f7f-993c-003d6271a459")]
    public interface IVMRDeinterlaceControl9
    {
        int GetNumberOfDeinterlaceModes(ref VMR9VideoDesc lpVideoDescription, ref int lpdwNumDeinterlaceModes, Guid[] lpDeinterlaceModes);
        int GetDeinterlaceModeCaps(Guid lpDeinterlaceMode, ref VMR9VideoDesc lpVideoDescription, ref VMR9DeinterlaceCaps lpDeinterlaceCaps);
        int SetDeinterlaceMode(int dwStreamID, Guid lpDeinterlaceMode);
        int SetDeinterlacePrefs(VMR9DeinterlacePrefs dwDeinterlacePrefs);
    }
}
