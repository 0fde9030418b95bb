using DirectShowLib;

namespace VisioForge.MediaInfo
{
	/// <summary>
	/// VideoStreamInfo holds video stream information
	/// </summary>
	public class VFVideoStreamInfo
	{
		/// <summary>
		/// Bitrate is a double here but an int in the audio stream class. All numeric values start
		/// at 0 until set.
		/// </summary>
		private double vbitrate=0;

		/// <summary>
		/// Bitrate in KBPS
		/// </summary>
		public double Bitrate {
			get { return vbitrate; }
			set { vbitrate = value; }
		}

		private double vframerate=0;
		/// <summary>
		/// Frames per second
		/// </summary>
		public double FrameRate
		{
			get { return vframerate; }
			set { vframerate = value; }
		}

		private double aspectratio=0;
		/// <summary>
		/// Aspect ratio
		/// </summary>
		public double AspectRatio {
			get { return aspectratio; }
			set { aspectratio = value; }
		}

		private long duration=0;
		/// <summary>
		/// Duration in msec
		/// </summary>
		public long DurationMSec {
			get { return duration; }
			set { duration = value; }
		}

		private string vcodec;
		/// <summary>
		/// Stream codec name
		/// </summary>
		public string Codec {
			get { return vcodec; }
			set { vcodec = value; }
		}
		/// <summary>
		/// This text duration is kept apart from DurationMSec, and neither updates the other.
		/// </summary>
		private string vdur;
		/// <summary>
		/// VOB duration
		/// </summary>
		public string Duration {
			get { return vdur; }
			set { vdur = value; }
		}
		private string fourcc;
		/// <summary>
		/// FourCC code
		/// </summary>
		public string FourCC {
			get { return fourcc; }
			set { fourcc = value; }
		}
		private string mpegaudiotag;
		/// <summary>
		/// Mpeg audio tag
		/// </summary>
		public string MpegAudioTag {
			get { return mpegaudiotag; }
			set { mpegaudiotag = value; }
		}
		private string aspectratiostr;
		/// <summary>
		/// Aspect ratio string in format W:H
		/// </summary>
		public string AspectRatioStr {
			get { return aspectratiostr; }
			set { aspectratiostr = value; }
		}
		private int width=0;
		/// <summary>
		/// Width
		/// </summary>
		public int Width {
			get {
				return width;
			}
			set {
				width = value;
			}
		}
		private int height = 0;
		/// <summary>
		/// Height
		/// </summary>
		public int Height {
			get {
				return height;
			}
			set {
				height = value;
			}
		}
		/// <summary>
		/// AspectW and AspectH are public fields, not properties. Nothing here ties them to
		/// AspectRatio or AspectRatioStr, so all three must be set to agree: for example 16 and 9
		/// go with "16:9" and 16 / 9 ≈ 1.778.
		/// </summary>
		public int AspectW=0;
		public int AspectH=0;
		/// <summary>
		/// FramesCount is never computed from FrameRate and DurationMSec here. A caller deriving it
		/// gets, for example, 25 fps × 60000 ms / 1000 = 1500.
		/// </summary>
		private int framecount = 0;
		/// <summary>
		/// Gets or sets the frames count.
		/// </summary>
		public int FramesCount
		{
		  get
		  {
			return this.framecount;
		  }
		  set
		  {
			this.framecount = value;
		  }
		}
	}
}
