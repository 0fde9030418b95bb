using DirectShowLib;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.AForge;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
	/// <summary>
	/// Slave graph
	/// </summary>
	public sealed partial class VideoCaptureSlave : IDisposable
	{
		#region Video Capture Properties

		/// <summary>
		/// Return TV tuner (for TV tuner device) if available
		/// </summary>
		public string Video_CaptureDevice_TV_Tuner_Name()
		{
			// Any exception, a missing device name or a live graph yields an empty string, as in
			// the other fills that build a temporary graph.
			string result = string.Empty;

			try
			{
				if (!string.IsNullOrEmpty(Video_CaptureDevice))
				{
					if (Status == VFVideoCaptureStatus.Created)
					{
						// A temporary graph is built only when the cached source belongs to
						// another device. Otherwise the cached TVTuner value is returned as is.
						if (videoCaptureSource.Name != Video_CaptureDevice)
						{
							if (!string.IsNullOrEmpty(videoCaptureSource.Name))
							{
								// The previous source, graph and builder are released before they
								// are replaced, so their COM references are not left behind.
								videoCaptureSource.Clear();

								if (filterGraph != null)
								{
									DSHelper.ReleaseCOM(filterGraph);
									filterGraph = null;
								}

								if (captureGraphBuilder != null)
								{
									DSHelper.ReleaseCOM(captureGraphBuilder);
									captureGraphBuilder = null;
								}
							}

							videoCaptureSource = new DSVideoCaptureSource();

							filterGraph = (IFilterGraph2)new FilterGraph();
							captureGraphBuilder = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();

							// The builder must be attached to the graph before the source is
							// configured and created in it.
							captureGraphBuilder.SetFiltergraph(filterGraph);

							ConfigureVideoSource(ref videoCaptureSource);

							// TempMode is set before CreateDevice, so the device is created with
							// it in effect.
							videoCaptureSource.TempMode = true;

							videoCaptureSource.CreateDevice(filterGraph);
						}

						result = videoCaptureSource.TVTuner;
					}
				}
			}
			catch
			{
			}

			return result;
		}

		/// <summary>
		/// Gets the range and default values of a hardware adjustment property, such as contrast, brightness, hue, gamma, sharpness, backlight compensation, gain, saturation etc.
		/// </summary>
		/// <param name="adjustType">Hardware adjustment type</param>
		/// <param name="min">Minimum value</param>
		/// <param name="max">Maximum value</param>
		/// <param name="steppingDelta">Step given as delta</param>
		/// <param name="default">Default/neutral value</param>
		/// <param name="auto">Auto adjust</param>
		/// <returns>
		/// Returns True if successful, False if failed.	
		/// </returns>
		public bool Video_CaptureDevice_VideoAdjust_GetRanges(VFVideoHardwareAdjustment adjustType, out int min, out int max, out int steppingDelta, out int @default, out bool auto)
		{
			bool result = false;

			// Out parameters are assigned up front so that every return path, including a caught
			// exception, reports zeros and false.
			min = 0;
			max = 0;
			steppingDelta = 0;
			@default = 0;
			auto = false;

			try
			{
				// A live capture source is preferred. Without one, a throwaway graph is built only
				// to query the named device.
				if (captureSource != null)
				{
					result = captureSource.VideoAdjust_GetRanges(adjustType, out min, out max, out steppingDelta, out @default, out auto);
				}
				else
				{
					IFilterGraph2 graph = (IFilterGraph2)new FilterGraph();
					IBaseFilter videoInputDevice = DSTools.FindInputDevice(graph, FilterCategory.VideoInputDevice, Video_CaptureDevice);

					if (videoInputDevice != null)
					{
						IAMVideoProcAmp vidProcAmp = videoInputDevice as IAMVideoProcAmp;
						if (vidProcAmp != null)
						{
							// The cast keeps the numeric value, so each VFVideoHardwareAdjustment
							// member is queried as the VideoProcAmpProperty with the same number.
							VideoProcAmpProperty vidProp = (VideoProcAmpProperty)adjustType;

							min = 0;
							max = 0;
							steppingDelta = 0;
							@default = 0;

							VideoProcAmpFlags aFlag;
							int hr;

							hr = vidProcAmp.GetRange(vidProp, out min, out max, out steppingDelta, out @default, out aFlag);

							// Auto is reported only when the Auto flag is among the capability flags.
							if ((aFlag & VideoProcAmpFlags.Auto) != 0)
							{
								auto = true;
							}

							// Only S_OK (0) counts as success. Any other HRESULT, including
							// S_FALSE (1), gives false.
							if (hr == 0)
							{
								result = true;
							}

							DSHelper.ReleaseCOM(videoInputDevice);
							DSHelper.ReleaseCOM(graph);
							DSHelper.ReleaseCOM(vidProcAmp);
						}
						else
						{
							DSHelper.ReleaseCOM(videoInputDevice);
							DSHelper.ReleaseCOM(graph);

							return false;
						}
					}
					else
					{
						DSHelper.ReleaseCOM(graph);
					}
				}
			}
			catch
			{
			}

			return result;
		}

		/// <summary>
		/// Gets the value of a hardware adjustment property, such as contrast, brightness, hue, gamma, sharpness, backlight compensation, gain, saturation etc.
		/// </summary>
		/// <returns>Returns True if successful, False if failed.</returns>
		public bool Video_CaptureDevice_VideoAdjust_GetValue(VFVideoHardwareAdjustment adjustType, out int value, out bool auto)
		{
			value = 0;
			auto = false;

			// There is no fallback here, so without a live source the result is false with value 0
			// and auto false.
			if (captureSource == null)
			{
				return false;
			}
			else
			{
				return captureSource.VideoAdjust_GetValue(adjustType, out value, out auto);
			}
		}

		/// <summary>
		/// Sets the value of a hardware adjustment property, such as contrast, brightness, hue, gamma, sharpness, backlight compensation, gain, saturation etc.
		/// </summary>
		/// <param name="adjustType">Hardware adjustment type</param>
		/// <param name="value">Value</param>
		/// <param name="auto">Auto adjust</param>
		/// <returns>Returns True if successful, False if failed.</returns>
		public bool Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment adjustType, int value, bool auto)
		{
			if (captureSource == null)
				return false;
			else
				return captureSource.VideoAdjust_SetValue(adjustType, value, auto);
		}

		/// <summary>
		/// Returns list of names of installed video codecs.
		/// </summary>
		public List<string> Video_Codecs()
		{
			// This returns the internal list itself, so callers that change it change the stored
			// codec names.
			return videoCompressorNames;
		}

		/// <summary>
		/// Check if certified codec has custom dialog (True) or not (False).
		/// </summary>
		/// <param name="name">Codec name.</param>
		/// <param name="pageType">Property page</param>
		public static bool Video_Codec_Has_Dialog(string name, VFPropertyPage pageType)
		{
			try
			{
				bool result;

				result = MediaFramework.DS.FilterGraphTools.HasFilterPropertyPage(name,
					FilterCategory.VideoCompressorCategory, pageType);
				return result;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Show custom dialog for certified codec.
		/// </summary>
		/// <param name="parent">Parent window.</param>
		/// <param name="name">Codec name.</param>
		/// <param name="pageType">Property page</param>
		public static void Video_Codec_Show_Dialog(IntPtr parent, string name, VFPropertyPage pageType)
		{
			try
			{
				MediaFramework.DS.FilterGraphTools.ShowFilterPropertyPage(parent, name,
					FilterCategory.VideoCompressorCategory, pageType);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Add video filter for preview. This property change is instant and can be done at runtime.
		/// </summary>
		/// <param name="name">Video filter name.</param>
		public void Video_Filters_Add(string name)
		{
			// Duplicate names are not checked and are stored again.
			videoFilterNames.Add(name);
		}

		/// <summary>
		/// Clear video filters list.
		/// </summary>
		public void Video_Filters_Clear()
		{
			videoFilterNames.Clear();
		}

		/// <summary>
		/// Delete video filter from preview filters.
		/// </summary>
		public bool Video_Filters_Delete(string name)
		{
			// Remove drops only the first match, so a name added twice still remains once
			// afterwards.
			if (videoFilterNames.IndexOf(name) != -1)
			{
				videoFilterNames.Remove(name);

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// VMR-9 only
		/// </summary>
		public void Video_Renderer_Deinterlace_Modes_Fill()
		{
			IFilterGraph2 graph = null;
			IBaseFilter vmr9Filter = null;
			IVMRDeinterlaceControl9 vmrDeinterlaceControl = null;
			IVMRFilterConfig9 vmrFilterConfig = null;
			VMR9VideoDesc videoDesc = new VMR9VideoDesc();
			VMR9DeinterlaceCaps deinterlaceCaps = new VMR9DeinterlaceCaps();
			int count = 0;
			int hr = 0;
			Guid[] guids = null;
			int i;
			string s;
			VMR9DeinterlaceCaps caps = new VMR9DeinterlaceCaps();

			try
			{
				// The list is cleared first, so any early return leaves it empty rather than
				// holding stale modes.
				deinterlaceModes.Clear();

				if (Video_Renderer == VFVideoRenderer.VideoMixingRenderer9)
				{
					Guid clsidVMR9 = new Guid(Video_Renderers.VMR9_Clsid);

					graph = (IFilterGraph2)new FilterGraph();
					vmr9Filter = MediaFramework.DS.FilterGraphTools.AddFilterFromClsid(graph, clsidVMR9, Video_Renderers.EVR_Name);

					if (vmr9Filter == null)
						return;

					vmrFilterConfig = vmr9Filter as IVMRFilterConfig9;

					if (vmrFilterConfig == null)
						return;

					vmrFilterConfig.SetRenderingMode(VMR9Mode.Windowless);
					vmrFilterConfig.SetNumberOfStreams(1);

					vmrDeinterlaceControl = vmr9Filter as IVMRDeinterlaceControl9;

					if (vmrDeinterlaceControl != null)
					{
						videoDesc = new VMR9VideoDesc();
						// The dwSize fields must hold the marshalled struct size before the
						// structs are handed to the renderer.
						videoDesc.dwSize = Marshal.SizeOf(typeof(VMR9VideoDesc));
						// This describes a 768x576 field-interleaved, even-field-first source.
						// Input is 25000/1000 = 25 samples per second and output is 50000/1000 =
						// 50 frames per second, so each field becomes its own frame.
						videoDesc.dwSampleWidth = 768;
						videoDesc.dwSampleHeight = 576;
						videoDesc.SampleFormat = VMR9SampleFormat.FieldInterleavedEvenFirst;
						videoDesc.InputSampleFreq.dwNumerator = 25000;
						videoDesc.InputSampleFreq.dwDenominator = 1000;
						videoDesc.OutputFrameFreq.dwNumerator = 50000;
						videoDesc.OutputFrameFreq.dwDenominator = 1000;
						deinterlaceCaps = new VMR9DeinterlaceCaps();

						deinterlaceCaps.dwSize = Marshal.SizeOf(typeof(VMR9DeinterlaceCaps));

						// The first call passes a null array and only reports how many modes
						// exist. The second call fills the array sized from that count.
						hr = vmrDeinterlaceControl.GetNumberOfDeinterlaceModes(ref videoDesc, ref count, null);

						guids = new Guid[count];

						if (hr == 0 && count > 0)
						{
							vmrDeinterlaceControl.GetNumberOfDeinterlaceModes(ref videoDesc, ref count, guids);
						}
					}
					else
					{
						return;
					}
				}
				else
				{
					deinterlaceModes.Clear();
					return;
				}

				caps = deinterlaceCaps;

				if (hr == 0)
				{
					for (i = 0; i < count; i++)
					{
						vmrDeinterlaceControl.GetDeinterlaceModeCaps(guids[i], ref videoDesc, ref caps);

						s = caps.DeinterlaceTechnology.ToString();

						// Different modes can report the same technology, so each name is added
						// only once.
						if (deinterlaceModes.IndexOf(s) == -1)
						{
							deinterlaceModes.Add(s);
						}
					}
				}
			}
			finally
			{
				DSHelper.ReleaseCOM(vmr9Filter);
				DSHelper.ReleaseCOM(graph);
			}
		}

		/// <summary>
		/// VMR-9 only
		/// </summary>
		public List<string> Video_Renderer_Deinterlace_Modes()
		{
			return deinterlaceModes;
		}

		#endregion

		#region Video Processor Motion Detector

		/// <summary>
		/// Update motion detector with current settings
		/// </summary>
		public void AForge_Motion_Detection_UpdateSettings()
		{
			// Changes to the AForge_Motion_Detection properties are pushed to the detector here.
			// Nothing happens while no detector exists.
			if (motionDetector != null)
			{
				motionDetector.ProcessorType = this.AForge_Motion_Detection_ProcessorType;
				motionDetector.DetectorType = this.AForge_Motion_Detection_DetectorType;
				motionDetector.DifferenceThreshold = this.AForge_Motion_Detection_DifferenceThreshold;
				motionDetector.SuppressNoise = this.AForge_Motion_Detection_SuppressNoise;
				motionDetector.KeepObjectsEdges = this.AForge_Motion_Detection_KeepObjectsEdges;
				motionDetector.HighlightColor = this.AForge_Motion_Detection_HighlightColor;
				motionDetector.HighlightMotionRegions = this.AForge_Motion_Detection_HighlightMotionRegions;
				motionDetector.MinObjectsHeight = this.AForge_Motion_Detection_MinObjectsHeight;
				motionDetector.MinObjectsWidth = this.AForge_Motion_Detection_MinObjectsWidth;
				motionDetector.GridHeight = this.AForge_Motion_Detection_GridHeight;
				motionDetector.GridWidth = this.AForge_Motion_Detection_GridWidth;
				motionDetector.HighlightMotionGrid = this.AForge_Motion_Detection_HighlightMotionGrid;
				motionDetector.MotionAmountToHighlight = this.AForge_Motion_Detection_MotionAmountToHighlight;
			}
		}
		#endregion

		#region BDA video capture source (currently not supported)

		/// <summary>
		/// BDA tuner - set parameters
		/// </summary>
		public void BDA_SetParameters()
		{

		}

		/// <summary>
		/// BDA tuner - get parameters
		/// </summary>
		public void BDA_GetParameters()
		{

		}

		#endregion

		#region Separate Capture

		/// <summary>
		/// Run slave capture.
		/// </summary>
		public bool SeparateCapture_Start()
		{
			bool result = false;

			try
			{
				if (SeparateCapture_Enabled)
				{
					if (separateControl != null)
					{
						int hr = 0;
						string error;

						hr = separateControl.Run();
						if (hr != 0)
						{
							error = Resources.Resources.Unable_to_run_GMF_graph;
							Log(error);
						}

						// The graph is run before it is bridged. Start connects the sink to the
						// source, and Stop reverses this by bridging null, null before stopping
						// the graph.
						hr = bridgeController.BridgeGraphs(bridgeSinkFilter.Filter, bridgeSourceFilter.Filter);

						if (hr != 0)
						{
							error = Resources.Resources.Unable_to_bridge_graphs_in_GMF;
							Log(error);
						}

						// Run and bridge failures are only logged, so this still returns true once
						// separateControl exists.
						result = true;
					}
					else
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
			}
			catch (Exception e)
			{
				string s = Resources.Resources.Exception_Generic;
				Log(s);

				result = false;
			}

			return result;
		}
		/// <summary>
		/// Stop slave recording
		/// </summary>
		public bool SeparateCapture_Stop()
		{
			bool result = false;

			try
			{
				if (SeparateCapture_Enabled)
				{
					if (separateControl != null)
					{
						int hr = 0;
						string error;

						// Passing null, null disconnects the bridge before the graph is stopped.
						hr = bridgeController.BridgeGraphs(null, null);

						if (hr != 0)
						{
							error = Resources.Resources.Unable_to_bridge_graphs_in_GMF;
							Log(error);
						}

						DirectShowUtils.StopIfGraphRunning(separateControl);
						result = true;
					}
				}
			}
			catch (Exception e)
			{
				string s = Resources.Resources.Exception_Generic;
				Log(s);

				return false;
			}

			return result;
		}
		/// <summary>
		/// Pause slave capture
		/// </summary>
		public bool SeparateCapture_Pause()
		{
			bool result = false;

			try
			{
				if (SeparateCapture_Enabled)
				{
					if (separateControl != null)
					{
						// Pause is called without checking its HRESULT, so only an exception leads
						// to false.
						separateControl.Pause();
						result = true;
					}
				}
				else
				{
					result = false;
				}
			}
			catch (Exception e)
			{
				string s;

				s = Resources.Resources.Unable_to_pause_separate_capture;
				Log(s);

				result = false;
			}

			return result;
		}

		/// <summary>
		/// Resume slave capture
		/// </summary>
		public bool SeparateCapture_Resume()
		{
			bool result = false;

			try
			{
				if (SeparateCapture_Enabled)
				{
					if (separateControl != null)
					{
						DirectShowUtils.ResumeIfGraphRunning(separateControl);
						result = true;
					}
				}
				else
				{
					result = false;
				}
			}
			catch (Exception e)
			{
				string s;

				s = Resources.Resources.Unable_to_resume_separate_capture;
				Log(s);

				result = false;
			}

			return result;
		}
		#endregion
	}
}
