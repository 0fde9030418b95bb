using System.Runtime.InteropServices;

namespace VisioForge.MediaInfo
{
	/// <summary>
	/// Subtitle information
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VFSubtitleInfo
	{
		/// <summary>
		/// Offset in msecs
		/// </summary>
		public int Offset;
		/// <summary>
		/// ISO 639 language code
		/// </summary>
		public char[] IsoLang;
		/// <summary>
		/// Track name
		/// </summary>
		public string TrackName;
	}
}
