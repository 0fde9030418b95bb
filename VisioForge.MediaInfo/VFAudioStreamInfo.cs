using DirectShowLib;

namespace VisioForge.MediaInfo
{
	/// <summary>
	/// VFAudioStreamInfo holds audio stream information
	/// </summary>
	public class VFAudioStreamInfo
	{
		private int abitrate=0;
		/// <summary>
		/// Bitrate in KBPS
		/// </summary>
		public int Bitrate {
			get { return abitrate; }
			set { abitrate = value; }
		}
		private int achannels=0;
		/// <summary>
		/// Number of channels in stream
		/// </summary>
		public int Channels {
			get { return achannels; }
			set { achannels = value; }
		}
		private int asamplerate=0;
		/// <summary>
		/// Samples rate in HZ
		/// </summary>
		public int SampleRate {
			get { return asamplerate; }
			set { asamplerate = value; }
		}
		private int abps = 0;
		/// <summary>
		/// Bits per sample
		/// </summary>
		public int BPS {
			get { return abps; }
			set { abps = value; }
		}
		/// <summary>
		/// Codec, CodecInfo and Duration stay null until assigned. The numeric fields above and
		/// below start at 0 until a value is set.
		/// </summary>
		private string acodec;
		/// <summary>
		/// Stream codec name
		/// </summary>
		public string Codec {
			get { return acodec; }
			set { acodec = value; }
		}
		private string acodecinfo;
		/// <summary>
		/// Full codec information
		/// </summary>
		public string CodecInfo {
			get { return acodecinfo; }
			set { acodecinfo = value; }
		}
		/// <summary>
		/// This text duration and DurationMSec are stored separately. Setting one never updates the
		/// other, so a caller filling in both must keep them in agreement.
		/// </summary>
		private string adur;
		/// <summary>
		/// VOB stream duration
		/// </summary>
		public string Duration {
			get { return adur; }
			set { adur = value; }
		}
		private long duramsec = 0;
		/// <summary>
		/// Duration in msec
		/// </summary>
		public long DurationMSec {
			get { return duramsec; }
			set { duramsec = value; }
		}
	}
}
