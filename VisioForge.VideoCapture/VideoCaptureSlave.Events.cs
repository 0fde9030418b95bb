using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
	public sealed partial class VideoCaptureSlave : IDisposable
	{
		/// <summary>
		/// Sets the specified value of the adjust type for the given device name.
		/// </summary>
        /// <param name="deviceName">Name of device.</param>
        /// <param name="adjustType">Type of the adjust.</param>
        /// <param name="value">The value.</param>
        /// <param name="auto">if set to <c>true</c> [automatic].</param>
        /// <returns>Returns true if success</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PIP_Video_CaptureDevice_VideoAdjust_SetValue(string deviceName, VFVideoHardwareAdjustment adjustType, int value, bool auto)
        {
            // Entries are checked in list order and null entries are skipped, so the first
            // matching device wins. An empty list, or a name that matches no entry, returns false
            // without touching any device.
            foreach (VFPIP pip in this.pipDevices)
            {
                if (pip == null)
                {
                    continue;
                }

                // The match is whatever NamesMatch reports for deviceName and the value
                // GetPipName gives for this entry. Later entries are never consulted once
                // one matches.
                if (this.NamesMatch(this.GetPipName(pip), deviceName))
                {
                    // The device's own result is passed straight back. A failed set on the first
                    // match returns false even if a later entry carries the same name.
                    return pip.dsDevice.VideoAdjust_SetValue(adjustType, value, auto);
                }
            }

            return false;
        }

        private string GetPipName(VFPIP pip)
        {
            return pip.Name;
        }

        private bool NamesMatch(string name, string deviceName)
        {
            return name == deviceName;
        }

        #region Events

        /// <summary>
        /// Occurs when error happens.
        /// </summary>
        public event EventHandler<ErrorsEventArgs> OnError
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Take one snapshot of the current invocation list. Delegates are immutable, so
                // the combined list below is a new object and the field changes only through the
                // exchange.
                EventHandler<ErrorsEventArgs> eventHandler = this.errorHandler;
                EventHandler<ErrorsEventArgs> value2;
                do
                {
                    value2 = eventHandler;
                    // Combining with a null value returns the snapshot unchanged. Combining onto a
                    // null snapshot returns the value alone, so the first subscriber needs no
                    // special case.
                    EventHandler<ErrorsEventArgs> value3 = (EventHandler<ErrorsEventArgs>)Delegate.Combine(value2, value);
                    // Store the new list only if the field still holds the snapshot. If another
                    // thread subscribed or unsubscribed in between, the exchange returns that
                    // newer list and the loop rebuilds on it, so neither change is lost.
                    eventHandler = Interlocked.CompareExchange<EventHandler<ErrorsEventArgs>>(ref this.errorHandler, value3, value2);
                }
                while (eventHandler != value2);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Removal uses the same snapshot-and-retry pattern as add, so a concurrent add
                // cannot undo this remove, or the reverse.
                EventHandler<ErrorsEventArgs> eventHandler = this.errorHandler;
                EventHandler<ErrorsEventArgs> value2;
                do
                {
                    value2 = eventHandler;
                    // Delegate.Remove drops only the last matching occurrence, so a handler added
                    // twice needs two removals. Removing a handler that is not subscribed returns
                    // the list unchanged. Removing the only handler yields null, which callers
                    // must treat as "no subscribers".
                    EventHandler<ErrorsEventArgs> value3 = (EventHandler<ErrorsEventArgs>)Delegate.Remove(value2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<ErrorsEventArgs>>(ref this.errorHandler, value3, value2);
                }
                while (eventHandler != value2);
            }
        }

        /// <summary>
		/// VF: Occurs when the audio frame buffer is received.
		/// </summary>
		/// <remarks>This event occurs in synchronization context. Don't block the call for a long time. Listen OnAudioFrameBuffer in a separate thread.</remarks>
		/// <value>OnDataAvailableEventHandler instance.</value>
		/// <example>	
		/// <code>
		///		Public Sub OnAudioFrameBufferEventHandler(sender As Object, e As VisioForge.Types.AudioFrameBufferEventArgs) Handles VideoCaptureSlave.OnAudioFrameBuffer
		///			File.AppendAllText("Audio.raw", e.Frame.Data, e.Frame.Size)
		///		End Sub
		/// </code>
		/// </example>
		public event EventHandler<AudioFrameBufferEventArgs> OnAudioFrameBuffer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same lock-free retry as OnError. Frames may be raised while handlers are being
				// added, and a raise sees either the old list or the new one, never a partial one.
				EventHandler<AudioFrameBufferEventArgs> eventHandler = this.audioFrameBufferHandler;
				EventHandler<AudioFrameBufferEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<AudioFrameBufferEventArgs> value3 = (EventHandler<AudioFrameBufferEventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<AudioFrameBufferEventArgs>>(ref this.audioFrameBufferHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				// A handler still running when it is removed finishes its current call. Removal
				// affects only raises that read the field afterwards.
				EventHandler<AudioFrameBufferEventArgs> eventHandler = this.audioFrameBufferHandler;
				EventHandler<AudioFrameBufferEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<AudioFrameBufferEventArgs> value3 = (EventHandler<AudioFrameBufferEventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<AudioFrameBufferEventArgs>>(ref this.audioFrameBufferHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// VF: Occurs when the video frame buffer is received.
		/// </summary>
		/// <remarks>This event is fired in synchronization context.  Don't block the call for a long time. This is direct video buffer data.</remarks>
		/// <value>OnDataAvailableEventHandler instance.</value>
		public event EventHandler<VideoFrameBufferEventArgs> OnVideoFrameBuffer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same compare-and-swap loop. The loop ends only when the exchange returns the
				// exact snapshot this pass was built on.
				EventHandler<VideoFrameBufferEventArgs> eventHandler = this.videoFrameBufferHandler;
				EventHandler<VideoFrameBufferEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<VideoFrameBufferEventArgs> value3 = (EventHandler<VideoFrameBufferEventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<VideoFrameBufferEventArgs>>(ref this.videoFrameBufferHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				// Same removal rule: the last matching occurrence goes, and a missing handler is a
				// no-op.
				EventHandler<VideoFrameBufferEventArgs> eventHandler = this.videoFrameBufferHandler;
				EventHandler<VideoFrameBufferEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<VideoFrameBufferEventArgs> value3 = (EventHandler<VideoFrameBufferEventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<VideoFrameBufferEventArgs>>(ref this.videoFrameBufferHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// VF: Occurs when the video frame bitmap is received.
		/// </summary>
		/// <remarks>This event is fired in synchronization context. Don't block the call for a long time. Listen OnVideoFrameBitmap in a separate thread.</remarks>
		/// <value>OnDataAvailableEventHandler instance.</value>
		/// <example>	
		/// <code>
		///		Public Sub OnVideoFrameBitmapEventHandler(sender As Object, e As VisioForge.Types.VideoFrameBitmapEventArgs) Handles VideoCaptureSlave.OnVideoFrameBitmap
		///			' Do something here
		///		End Sub
		/// </code>
		/// </example>
		public event EventHandler<VideoFrameBitmapEventArgs> OnVideoFrameBitmap
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop as the other events. Each event keeps its own field, so
				// contention on one never delays the others.
				EventHandler<VideoFrameBitmapEventArgs> eventHandler = this.videoFrameBitmapHandler;
				EventHandler<VideoFrameBitmapEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<VideoFrameBitmapEventArgs> value3 = (EventHandler<VideoFrameBitmapEventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<VideoFrameBitmapEventArgs>>(ref this.videoFrameBitmapHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<VideoFrameBitmapEventArgs> eventHandler = this.videoFrameBitmapHandler;
				EventHandler<VideoFrameBitmapEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<VideoFrameBitmapEventArgs> value3 = (EventHandler<VideoFrameBitmapEventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<VideoFrameBitmapEventArgs>>(ref this.videoFrameBitmapHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// VF: Occurs when VU audio meter data is received.
		/// </summary>
		public event EventHandler<VUMeterEventArgs> OnAudioVUMeter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop. A retry happens only when another thread changed this field
				// between the read and the exchange.
				EventHandler<VUMeterEventArgs> eventHandler = this.vuMeterHandler;
				EventHandler<VUMeterEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<VUMeterEventArgs> value3 = (EventHandler<VUMeterEventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<VUMeterEventArgs>>(ref this.vuMeterHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<VUMeterEventArgs> eventHandler = this.vuMeterHandler;
				EventHandler<VUMeterEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<VUMeterEventArgs> value3 = (EventHandler<VUMeterEventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<VUMeterEventArgs>>(ref this.vuMeterHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// VF: Occurs when motion is detected.
		/// </summary>
		public event EventHandler<MotionDetectionEventArgs> OnMotion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop as OnError.
				EventHandler<MotionDetectionEventArgs> eventHandler = this.motionDetectedHandler;
				EventHandler<MotionDetectionEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<MotionDetectionEventArgs> value3 = (EventHandler<MotionDetectionEventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<MotionDetectionEventArgs>>(ref this.motionDetectedHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<MotionDetectionEventArgs> eventHandler = this.motionDetectedHandler;
				EventHandler<MotionDetectionEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<MotionDetectionEventArgs> value3 = (EventHandler<MotionDetectionEventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<MotionDetectionEventArgs>>(ref this.motionDetectedHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// VF: Occurs when TV Tuner tune data is received (after tune end).
		/// </summary>
		public event EventHandler<TVTunerTuneChannelsEventArgs> OnTVTunerTuneChannels
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop. The list stored here is the one RaiseTvTunerTuneChannels reads.
				EventHandler<TVTunerTuneChannelsEventArgs> eventHandler = this.tunerChannelsHandler;
				EventHandler<TVTunerTuneChannelsEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<TVTunerTuneChannelsEventArgs> value3 = (EventHandler<TVTunerTuneChannelsEventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<TVTunerTuneChannelsEventArgs>>(ref this.tunerChannelsHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<TVTunerTuneChannelsEventArgs> eventHandler = this.tunerChannelsHandler;
				EventHandler<TVTunerTuneChannelsEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<TVTunerTuneChannelsEventArgs> value3 = (EventHandler<TVTunerTuneChannelsEventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<TVTunerTuneChannelsEventArgs>>(ref this.tunerChannelsHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// Handlers run synchronously on the calling thread, in subscription order. An exception
		/// from one handler stops the rest and propagates to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RaiseTvTunerTuneChannels(TVTunerTuneChannelsEventArgs e)
		{
			// Copy the field once. A concurrent unsubscribe can set it to null between a check and
			// the call, and the local copy keeps the invoke from hitting null. A handler removed
			// after this read may still receive this one call.
			EventHandler<TVTunerTuneChannelsEventArgs> handler = this.tunerChannelsHandler;
			if (handler != null)
			{
				handler.Invoke(this, e);
			}
		}

		/// <summary>
		/// Errors reach the caller through OnError; a caller with no subscriber gets nothing.
		/// </summary>
		private void RaiseOnError(string message)
		{
			EventHandler<ErrorsEventArgs> handler = this.errorHandler;
			if (handler != null)
			{
				handler.Invoke(this, new ErrorsEventArgs(message));
			}
		}

		private const string MsgInvalidVideoSource = "Invalid video source.";

		private readonly HashSet<string> shownMessages = new HashSet<string>();

		/// <summary>
		/// Shows a message box once for each distinct text.
		/// </summary>
		private void MessageBoxOnce(string message)
		{
			if (this.shownMessages.Add(message))
			{
				MessageBox.Show(message);
			}
		}

		/// <summary>
		/// Logs are written only with Debug_Mode, to log.txt in Debug_Dir.
		/// </summary>
		private void Log(string message)
		{
			if (!Debug_Mode)
			{
				return;
			}

			try
			{
				System.IO.File.AppendAllText(System.IO.Path.Combine(Debug_Dir, "log.txt"), DateTime.Now.ToString("HH:mm:ss.fff ") + message + Environment.NewLine);
			}
			catch
			{
			}
		}

		/// <summary>
		/// VF: Occurs when capture started.
		/// </summary>
		public event EventHandler<EventArgs> OnStart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop. OnStart and OnStop have the same delegate type but separate
				// fields, so subscribing to one never affects the other.
				EventHandler<EventArgs> eventHandler = this.startedHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.startedHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<EventArgs> eventHandler = this.startedHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.startedHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// VF: Occurs when capture stopped.
		/// </summary>
		public event EventHandler<EventArgs> OnStop
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop, kept on its own field apart from the start handlers.
				EventHandler<EventArgs> eventHandler = this.stoppedHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.stoppedHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<EventArgs> eventHandler = this.stoppedHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.stoppedHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// VF: Occurs when new parameters are needed to WPF control.
		/// </summary>
		/// <remarks>In this event handler you can change video and audio settings in the runtime.</remarks>
		public event EventHandler<EventArgs> OnWPFFillParameters
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop. This event shares EventHandler<EventArgs> with several others,
				// and only the field named here decides which list changes.
				EventHandler<EventArgs> eventHandler = this.wpfFillParametersHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.wpfFillParametersHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<EventArgs> eventHandler = this.wpfFillParametersHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.wpfFillParametersHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// VF: The event for the WPF control that occurs when the DirectX capture is stopped and is ready to accept new settings.
		/// </summary>
		public event EventHandler<EventArgs> WPFPropertiesChanged
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop on its own field.
				EventHandler<EventArgs> eventHandler = this.wpfPropertiesChangedHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.wpfPropertiesChangedHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<EventArgs> eventHandler = this.wpfPropertiesChangedHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.wpfPropertiesChangedHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// For the WPF control: occurs when the WPF form needs to update the image.
		/// </summary>
		public event EventHandler<EventArgs> WPFNewFrameArrived
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop on the field wpfNewFrameArrivedHandler. Both accessors of this event must keep
				// referring to that same field.
				EventHandler<EventArgs> eventHandler = this.wpfNewFrameArrivedHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.wpfNewFrameArrivedHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<EventArgs> eventHandler = this.wpfNewFrameArrivedHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.wpfNewFrameArrivedHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// VF: Occurs when closing event arrived.
		/// </summary>
		public event EventHandler<EventArgs> WPFClose
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop on its own field.
				EventHandler<EventArgs> eventHandler = this.wpfCloseHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.wpfCloseHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<EventArgs> eventHandler = this.wpfCloseHandler;
				EventHandler<EventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<EventArgs> value3 = (EventHandler<EventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.wpfCloseHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}

		/// <summary>
		/// VF: AForge.Net: Occurs when motion is detected.
		/// </summary>
		public event EventHandler<AFMotionDetectionEventArgs> OnAForgeMotionDetection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Same retry loop as OnError, on a list kept separate from the OnMotion handlers.
				EventHandler<AFMotionDetectionEventArgs> eventHandler = this.afMotionHandler;
				EventHandler<AFMotionDetectionEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<AFMotionDetectionEventArgs> value3 = (EventHandler<AFMotionDetectionEventArgs>)Delegate.Combine(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<AFMotionDetectionEventArgs>>(ref this.afMotionHandler, value3, value2);
				}
				while (eventHandler != value2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<AFMotionDetectionEventArgs> eventHandler = this.afMotionHandler;
				EventHandler<AFMotionDetectionEventArgs> value2;
				do
				{
					value2 = eventHandler;
					EventHandler<AFMotionDetectionEventArgs> value3 = (EventHandler<AFMotionDetectionEventArgs>)Delegate.Remove(value2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<AFMotionDetectionEventArgs>>(ref this.afMotionHandler, value3, value2);
				}
				while (eventHandler != value2);
			}
		}
		#endregion

        public int Audio_Codec_BPS
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioCodecBps;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioCodecBps = value;
			}
		}

		/// <summary>
		/// Audio codec number of channels.
		/// </summary>
		public int Audio_Codec_Channels
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioCodecChannels;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioCodecChannels = value;
			}
		}

		/// <summary>
		/// Name of the audio codec.
		/// </summary>
		/// <value>Name of the audio codec string.</value>
		public string Audio_Codec_Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioCodecName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioCodecName = value;
			}
		}

		/// <summary>
		/// Audio decoder sample rate.
		/// </summary>
		public int Audio_Codec_SampleRate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioCodecSampleRate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioCodecSampleRate = value;
			}
		}

		/// <summary>
		/// Gets/sets the audio capture device name.
		/// </summary>
		/// <value>Audio capture device name string.</value>
		public string Audio_CaptureDevice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioCaptureDevice;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioCaptureDevice = value;
			}
		}

		/// <summary>
		/// Gets or sets the audio capture device format.
		/// </summary>
		/// <value>The audio capture device format.</value>
		public string Audio_CaptureFormat
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioCaptureFormat;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioCaptureFormat = value;
			}
		}

        /// <summary>
		/// Gets/sets the state of the audio capture device format autoselect.
		/// </summary>
		public bool Audio_CaptureFormat_UseBest
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioCaptureFormatUseBest;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioCaptureFormatUseBest = value;
			}
		}

		/// <summary>
		/// Gets or sets the audio capture line.
		/// </summary>
		/// <value>The audio capture line.</value>
		public string Audio_CaptureLine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioCaptureLine;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioCaptureLine = value;
			}
		}

		/// <summary>
		/// Gets or sets the state of audio effects.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public bool Audio_Effects_Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioEffectsEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioEffectsEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets the bitrate constant value.
		/// </summary>
		/// <value>The bitrate constant value.</value>
		public int Audio_LAME_CBR_Bitrate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioLameCbrBitrate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioLameCbrBitrate = value;
			}
		}

		/// <summary>
		/// Gets or sets the channels mode.
		/// </summary>
		/// <value>The channels mode.</value>
		public VFLameChannelsMode Audio_LAME_Channels_Mode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.lameChannelsMode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.lameChannelsMode = value;
			}
		}

		/// <summary>
		/// Gets or sets the copyright state.
		/// </summary>
		/// <value><c>true</c> if copyright; otherwise, <c>false</c>.</value>
		public bool Audio_LAME_Copyright
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.audioLameCopyright;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.audioLameCopyright = value;
			}
		}
	}
}
