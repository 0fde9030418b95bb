/*
 * Places the main capture video and each picture-in-picture source on the VMR9 mixer according to
 * PIP_Mode, and reads video adjustment ranges and values for capture devices picked by name.
 * ApplyPipLayout first works out a pixel cell for the main stream from the main screen size, then
 * a cell for each entry of pipDevices in list order. When stretching is off and the source size is
 * known, it shrinks each cell with the letterbox helper, then turns it into fractions of the
 * screen for SetOutputRect. The range query checks PIP devices first and otherwise opens the named
 * device in a temporary DirectShow graph; the value query looks only at PIP devices.
 */
using System;

using DirectShowLib;

using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : System.IDisposable
    {
        #region Private methods

        /// <summary>
        /// Set picture-in-picture positions on the main screen
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ApplyPipLayout()
        {
            // The outer catch swallows every exception, so a failure anywhere before the loop
            // leaves the mixer as it was and the caller gets no signal.
            try
            {
                // With no PIP devices nothing is changed, not even the main stream's rectangle.
                if (this.pipDevices.Count > 0)
                {
					// PIP mixing needs the VMR9 mixer interfaces. Any other renderer only reports an
					// error and returns without placing anything.
					if (this.Video_Renderer != VFVideoRenderer.VMR9)
					{
						this.Overlay(Language.LIB_VIDCAP_PIP_EVR_REQUIRED);

						return;
					}
					else
					{
						VFPIP pip;
						NormalizedRect outputRect;
						// Pixel cell of the main stream (mixer stream 0), in main screen
						// coordinates; each mode below sets it, and it is reused for every PIP
						// cell in the loop.
						DsRect dsMainScreenRect = new DsRect();
                        IVMRWindowlessControl9 windowlessCtrl;
						IVMRMixerControl9 mixer;

						// set screen parameters

						switch (this.PIP_Mode)
						{
							// main screen only
							case VFPIPMode.MainScreenOnly:
								// A forced rectangle overrides the whole screen only in this mode;
								// its coordinates are truncated to int.
								if (this.dsMainScreen.ForcedRect != null)
								{
									dsMainScreenRect.Left = (int)this.dsMainScreen.ForcedRect.Left;
									dsMainScreenRect.Top = (int)this.dsMainScreen.ForcedRect.Top;
									dsMainScreenRect.Right = (int)this.dsMainScreen.ForcedRect.Right;
									dsMainScreenRect.Bottom = (int)this.dsMainScreen.ForcedRect.Bottom;
								}
								else
								{
									dsMainScreenRect.Left = 0;
									dsMainScreenRect.Top = 0;
									dsMainScreenRect.Right = this.dsMainScreen.Width;
									dsMainScreenRect.Bottom = this.dsMainScreen.Height;
								}

								break;

							// The panel modes split the screen into two halves, one for the main
							// stream and the other for the first PIP.
							case VFPIPMode.LeftPanel50:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								// Math.Round rounds halves to even by default, so a width of 641
								// gives 320.5, which rounds to 320, the same as Floor here.
								dsMainScreenRect.Right = (int)System.Math.Round(this.dsMainScreen.Width / 2.0);
								dsMainScreenRect.Bottom = this.dsMainScreen.Height;

								break;

							case VFPIPMode.RightPanel50:
								dsMainScreenRect.Left = (int)System.Math.Floor(this.dsMainScreen.Width / 2.0);
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = this.dsMainScreen.Width;
								dsMainScreenRect.Bottom = this.dsMainScreen.Height;
								break;

							case VFPIPMode.TopPanel50:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = this.dsMainScreen.Width;
								dsMainScreenRect.Bottom = (int)System.Math.Floor(this.dsMainScreen.Height / 2.0);
								break;

							case VFPIPMode.BottomPanel50:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = (int)System.Math.Floor(this.dsMainScreen.Height / 2.0);
								dsMainScreenRect.Right = this.dsMainScreen.Width;
								dsMainScreenRect.Bottom = this.dsMainScreen.Height;
								break;

							// The 1_3, 1_4 and 1_5 modes give the main stream the leftmost
							// full-height column of that many equal columns, e.g. width 600 in
							// PIP_1_3 gives 0..200.
							case VFPIPMode.PIP_1_3:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = (int)System.Math.Round(this.dsMainScreen.Width / 3.0);
								dsMainScreenRect.Bottom = this.dsMainScreen.Height;
								break;

							case VFPIPMode.PIP_1_4:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = (int)System.Math.Floor(this.dsMainScreen.Width / 4.0);
								dsMainScreenRect.Bottom = this.dsMainScreen.Height;
								break;

							case VFPIPMode.PIP_1_5:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = (int)System.Math.Floor(this.dsMainScreen.Width / 5.0);
								dsMainScreenRect.Bottom = this.dsMainScreen.Height;
								break;

							// The grid modes give the main stream the top-left cell: PIP_2x2 is 2
							// by 2, PIP_3x3 is 2 columns by 3 rows, PIP_4x4 is 3 columns by 2
							// rows, PIP_5x5 is 4 by 4.
							case VFPIPMode.PIP_2x2:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = (int)System.Math.Round(this.dsMainScreen.Width / 2.0);
								dsMainScreenRect.Bottom = (int)System.Math.Floor(this.dsMainScreen.Height / 2.0);
								break;

							case VFPIPMode.PIP_3x3:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = (int)System.Math.Floor(this.dsMainScreen.Width / 2.0);
								dsMainScreenRect.Bottom = (int)System.Math.Floor(this.dsMainScreen.Height / 3.0);
								break;

							case VFPIPMode.PIP_4x4:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = (int)System.Math.Floor(this.dsMainScreen.Width / 3.0);
								dsMainScreenRect.Bottom = (int)System.Math.Round(this.dsMainScreen.Height / 2.0);
								break;

							case VFPIPMode.PIP_5x5:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = (int)System.Math.Round(this.dsMainScreen.Width / 4.0);
								dsMainScreenRect.Bottom = (int)System.Math.Round(this.dsMainScreen.Height / 4.0);
								break;

							// The three sidebar modes give the main stream the topmost full-width
							// band of 3, 4 or 5 bands.
							case VFPIPMode.Top1_3_SideBar:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = this.dsMainScreen.Width;
								dsMainScreenRect.Bottom = (int)System.Math.Floor(this.dsMainScreen.Height / 3.0);
								break;

							case VFPIPMode.Left1_4_SideBar:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = this.dsMainScreen.Width;
								dsMainScreenRect.Bottom = (int)System.Math.Round(this.dsMainScreen.Height / 4.0);
								break;

							case VFPIPMode.Left1_5_SideBar:
								dsMainScreenRect.Left = 0;
								dsMainScreenRect.Top = 0;
								dsMainScreenRect.Right = this.dsMainScreen.Width;
								dsMainScreenRect.Bottom = (int)System.Math.Round(this.dsMainScreen.Height / 5.0);
								break;
						}
						
						// full screen

						if (this.captureSource.VideoInWidth > 0 && this.captureSource.VideoInHeight > 0 && !this.Screen_Stretch)
                        {
                            int width, height;

                            // Letterboxing is applied only when the source reports a positive size
                            // and Screen_Stretch is off; otherwise the cell is filled exactly.
                            width = (dsMainScreenRect.Right - dsMainScreenRect.Left);
                            height = (dsMainScreenRect.Bottom - dsMainScreenRect.Top);

                            // The returned rectangle is relative to the cell, so its Left and Top
                            // are added to the cell origin and its Right and Bottom are also
                            // offset from the cell's Left and Top.
                            DsRect letterbox = DSHelper.GetLetterboxCoordinates(width, height, this.captureSource.VideoInWidth, this.captureSource.VideoInHeight);

                            // The mixer takes coordinates as fractions of the output, so pixels
                            // are divided by the screen size: a left edge of 320 on a 640-wide
                            // screen gives 0.5.
                            outputRect.left = (float)(dsMainScreenRect.Left + letterbox.Left) / (float)(this.dsMainScreen.Width);
                            outputRect.top = (float)(dsMainScreenRect.Top + letterbox.Top) / (float)(this.dsMainScreen.Height);
                            outputRect.right = (float)(dsMainScreenRect.Left + letterbox.Right) / (float)(this.dsMainScreen.Width);
                            outputRect.bottom = (float)(dsMainScreenRect.Top + letterbox.Bottom) / (float)(this.dsMainScreen.Height);
                        }
                        else
                        {
                            outputRect.left = (float)dsMainScreenRect.Left / (float)(this.dsMainScreen.Width);
                            outputRect.top = (float)dsMainScreenRect.Top / (float)(this.dsMainScreen.Height);
                            outputRect.right = (float)(dsMainScreenRect.Right) / (float)(this.dsMainScreen.Width);
                            outputRect.bottom = (float)(dsMainScreenRect.Bottom) / (float)(this.dsMainScreen.Height);
                        }

						// Outside MainScreenOnly the windowless renderer is told to keep no aspect
						// ratio, so the rectangles computed here alone decide where each stream
						// appears.
						if (this.PIP_Mode != VFPIPMode.MainScreenOnly)
						{
							windowlessCtrl = (this.dsMainScreen.dsVideoRenderer as IVMRWindowlessControl9);

							if (windowlessCtrl != null)
							{
								windowlessCtrl.SetAspectRatioMode(VMR9AspectRatioMode.None);
							}
						}

						// Without the mixer interface the method returns before any stream is
						// positioned.
						mixer = (this.dsMainScreen.dsVideoRenderer as IVMRMixerControl9);
						if (mixer == null)
						{
							return;
						}

						// Stream 0 is the main source; PIP entry i is sent to stream i + 1 further
						// down.
						mixer.SetOutputRect(0, ref outputRect);

						// set pips

						for (int i = 0; i < this.pipDevices.Count; i++)
						{
							// Each PIP has its own empty catch, so a failing entry only skips its
							// own stream and later entries are still placed.
							try
							{
								pip = this.pipDevices[i];

								// full screen

								dsMainScreenRect = new DsRect();

								// Entries beyond a mode's free cells match no branch and keep the
								// zero rectangle created just above this switch.
								switch (this.PIP_Mode)
								{
									// In MainScreenOnly each PIP uses its own Left, Top, Width and
									// Height in screen pixels.
									case VFPIPMode.MainScreenOnly:
										dsMainScreenRect.Left = pip.Left;
										dsMainScreenRect.Top = pip.Top;
										dsMainScreenRect.Right = (pip.Left + pip.Width);
										dsMainScreenRect.Bottom = (pip.Top + pip.Height);
										break;

									// The panel modes give a cell to index 0 only, the half the
									// main stream does not use.
									case VFPIPMode.LeftPanel50:
										if (i == 0)
										{
											dsMainScreenRect.Left = (int)System.Math.Round(this.dsMainScreen.Width / 2.0);
											dsMainScreenRect.Top = 0;
											dsMainScreenRect.Right = this.dsMainScreen.Width;
											dsMainScreenRect.Bottom = this.dsMainScreen.Height;
										}
										break;

									case VFPIPMode.RightPanel50:
										if (i == 0)
										{
											dsMainScreenRect.Left = 0;
											dsMainScreenRect.Top = 0;
											dsMainScreenRect.Right = (int)System.Math.Floor(this.dsMainScreen.Width / 2.0);
											dsMainScreenRect.Bottom = this.dsMainScreen.Height;
										}
										break;

									case VFPIPMode.TopPanel50:
										if (i == 0)
										{
											dsMainScreenRect.Left = 0;
											dsMainScreenRect.Top = (int)System.Math.Round(this.dsMainScreen.Height / 2.0);
											dsMainScreenRect.Right = this.dsMainScreen.Width;
											dsMainScreenRect.Bottom = this.dsMainScreen.Height;
										}
										break;

									case VFPIPMode.BottomPanel50:
										if (i == 0)
										{
											dsMainScreenRect.Left = 0;
											dsMainScreenRect.Top = 0;
											dsMainScreenRect.Right = this.dsMainScreen.Width;
											dsMainScreenRect.Bottom = (int)System.Math.Floor(this.dsMainScreen.Height / 2.0);
										}
										break;

									// Columns follow the main one left to right: width 600 gives
									// index 0 200..400 and index 1 400..600.
									case VFPIPMode.PIP_1_3:
										if (i + 1 < 3)
										{
											dsMainScreenRect.Left = (int)System.Math.Floor(this.dsMainScreen.Width / 3.0) * (i + 1);
											dsMainScreenRect.Top = 0;
											dsMainScreenRect.Right = (int)System.Math.Floor(this.dsMainScreen.Width / 3.0) * (i + 2);
											dsMainScreenRect.Bottom = this.dsMainScreen.Height;
										}
										break;

									case VFPIPMode.PIP_1_4:
										if (i + 1 < 4)
										{
											dsMainScreenRect.Left = (int)System.Math.Floor(this.dsMainScreen.Width / 4.0) * (i + 1);
											dsMainScreenRect.Top = 0;
											dsMainScreenRect.Right = (int)System.Math.Round(this.dsMainScreen.Width / 4.0) * (i + 2);
											dsMainScreenRect.Bottom = this.dsMainScreen.Height;
										}
										break;

									case VFPIPMode.PIP_1_5:
										if (i + 1 < 5)
										{
											dsMainScreenRect.Left = (int)System.Math.Round(this.dsMainScreen.Width / 5.0) * (i + 1);
											dsMainScreenRect.Top = 0;
											dsMainScreenRect.Right = (int)System.Math.Round(this.dsMainScreen.Width / 5.0) * (i + 2);
											dsMainScreenRect.Bottom = this.dsMainScreen.Height;
										}
										break;

									// Index 0 takes the top-right cell and indexes 1 and 2 fill
									// the bottom row from the left: at 640x480 they get 320..640 x
									// 0..240, 0..320 x 240..480 and 320..640 x 240..480.
									case VFPIPMode.PIP_2x2:
										if (i + 1 < 4)
										{
											if (i == 0)
											{
												dsMainScreenRect.Left = (int)System.Math.Floor(this.dsMainScreen.Width / 2.0);
												dsMainScreenRect.Top = 0;
												dsMainScreenRect.Right = this.dsMainScreen.Width;
												dsMainScreenRect.Bottom = (int)System.Math.Round(this.dsMainScreen.Height / 2.0);
											}
											else
											{
												dsMainScreenRect.Left = (int)System.Math.Floor(this.dsMainScreen.Width / 2.0) * (i - 1);
												dsMainScreenRect.Top = (int)System.Math.Round(this.dsMainScreen.Height / 2.0);
												dsMainScreenRect.Right = (int)System.Math.Floor(this.dsMainScreen.Width / 2.0) * i;
												dsMainScreenRect.Bottom = this.dsMainScreen.Height;
											}
										}
										break;

									// (i + 3) % 2 alternates columns starting from the right and
									// (i + 1) / 2 advances the row: at 640x480, index 0 gets
									// 320..640 x 0..160, index 1 gets 0..320 x 160..320, and index
									// 4 gets 320..640 x 320..480.
									case VFPIPMode.PIP_3x3:
										if (i + 1 < 6)
										{
											dsMainScreenRect.Left = (int)System.Math.Round(this.dsMainScreen.Width / 2.0) * ((i + 3) % 2);
											dsMainScreenRect.Top = (int)System.Math.Round(this.dsMainScreen.Height / 3.0) * ((i + 1) / 2);
											dsMainScreenRect.Right = (int)System.Math.Round(this.dsMainScreen.Width / 2.0) * ((i + 3) % 2 + 1);
											dsMainScreenRect.Bottom = (int)System.Math.Round(this.dsMainScreen.Height / 3.0) * ((i + 1) / 2 + 1);
										}
										break;

									// (i + 4) % 3 picks the column and (i + 1) / 3 the row: at
									// 600x400, indexes 0 and 1 fill the top row at 200..400 and
									// 400..600, and indexes 2 to 4 fill the bottom row.
									case VFPIPMode.PIP_4x4:
										if (i + 1 < 6)
										{
											dsMainScreenRect.Left = (int)System.Math.Round(this.dsMainScreen.Width / 3.0) * ((i + 4) % 3);
											dsMainScreenRect.Top = (int)System.Math.Floor(this.dsMainScreen.Height / 2.0) * ((i + 1) / 3);
											dsMainScreenRect.Right = (int)System.Math.Round(this.dsMainScreen.Width / 3.0) * ((i + 4) % 3 + 1);
											dsMainScreenRect.Bottom = (int)System.Math.Round(this.dsMainScreen.Height / 2.0) * ((i + 1) / 3 + 1);
										}
										break;

									// Only indexes 0 to 2 get a cell, and (i + 1) / 4 is 0 for
									// them, so all three sit in the top row: at 800x600 they take
									// columns 200..400, 400..600 and 600..800, each 0..150 high.
									case VFPIPMode.PIP_5x5:
										if (i + 1 < 4)
										{
											dsMainScreenRect.Left = (int)System.Math.Round(this.dsMainScreen.Width / 4.0) * ((i + 5) % 4);
											dsMainScreenRect.Top = (int)System.Math.Floor(this.dsMainScreen.Height / 4.0) * ((i + 1) / 4);
											dsMainScreenRect.Right = (int)System.Math.Floor(this.dsMainScreen.Width / 4.0) * ((i + 5) % 4 + 1);
											dsMainScreenRect.Bottom = (int)System.Math.Round(this.dsMainScreen.Height / 4.0) * ((i + 1) / 4 + 1);
										}
										break;

									// The sidebar modes stack full-width bands downward below the
									// main band: height 300 in Top1_3_SideBar gives index 0
									// 100..200 and index 1 200..300.
									case VFPIPMode.Top1_3_SideBar:
										if (i + 1 < 3)
										{
											dsMainScreenRect.Left = 0;
											dsMainScreenRect.Top = (int)System.Math.Round(this.dsMainScreen.Height / 3.0) * (i + 1);
											dsMainScreenRect.Right = this.dsMainScreen.Width;
											dsMainScreenRect.Bottom = (int)System.Math.Floor(this.dsMainScreen.Height / 3.0) * (i + 2);
										}
										break;

									case VFPIPMode.Left1_4_SideBar:
										if (i + 1 < 4)
										{
											dsMainScreenRect.Left = 0;
											dsMainScreenRect.Top = (int)System.Math.Floor(this.dsMainScreen.Height / 4.0) * (i + 1);
											dsMainScreenRect.Right = this.dsMainScreen.Width;
											dsMainScreenRect.Bottom = (int)System.Math.Round(this.dsMainScreen.Height / 4.0) * (i + 2);
										}
										break;

									case VFPIPMode.Left1_5_SideBar:
										if (i + 1 < 5)
										{
											dsMainScreenRect.Left = 0;
											dsMainScreenRect.Top = (int)System.Math.Round(this.dsMainScreen.Height / 5.0) * (i + 1);
											dsMainScreenRect.Right = this.dsMainScreen.Width;
											dsMainScreenRect.Bottom = (int)System.Math.Floor(this.dsMainScreen.Height / 5.0) * (i + 2);
										}
										break;
								}

								// full size

								if (pip.dsDevice.VideoInWidth > 0 && pip.dsDevice.VideoInHeight > 0 && !this.Screen_Stretch)
								{
									// The same letterbox and normalization as for the main stream,
									// but the source size used is that of the PIP device.
									int width, height;

									width = (dsMainScreenRect.Right - dsMainScreenRect.Left);
									height = (dsMainScreenRect.Bottom - dsMainScreenRect.Top);

									DsRect letterbox = DSHelper.GetLetterboxCoordinates(width, height, pip.dsDevice.VideoInWidth, pip.dsDevice.VideoInHeight);

									outputRect.left = (float)(dsMainScreenRect.Left + letterbox.Left) / (float)(this.dsMainScreen.Width);
									outputRect.top = (float)(dsMainScreenRect.Top + letterbox.Top) / (float)(this.dsMainScreen.Height);
									outputRect.right = (float)(dsMainScreenRect.Left + letterbox.Right) / (float)(this.dsMainScreen.Width);
									outputRect.bottom = (float)(dsMainScreenRect.Top + letterbox.Bottom) / (float)(this.dsMainScreen.Height);
								}
								else
								{
									outputRect.left = (float)dsMainScreenRect.Left / (float)(this.dsMainScreen.Width);
									outputRect.top = (float)dsMainScreenRect.Top / (float)(this.dsMainScreen.Height);
									outputRect.right = (float)(dsMainScreenRect.Right) / (float)(this.dsMainScreen.Width);
									outputRect.bottom = (float)(dsMainScreenRect.Bottom) / (float)(this.dsMainScreen.Height);
								}

								// The stream number is offset by one because stream 0 belongs to
								// the main source.
								mixer.SetOutputRect(i + 1, ref outputRect);
							}
							catch
							{
							}
						}
					}
				}
            }
            catch
            {
            }
        }

		/// <summary>
		/// The message shown instead of the PIP layout reaches the caller through OnError.
		/// </summary>
		private void Overlay(string message)
		{
			RaiseOnError(message);
		}
		#endregion

		#region Video parameters
		#region Public methods

		/// <summary>
		/// Get video parameter ranges
		/// </summary>
		/// <param name="deviceName">Capture device name</param>
		/// <param name="adjustType">Adjust type</param>
		/// <param name="min">Minimum value</param>
		/// <param name="max">Maximum value</param>
		/// <param name="steppingDelta">Stepping delta</param>
		/// <param name="default">Default value</param>
		/// <param name="auto">Automatic</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool PIP_Video_CaptureDevice_VideoAdjust_GetRanges(string deviceName, VFVideoHardwareAdjustment adjustType, out int min, out int max, out int steppingDelta, out int @default, out bool auto)
		{
			// The result stays false unless a device answers, including when an exception is
			// swallowed below.
			bool ret = false;

			// Outputs are zeroed first so every path, including the catch, returns defined values.
			min = 0;
			max = 0;
			steppingDelta = 0;
			@default = 0;
			auto = false;

			try
			{
				// The first non-null PIP entry whose Name equals deviceName exactly wins.
				VFPIP pip = null;

				// check PIP lists
				foreach (VFPIP candidate in this.pipDevices)
				{
					if (candidate != null)
					{
						if (candidate.Name == deviceName)
						{
							pip = candidate;

							break;
						}
					}
				}

				// A matching PIP device answers through its own device object and no graph is
				// built.
				if (pip != null)
				{
					ret = pip.dsDevice.VideoAdjust_GetRanges(adjustType, out min, out max, out steppingDelta, out @default, out auto);
				}
				else
				{
					// Otherwise the named device is looked up among video input devices inside a
					// temporary filter graph, which is released on each return path below.
					IFilterGraph2 fgTemp = new FilterGraph() as IFilterGraph2;

					IBaseFilter vCapFilter = DSHelper.GetDSDeviceFilter(fgTemp, FilterCategory.VideoInputDevice, deviceName) as IBaseFilter;
					if (vCapFilter == null)
					{
						DsUtils.FreeCOMObject(fgTemp);
						return false;
					}

					var videoProcAmp = vCapFilter as IAMVideoProcAmp;
					if (videoProcAmp == null)
					{
						DsUtils.FreeCOMObject(vCapFilter);
						DsUtils.FreeCOMObject(fgTemp);
						return false;
					}

					// The cast keeps the numeric value, so each VFVideoHardwareAdjustment member
					// must have the same number as the matching VideoProcAmpProperty.
					var adjustProperty = (VideoProcAmpProperty)adjustType;

					min = 0;
					max = 0;
					steppingDelta = 0;
					@default = 0;

					VideoProcAmpFlags flags;

					// GetRange reports the minimum, maximum, step, default value and capability
					// flags of one property on the device.
					int hr = videoProcAmp.GetRange(adjustProperty, out min, out max, out steppingDelta, out @default, out flags);

					// Auto is reported only when the Auto flag is among the capability flags.
					if ((flags & VideoProcAmpFlags.Auto) != 0)
					{
						// Auto is set from the flags even when GetRange fails.
						auto = true;
					}

					// Only hr equal to 0 counts as success; any other code, including other
					// success codes, leaves the result false.
					if (hr == 0)
					{
						ret = true;
					}

					// The filter and graph are released after reading, so nothing of the temporary
					// graph outlives this call.
					DsUtils.FreeCOMObject(vCapFilter);

                    VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(fgTemp);
					VisioForge.MediaFramework.DS.DSHelper.ReleaseCOM(videoProcAmp);
				}
			}
			catch
			{
			}

			return ret;
		}

		/// <summary>
		/// Get value for video parameter
		/// </summary>
		/// <param name="deviceName">Device name</param>
		/// <param name="adjustType">Adjust type</param>
		/// <param name="value">Returns value</param>
		/// <param name="auto">Returns automatic value</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool PIP_Video_CaptureDevice_VideoAdjust_GetValue(string deviceName, VFVideoHardwareAdjustment adjustType, out int value, out bool auto)
		{
			// Outputs stay 0 and false when no PIP device has this name.
			value = 0;
			auto = false;

			// Devices outside pipDevices are not searched, unlike in the range query.
			foreach (VFPIP item in this.pipDevices)
			{
				if (item != null)
				{
                    if (item.Name == deviceName)
                    {
                        // A null dsDevice throws here, and this method has no catch.
                        return item.dsDevice.VideoAdjust_GetValue(adjustType, out value, out auto);
                    }
				}
			}

			return false;
		}

		#endregion
		#endregion
    }
}
