using System.ComponentModel;

namespace VisioForge.MediaInfo
{
	/// <summary>
	/// VFTextStreamInfo holds text stream information
	/// </summary>
	public class VFTextStreamInfo
	{		
		/// <summary>
		/// All three strings stay null until assigned. [Localizable(false)] marks Codec as text
		/// that designer localization should leave untranslated.
		/// </summary>
		private string codec;
		/// <summary>
		/// Stream codec name
		/// </summary>
		[Localizable(false)]
		public string Codec
		{
			get { return codec; }
			set { codec = value; }
		}

		private string name;
		/// <summary>
		/// Stream name
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		private string lang;
		/// <summary>
		/// Language name
		/// </summary>
		public string Language
		{
			get { return lang; }
			set { lang = value; }
		}
	}
}
