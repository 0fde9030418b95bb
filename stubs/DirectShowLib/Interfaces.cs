// Stands in for the DirectShow COM interfaces (strmif.h, control.h, qedit.h, vmr9.h, axextend.idl) of DirectShowLib.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace DirectShowLib
{
    public interface IPersist
    {
        int GetClassID(out Guid pClassID);
    }

    public interface IReferenceClock
    {
        int GetTime(out long pTime);
        int AdviseTime(long baseTime, long streamTime, IntPtr hEvent, out int pdwAdviseCookie);
        int AdvisePeriodic(long startTime, long periodTime, IntPtr hSemaphore, out int pdwAdviseCookie);
        int Unadvise(int dwAdviseCookie);
    }

    public interface IMediaFilter : IPersist
    {
        int Stop();
        int Pause();
        int Run(long tStart);
        int GetState(int dwMilliSecsTimeout, out FilterState filtState);
        int SetSyncSource(IReferenceClock pClock);
        int GetSyncSource(out IReferenceClock pClock);
    }

    public interface IBaseFilter : IMediaFilter
    {
        int EnumPins(out IEnumPins ppEnum);
        int FindPin(string Id, out IPin ppPin);
        int QueryFilterInfo(out FilterInfo pInfo);
        int JoinFilterGraph(IFilterGraph pGraph, string pName);
        int QueryVendorInfo(out string pVendorInfo);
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
        int QueryId(out string Id);
        int QueryAccept(AMMediaType pmt);
        int EnumMediaTypes(out IEnumMediaTypes ppEnum);
        int QueryInternalConnections(IPin[] ppPins, ref int nPin);
        int EndOfStream();
        int BeginFlush();
        int EndFlush();
        int NewSegment(long tStart, long tStop, double dRate);
    }

    public interface IEnumPins
    {
        int Next(int cPins, IPin[] ppPins, IntPtr pcFetched);
        int Skip(int cPins);
        int Reset();
        int Clone(out IEnumPins ppEnum);
    }

    public interface IEnumMediaTypes
    {
        int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, IntPtr pcFetched);
        int Skip(int cMediaTypes);
        int Reset();
        int Clone(out IEnumMediaTypes ppEnum);
    }

    public interface IEnumFilters
    {
        int Next(int cFilters, IBaseFilter[] ppFilter, IntPtr pcFetched);
        int Skip(int cFilters);
        int Reset();
        int Clone(out IEnumFilters ppEnum);
    }

    public interface IMediaSample
    {
        int GetPointer(out IntPtr ppBuffer);
        int GetSize();
        int GetTime(out long pTimeStart, out long pTimeEnd);
        int SetTime(DsLong pTimeStart, DsLong pTimeEnd);
        int IsSyncPoint();
        int SetSyncPoint(bool bIsSyncPoint);
        int IsPreroll();
        int SetPreroll(bool bIsPreroll);
        int GetActualDataLength();
        int SetActualDataLength(int lLen);
        int GetMediaType(out AMMediaType ppMediaType);
        int SetMediaType(AMMediaType pMediaType);
        int IsDiscontinuity();
        int SetDiscontinuity(bool bDiscontinuity);
        int GetMediaTime(out long pTimeStart, out long pTimeEnd);
        int SetMediaTime(DsLong pTimeStart, DsLong pTimeEnd);
    }

    [Guid("56a8689f-0ad4-11ce-b03a-0020af0ba770")]
    public interface IFilterGraph
    {
        int AddFilter(IBaseFilter pFilter, string pName);
        int RemoveFilter(IBaseFilter pFilter);
        int EnumFilters(out IEnumFilters ppEnum);
        int FindFilterByName(string pName, out IBaseFilter ppFilter);
        int ConnectDirect(IPin ppinOut, IPin ppinIn, AMMediaType pmt);
        int Reconnect(IPin ppin);
        int Disconnect(IPin ppin);
        int SetDefaultSyncSource();
    }

    [Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770")]
    public interface IGraphBuilder : IFilterGraph
    {
        int Connect(IPin ppinOut, IPin ppinIn);
        int Render(IPin ppinOut);
        int RenderFile(string lpcwstrFile, string lpcwstrPlayList);
        int AddSourceFilter(string lpcwstrFileName, string lpcwstrFilterName, out IBaseFilter ppFilter);
        int SetLogFile(IntPtr hFile);
        int Abort();
        int ShouldOperationContinue();
    }

    [Guid("36b73882-c2c8-11cf-8b46-00805f6cef60")]
    public interface IFilterGraph2 : IGraphBuilder
    {
        int AddSourceFilterForMoniker(IMoniker pMoniker, IBindCtx pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter);
        int ReconnectEx(IPin ppin, AMMediaType pmt);
        int RenderEx(IPin pPinOut, AMRenderExFlags dwFlags, IntPtr pvContext);
    }

    [Guid("56a868b1-0ad4-11ce-b03a-0020af0ba770")]
    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
        int GetState(int msTimeout, out FilterState pfs);
        int RenderFile(string strFilename);
        int AddSourceFilter(string strFilename, out object ppUnk);
        int get_FilterCollection(out object ppUnk);
        int get_RegFilterCollection(out object ppUnk);
        int StopWhenReady();
    }

    [Guid("56a868b6-0ad4-11ce-b03a-0020af0ba770")]
    public interface IMediaEvent
    {
        int GetEventHandle(out IntPtr hEvent);
        int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout);
        int WaitForCompletion(int msTimeout, out EventCode pEvCode);
        int CancelDefaultHandling(EventCode lEvCode);
        int RestoreDefaultHandling(EventCode lEvCode);
        int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2);
    }

    [Guid("56a868c0-0ad4-11ce-b03a-0020af0ba770")]
    public interface IMediaEventEx : IMediaEvent
    {
        int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData);
        int SetNotifyFlags(NotifyFlags lNoNotifyFlags);
        int GetNotifyFlags(out NotifyFlags lplNoNotifyFlags);
    }

    [Guid("36b73880-c2c8-11cf-8b46-00805f6cef60")]
    public interface IMediaSeeking
    {
        int GetCapabilities(out AMSeekingSeekingCapabilities pCapabilities);
        int CheckCapabilities(ref AMSeekingSeekingCapabilities pCapabilities);
        int IsFormatSupported(Guid pFormat);
        int QueryPreferredFormat(out Guid pFormat);
        int GetTimeFormat(out Guid pFormat);
        int IsUsingTimeFormat(Guid pFormat);
        int SetTimeFormat(Guid pFormat);
        int GetDuration(out long pDuration);
        int GetStopPosition(out long pStop);
        int GetCurrentPosition(out long pCurrent);
        int ConvertTimeFormat(out long pTarget, DsGuid pTargetFormat, long Source, DsGuid pSourceFormat);
        int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags);
        int GetPositions(out long pCurrent, out long pStop);
        int GetAvailable(out long pEarliest, out long pLatest);
        int SetRate(double dRate);
        int GetRate(out double pdRate);
        int GetPreroll(out long pllPreroll);
    }

    public interface IVideoWindow
    {
        int put_Caption(string caption);
        int get_Caption(out string caption);
        int put_WindowStyle(WindowStyle windowStyle);
        int get_WindowStyle(out WindowStyle windowStyle);
        int put_WindowStyleEx(WindowStyleEx windowStyleEx);
        int get_WindowStyleEx(out WindowStyleEx windowStyleEx);
        int put_AutoShow(OABool autoShow);
        int get_AutoShow(out OABool autoShow);
        int put_WindowState(WindowState windowState);
        int get_WindowState(out WindowState windowState);
        int put_Visible(OABool visible);
        int get_Visible(out OABool visible);
        int put_Left(int left);
        int get_Left(out int left);
        int put_Width(int width);
        int get_Width(out int width);
        int put_Top(int top);
        int get_Top(out int top);
        int put_Height(int height);
        int get_Height(out int height);
        int put_Owner(IntPtr owner);
        int get_Owner(out IntPtr owner);
        int put_MessageDrain(IntPtr drain);
        int get_MessageDrain(out IntPtr drain);
        int get_BorderColor(out int color);
        int put_BorderColor(int color);
        int get_FullScreenMode(out OABool fullScreenMode);
        int put_FullScreenMode(OABool fullScreenMode);
        int SetWindowForeground(OABool focus);
        int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
        int SetWindowPosition(int left, int top, int width, int height);
        int GetWindowPosition(out int left, out int top, out int width, out int height);
        int HideCursor(OABool hideCursor);
        int IsCursorHidden(out OABool hideCursor);
    }

    public interface IBasicVideo
    {
        int get_AvgTimePerFrame(out double pAvgTimePerFrame);
        int get_VideoWidth(out int pVideoWidth);
        int get_VideoHeight(out int pVideoHeight);
        int put_SourceLeft(int SourceLeft);
        int get_SourceLeft(out int pSourceLeft);
        int put_SourceWidth(int SourceWidth);
        int get_SourceWidth(out int pSourceWidth);
        int put_SourceTop(int SourceTop);
        int get_SourceTop(out int pSourceTop);
        int put_SourceHeight(int SourceHeight);
        int get_SourceHeight(out int pSourceHeight);
        int SetSourcePosition(int Left, int Top, int Width, int Height);
        int GetSourcePosition(out int pLeft, out int pTop, out int pWidth, out int pHeight);
        int SetDefaultSourcePosition();
        int SetDestinationPosition(int Left, int Top, int Width, int Height);
        int GetDestinationPosition(out int pLeft, out int pTop, out int pWidth, out int pHeight);
        int SetDefaultDestinationPosition();
        int GetVideoSize(out int pWidth, out int pHeight);
        int GetCurrentImage(ref int pBufferSize, IntPtr pDIBImage);
    }

    public interface IBasicAudio
    {
        int put_Volume(int lVolume);
        int get_Volume(out int plVolume);
        int put_Balance(int lBalance);
        int get_Balance(out int plBalance);
    }

    public interface IAMCopyCaptureFileProgress
    {
        int Progress(int iProgress);
    }

    [Guid("93E5A4E0-2D50-11d2-ABFA-00A0C9C6E38D")]
    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder pfg);
        int GetFiltergraph(out IGraphBuilder ppfg);
        int SetOutputFileName(Guid pType, string lpstrFile, out IBaseFilter ppbf, out IFileSinkFilter ppSink);
        int FindInterface(DsGuid pCategory, DsGuid pType, IBaseFilter pbf, Guid riid, out object ppint);
        int RenderStream(DsGuid PinCategory, DsGuid MediaType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
        int ControlStream(DsGuid PinCategory, DsGuid MediaType, IBaseFilter pFilter, DsLong pstart, DsLong pstop, short wStartCookie, short wStopCookie);
        int AllocCapFile(string lpstrFile, long dwlSize);
        int CopyCaptureFile(string lpwstrOld, string lpwstrNew, bool fAllowEscAbort, IAMCopyCaptureFileProgress pFilter);
        int FindPin(object pSource, PinDirection pindir, DsGuid PinCategory, DsGuid MediaType, bool fUnconnected, int ZeroBasedIndex, out IPin ppPin);
    }

    [Guid("a2104830-7c70-11cf-8bce-00aa00a3f1a6")]
    public interface IFileSinkFilter
    {
        int SetFileName(string pszFileName, AMMediaType pmt);
        int GetCurFile(out string pszFileName, AMMediaType pmt);
    }

    [Guid("00855B90-CE1B-11d0-BD4F-00A0C911CE86")]
    public interface IFileSinkFilter2 : IFileSinkFilter
    {
        int SetMode(AMFileSinkFlags dwFlags);
        int GetMode(out AMFileSinkFlags dwFlags);
    }

    [Guid("6B652FFF-11FE-4fce-92AD-0266B5D7C78F")]
    public interface ISampleGrabber
    {
        int SetOneShot(bool OneShot);
        int SetMediaType(AMMediaType pmt);
        int GetConnectedMediaType(AMMediaType pmt);
        int SetBufferSamples(bool BufferThem);
        int GetCurrentBuffer(ref int pBufferSize, IntPtr pBuffer);
        int GetCurrentSample(out IMediaSample ppSample);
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

    public interface IAMTunerNotification
    {
        int OnEvent(AMTunerEventType Event);
    }

    [Guid("211A8761-03AC-11d1-8D13-00AA00BD8339")]
    public interface IAMTuner
    {
        int put_Channel(int lChannel, AMTunerSubChannel lVideoSubChannel, AMTunerSubChannel lAudioSubChannel);
        int get_Channel(out int plChannel, out AMTunerSubChannel plVideoSubChannel, out AMTunerSubChannel plAudioSubChannel);
        int ChannelMinMax(out int lChannelMin, out int lChannelMax);
        int put_CountryCode(int lCountryCode);
        int get_CountryCode(out int plCountryCode);
        int put_TuningSpace(int lTuningSpace);
        int get_TuningSpace(out int plTuningSpace);
        int Logon(IntPtr hCurrentUser);
        int Logout();
        int SignalPresent(out AMTunerSignalStrength plSignalStrength);
        int put_Mode(AMTunerModeType lMode);
        int get_Mode(out AMTunerModeType plMode);
        int GetAvailableModes(out AMTunerModeType plModes);
        int RegisterNotificationCallBack(IAMTunerNotification pNotify, AMTunerEventType lEvents);
        int UnRegisterNotificationCallBack(IAMTunerNotification pNotify);
    }

    [Guid("211A8766-03AC-11d1-8D13-00AA00BD8339")]
    public interface IAMTVTuner : IAMTuner
    {
        int get_AvailableTVFormats(out AnalogVideoStandard lAnalogVideoStandard);
        int get_TVFormat(out AnalogVideoStandard plAnalogVideoStandard);
        int AutoTune(int lChannel, out int plFoundSignal);
        int StoreAutoTune();
        int get_NumInputConnections(out int plNumInputConnections);
        int put_InputType(int lIndex, TunerInputType InputType);
        int get_InputType(int lIndex, out TunerInputType pInputType);
        int put_ConnectInput(int lIndex);
        int get_ConnectInput(out int plIndex);
        int get_VideoFrequency(out int lFreq);
        int get_AudioFrequency(out int lFreq);
    }

    [Guid("83EC1C30-23D1-11d1-99E6-00A0C9560266")]
    public interface IAMTVAudio
    {
        int GetHardwareSupportedTVAudioModes(out TVAudioMode plModes);
        int GetAvailableTVAudioModes(out TVAudioMode plModes);
        int get_TVAudioMode(out TVAudioMode plMode);
        int put_TVAudioMode(TVAudioMode lMode);
        int RegisterNotificationCallBack(IAMTunerNotification pNotify, AMTunerEventType lEvents);
        int UnRegisterNotificationCallBack(IAMTunerNotification pNotify);
    }

    [Guid("C6E13350-30AC-11d0-A18C-00A0C9118956")]
    public interface IAMAnalogVideoDecoder
    {
        int get_AvailableTVFormats(out AnalogVideoStandard lAnalogVideoStandard);
        int put_TVFormat(AnalogVideoStandard lAnalogVideoStandard);
        int get_TVFormat(out AnalogVideoStandard plAnalogVideoStandard);
        int get_HorizontalLocked(out bool plLocked);
        int put_VCRHorizontalLocking(bool lVCRHorizontalLocking);
        int get_VCRHorizontalLocking(out bool plVCRHorizontalLocking);
        int get_NumberOfLines(out int plNumberOfLines);
        int put_OutputEnable(bool lOutputEnable);
        int get_OutputEnable(out bool plOutputEnable);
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
        int GetDroppedInfo(int lSize, int[] plArray, out int plNumCopied);
        int GetAverageFrameSize(out int plAverageSize);
    }

    [Guid("B5730A90-1A2C-11cf-8C23-00AA006B6814")]
    public interface IAMExtDevice
    {
        int GetCapability(int Capability, out int pValue, out double pdblValue);
        int get_ExternalDeviceID(out string ppszData);
        int get_ExternalDeviceVersion(out string ppszData);
        int put_DevicePower(int PowerMode);
        int get_DevicePower(out int pPowerMode);
        int Calibrate(IntPtr hEvent, int Mode, out int pStatus);
        int put_DevicePort(int DevicePort);
        int get_DevicePort(out int pDevicePort);
    }

    [Guid("A03CD5F0-3045-11cf-8C44-00AA006B6814")]
    public interface IAMExtTransport
    {
        int GetCapability(int Capability, out int pValue, out double pdblValue);
        int put_MediaState(int State);
        int get_MediaState(out int pState);
        int put_LocalControl(int State);
        int get_LocalControl(out int pState);
        int GetStatus(int StatusItem, out int pValue);
        int put_Mode(ExtTransportModes Mode);
        int get_Mode(out ExtTransportModes pMode);
        int put_Rate(double dblRate);
        int get_Rate(out double pdblRate);
    }

    [Guid("54C39221-8380-11d0-B3F0-00AA003761C5")]
    public interface IAMAudioInputMixer
    {
        int put_Enable(bool fEnable);
        int get_Enable(out bool pfEnable);
        int put_Mono(bool fMono);
        int get_Mono(out bool pfMono);
        int put_MixLevel(double Level);
        int get_MixLevel(out double pLevel);
        int put_Pan(double Pan);
        int get_Pan(out double pPan);
        int put_Loudness(bool fLoudness);
        int get_Loudness(out bool pfLoudness);
        int put_Treble(double Treble);
        int get_Treble(out double pTreble);
        int get_TrebleRange(out double pRange);
        int put_Bass(double Bass);
        int get_Bass(out double pBass);
        int get_BassRange(out double pRange);
    }

    [Guid("D8D715A3-6E5E-11D0-B3F0-00AA003761C5")]
    public interface IAMVfwCompressDialogs
    {
        int ShowDialog(VfwCompressDialogs iDialog, IntPtr hwnd);
        int GetState(IntPtr pState, ref int pcbState);
        int SetState(IntPtr pState, int cbState);
        int SendDriverMessage(int uMsg, long dw1, long dw2);
    }

    [Guid("B196B28B-BAB4-101A-B69C-00AA00341D07")]
    public interface ISpecifyPropertyPages
    {
        int GetPages(out DsCAUUID pPages);
    }

    [Guid("56ED71A0-AF5F-11D0-B3F0-00AA003761C5")]
    public interface IAMBufferNegotiation
    {
        int SuggestAllocatorProperties(AllocatorProperties pprop);
        int GetAllocatorProperties(AllocatorProperties pprop);
    }

    [Guid("5ACD6AA0-F482-11ce-8B67-00AA00A3F1A6")]
    public interface IConfigAviMux
    {
        int SetMasterStream(int iStream);
        int GetMasterStream(out int pStream);
        int SetOutputCompatibilityIndex(bool fOldIndex);
        int GetOutputCompatibilityIndex(out bool pfOldIndex);
    }

    [Guid("BEE3D220-157B-11d0-BD23-00A0C911CE86")]
    public interface IConfigInterleaving
    {
        int put_Mode(InterleavingMode mode);
        int get_Mode(out InterleavingMode pMode);
        int put_Interleaving(ref long prtInterleave, ref long prtPreroll);
        int get_Interleaving(out long prtInterleave, out long prtPreroll);
    }

    [Guid("d18e17a0-aacb-11d0-afb0-00aa00b67a42")]
    public interface IDVEnc
    {
        int get_IFormatResolution(out DVEncoderVideoFormat VideoFormat, out DVEncoderFormat DVFormat, out DVEncoderResolution Resolution, byte fDVInfo, out DVInfo sDVInfo);
        int put_IFormatResolution(DVEncoderVideoFormat VideoFormat, DVEncoderFormat DVFormat, DVEncoderResolution Resolution, byte fDVInfo, DVInfo sDVInfo);
    }

    [Guid("C6E13343-30AC-11d0-A18C-00A0C9118956")]
    public interface IAMVideoCompression
    {
        int put_KeyFrameRate(int KeyFrameRate);
        int get_KeyFrameRate(out int pKeyFrameRate);
        int put_PFramesPerKeyFrame(int PFramesPerKeyFrame);
        int get_PFramesPerKeyFrame(out int pPFramesPerKeyFrame);
        int put_Quality(double Quality);
        int get_Quality(out double pQuality);
        int put_WindowSize(long WindowSize);
        int get_WindowSize(out long pWindowSize);
        int GetInfo(StringBuilder pszVersion, ref int pcbVersion, StringBuilder pszDescription, ref int pcbDescription, out int pDefaultKeyFrameRate, out int pDefaultPFramesPerKey, out double pDefaultQuality, out CompressionCaps pCapabilities);
        int OverrideKeyFrame(int FrameNumber);
        int OverrideFrameSize(int FrameNumber, int Size);
    }

    [Guid("31EFAC30-515C-11d0-A9AA-00AA0061BE93")]
    public interface IKsPropertySet
    {
        int Set(Guid guidPropSet, int dwPropID, IntPtr pInstanceData, int cbInstanceData, IntPtr pPropData, int cbPropData);
        int Get(Guid guidPropSet, int dwPropID, IntPtr pInstanceData, int cbInstanceData, IntPtr pPropData, int cbPropData, out int pcbReturned);
        int QuerySupported(Guid guidPropSet, int dwPropID, out KSPropertySupport pTypeSupport);
    }

    [Guid("2dd74950-a890-11d1-abe8-00a0c905f375")]
    public interface IAMFilterMiscFlags
    {
        AMFilterMiscFlags GetMiscFlags();
    }

    [Guid("8E1C39A1-DE53-11cf-AA63-0080C744528D")]
    public interface IAMOpenProgress
    {
        int QueryProgress(out long pllTotal, out long pllCurrent);
        int AbortOperation();
    }

    [Guid("4995f511-9ddb-4f12-bd3b-f04611807b79")]
    public interface IAMGraphBuilderCallback
    {
        int SelectedFilter(IMoniker pMon);
        int CreatedFilter(IBaseFilter pFil);
    }

    [Guid("fc4801a3-2ba9-11cf-a229-00aa003d7352")]
    public interface IObjectWithSite
    {
        int SetSite(object pUnkSite);
        int GetSite(Guid riid, out object ppvSite);
    }

    [Guid("8f43c3cc-3e70-4f44-8d19-2fa8afd5aa75")]
    public interface IVMRWindowlessControl9
    {
        int GetNativeVideoSize(out int lpWidth, out int lpHeight, out int lpARWidth, out int lpARHeight);
        int GetMinIdealVideoSize(out int lpWidth, out int lpHeight);
        int GetMaxIdealVideoSize(out int lpWidth, out int lpHeight);
        int SetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect);
        int GetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect);
        int GetAspectRatioMode(out VMR9AspectRatioMode lpAspectRatioMode);
        int SetAspectRatioMode(VMR9AspectRatioMode AspectRatioMode);
        int SetVideoClippingWindow(IntPtr hwnd);
        int RepaintVideo(IntPtr hwnd, IntPtr hdc);
        int DisplayModeChanged();
        int GetCurrentImage(out IntPtr lpDib);
        int SetBorderColor(int Clr);
        int GetBorderColor(out int lpClr);
    }

    [Guid("1a777eaa-47c8-4930-b2c9-8fee1c1b0f3b")]
    public interface IVMRMixerControl9
    {
        int SetAlpha(int dwStreamID, float Alpha);
        int GetAlpha(int dwStreamID, out float pAlpha);
        int SetZOrder(int dwStreamID, int dwZ);
        int GetZOrder(int dwStreamID, out int pZ);
        int SetOutputRect(int dwStreamID, ref NormalizedRect pRect);
        int GetOutputRect(int dwStreamID, out NormalizedRect pRect);
        int SetBackgroundClr(int ClrBkg);
        int GetBackgroundClr(out int lpClrBkg);
        int SetMixingPrefs(VMR9MixerPrefs dwMixerPrefs);
        int GetMixingPrefs(out VMR9MixerPrefs pdwMixerPrefs);
    }

    [Guid("ced175e5-1935-4820-81bd-ff6ad00c9108")]
    public interface IVMRMixerBitmap9
    {
        int SetAlphaBitmap(ref VMR9AlphaBitmap pBmpParms);
        int UpdateAlphaBitmapParameters(ref VMR9AlphaBitmap pBmpParms);
        int GetAlphaBitmapParameters(out VMR9AlphaBitmap pBmpParms);
    }

    [Guid("5a804648-4f66-4867-9c43-4f5c822cf1b8")]
    public interface IVMRFilterConfig9
    {
        int SetImageCompositor(object lpVMRImgCompositor);
        int SetNumberOfStreams(int dwMaxStreams);
        int GetNumberOfStreams(out int pdwMaxStreams);
        int SetRenderingPrefs(VMR9RenderPrefs dwRenderFlags);
        int GetRenderingPrefs(out VMR9RenderPrefs pdwRenderFlags);
        int SetRenderingMode(VMR9Mode Mode);
        int GetRenderingMode(out VMR9Mode Mode);
    }

    [Guid("a215fb8d-13c2-4f7f-993c-003d6271a459")]
    public interface IVMRDeinterlaceControl9
    {
        int GetNumberOfDeinterlaceModes(ref VMR9VideoDesc lpVideoDescription, ref int lpdwNumDeinterlaceModes, Guid[] lpDeinterlaceModes);
        int GetDeinterlaceModeCaps(Guid lpDeinterlaceMode, ref VMR9VideoDesc lpVideoDescription, ref VMR9DeinterlaceCaps lpDeinterlaceCaps);
        int GetDeinterlaceMode(int dwStreamID, out Guid lpDeinterlaceMode);
        int SetDeinterlaceMode(int dwStreamID, Guid lpDeinterlaceMode);
        int GetDeinterlacePrefs(out VMR9DeinterlacePrefs lpdwDeinterlacePrefs);
        int SetDeinterlacePrefs(VMR9DeinterlacePrefs dwDeinterlacePrefs);
        int GetActualDeinterlaceMode(int dwStreamID, out Guid lpDeinterlaceMode);
    }
}
