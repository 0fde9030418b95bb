using System.Collections.Generic;
using DirectShowLib.Dvd;

namespace VisioForge.MediaInfo
{
	/// <summary>
	/// VFDVDVideoStream holds information about DVD video stream
	/// </summary>
	public class VFDVDVideoStream
	{
		/// <summary>
		/// AnglesAvailable and CurrentAngle both start at 0 until set, and nothing here compares
		/// the two.
		/// </summary>
		private ulong fAnglesAvailable = 0;
		/// <summary>
		/// Gets or sets the anglesavailable.
		/// </summary>
		public ulong AnglesAvailable
		{
			get { return fAnglesAvailable; }
			set { fAnglesAvailable = value; }
		}

		private DvdVideoAttributes fAttributes;
		/// <summary>
		/// Gets or sets the attributes.
		/// </summary>
		public DvdVideoAttributes Attributes
		{
			get { return fAttributes; }
			set { fAttributes = value; }
		}
		private ulong fCurrentAngle = 0;
		/// <summary>
		/// Gets or sets the currentangle.
		/// </summary>
		public ulong CurrentAngle
		{
			get { return fCurrentAngle; }
			set { fCurrentAngle = value; }
		}
	}

	/// <summary>
	/// VFDVDAudioStream holds information about DVD audio stream
	/// </summary>
	public class VFDVDAudioStream
	{
		private DvdAudioAttributes fAttributes;
		/// <summary>
		/// Gets or sets the attributes.
		/// </summary>
		public DvdAudioAttributes Attributes {
			get { return fAttributes; }
			set { fAttributes = value; }
		}

		private bool fIsAudioStreamEnabled = false;
		/// <summary>
		/// Gets or sets whether the audio stream is enabled.
		/// </summary>
		public bool IsAudioStreamEnabled {
			get { return fIsAudioStreamEnabled; }
			set { fIsAudioStreamEnabled = value; }
		}

		private DvdKaraokeAttributes fKaraoke;
		/// <summary>
		/// Gets or sets the karaoke attributes.
		/// </summary>
		public DvdKaraokeAttributes KaraokeAttributes {
			get { return fKaraoke; }
			set { fKaraoke = value; }
		}

		/// <summary>
		/// Language is kept as an int here. VFDVDInfo holds string forms of its default languages
		/// separately.
		/// </summary>
		private int fLanguage = 0;
		/// <summary>
		/// Gets or sets the language.
		/// </summary>
		public int Language {
			get { return fLanguage; }
			set { fLanguage = value; }
		}
	}

	/// <summary>
	/// VFDVDSubpictureStream holds information about DVD subpicture stream
	/// </summary>
	public class VFDVDSubpictureStream
	{
		private DvdSubpictureAttributes fAttributes;
		/// <summary>
		/// Gets or sets the attributes.
		/// </summary>
		public DvdSubpictureAttributes Attributes {
			get { return fAttributes; }
			set { fAttributes = value; }
		}

		/// <summary>
		/// Both enabled flags default to false until the caller sets them.
		/// </summary>
		private bool fIsSubpictureStreamEnabled = false;
		/// <summary>
		/// Gets or sets the issubpicturestreamenabled.
		/// </summary>
		public bool IsSubpictureStreamEnabled {
			get { return fIsSubpictureStreamEnabled; }
			set { fIsSubpictureStreamEnabled = value; }
		}

		private int fLanguage = 0;
		/// <summary>
		/// Gets or sets the language.
		/// </summary>
		public int Language {
			get { return fLanguage; }
			set { fLanguage = value; }
		}
	}

	/// <summary>
	/// VFDVDTitleInfo holds information about DVD title
	/// </summary>
	public class VFDVDTitleInfo
	{
		/// <summary>
		/// Title attributes
		/// </summary>
		public DvdTitleAttributes MainAttributes;
		/// <summary>
		/// Menu attributes
		/// </summary>
		public DvdMenuAttributes MenuAttributes;
		/// <summary>
		/// Number of chapters
		/// </summary>
		public int NumberOfChapters;
		public DvdParentalLevel ParentalLevel;
		/// <summary>
		/// TimeCodeFlags stays 0 until assigned.
		/// </summary>
		private ulong ftimecodeflags = 0;
		/// <summary>
		/// Gets or sets the timecodeflags.
		/// </summary>
		public ulong TimeCodeFlags {
			get { return ftimecodeflags; }
			set { ftimecodeflags = value; }
		}
	}

	/// <summary>
	/// VFDVDInfo holds information about DVD
	/// </summary>
	public class VFDVDInfo
	{
		/// <summary>
		/// Current audio stream
		/// </summary>
		public int Audio_CurrentStream;
		/// <summary>
		/// These public fields have no validation and keep their default values until the caller
		/// assigns them.
		/// </summary>
		public int Audio_DefaultAudioLanguage;
		public DvdAudioLangExt Audio_DefaultAudioLanguageExt;
		/// <summary>
		/// Audio_StreamsCount and Subpicture_StreamsCount are plain counts. No list in this class
		/// is checked against them.
		/// </summary>
		public int Audio_StreamsCount;
		/// <summary>
		/// Current UOPS
		/// </summary>
		public ValidUOPFlag Disc_CurrentUOPS;
		/// <summary>
		/// DVD Side
		/// </summary>
		public DvdDiscSide Disc_DVD_Side;
		public GPRMArray Disc_GPRMs;
		public long Disc_ID;
		/// <summary>
		/// Number of titles
		/// </summary>
		public int Disc_NumOfTitles;
		/// <summary>
		/// Number of volumes
		/// </summary>
		public int Disc_NumOfVolumes;
		/// <summary>
		/// Parental level
		/// </summary>
		public int ParentalLevel;
		public SPRMArray Disc_SPRMs;
		/// <summary>
        /// Gets or sets the current volume.
		/// </summary>
		public int Disc_Volume;
		public int Menu_DefaultLanguage;
		public DvdMenuAttributes Menu_VMG_Attributes;
		/// <summary>
		/// Current subpicture
		/// </summary>
		public int Subpicture_CurrentStream;
		public int Subpicture_DefaultLanguage;
		public DvdSubPictureLangExt Subpicture_DefaultLanguageExt;
		public int Subpicture_StreamsCount;
		/// <summary>
		/// Audio_DefaultAudioLanguageS is stored apart from the int Audio_DefaultAudioLanguage;
		/// nothing here converts one into the other. The menu and subpicture language pairs below
		/// work the same way.
		/// </summary>
		private string fAudio_DefaultAudioLanguageS;
		/// <summary>
		/// Gets or sets the audio_defaultaudiolanguages.
		/// </summary>
		public string Audio_DefaultAudioLanguageS
		{
		  get
		  {
			return this.fAudio_DefaultAudioLanguageS;
		  }
		  set
		  {
			this.fAudio_DefaultAudioLanguageS = value;
		  }
		}

		private DvdDecoderCaps fDecoderCaps;
		/// <summary>
		/// Gets or sets the decodercaps.
		/// </summary>
		public DvdDecoderCaps DecoderCaps
		{
			get { return this.fDecoderCaps; }
			set { this.fDecoderCaps = value; }
		}
		/// <summary>
		/// The setter accepts an array of any length, and only the constructor guarantees two
		/// bytes.
		/// </summary>
		private byte[] fDisc_CountryCode;
		/// <summary>
		/// Gets or sets two-character country code (such as "US").
		/// </summary>
		public byte[] Disc_CountryCode
		{
			get { return this.fDisc_CountryCode; }
			set { this.fDisc_CountryCode = value; }
		}
		private string fMenu_DefaultLanguageS;
		/// <summary>
		/// Gets or sets the menu_defaultlanguages.
		/// </summary>
		public string Menu_DefaultLanguageS
		{
			get
			{
				return this.fMenu_DefaultLanguageS;
			}
			set
			{
				this.fMenu_DefaultLanguageS = value;
			}
		}
		/// <summary>
		/// Menu_Languages is filled by the caller. Replacing it with null removes the empty list
		/// the constructor created.
		/// </summary>
		private List<string> fMenu_Languages;
		/// <summary>
        /// Gets or sets the menu_languages.
		/// </summary>
		public List<string> Menu_Languages
		{
			get
			{
				return this.fMenu_Languages;
			}
			set
			{
				this.fMenu_Languages = value;
			}
		}
		private string fSubpicture_DefaultLanguageS;
		/// <summary>
		/// Gets or sets the subpicture_defaultlanguages.
		/// </summary>
		public string Subpicture_DefaultLanguageS
		{
			get
			{
				return this.fSubpicture_DefaultLanguageS;
			}
			set
			{
				this.fSubpicture_DefaultLanguageS = value;
			}
		}
		private bool fSubpicture_Enabled;
		/// <summary>
		/// Gets or sets the subpicture_enabled.
		/// </summary>
		public bool Subpicture_Enabled
		{
			get
			{
				return this.fSubpicture_Enabled;
			}
			set
			{
				this.fSubpicture_Enabled = value;
			}
		}
		/// <summary>
		/// Each title added here carries its own chapter count and attributes. The constructor
		/// creates the list empty.
		/// </summary>
		private List<VFDVDTitleInfo> fTitles;
		/// <summary>
		/// Gets or sets the titles.
		/// </summary>
		public List<VFDVDTitleInfo> Titles
		{
			get
			{
				return this.fTitles;
			}
			set
			{
				this.fTitles = value;
			}
		}

		/// <summary>
		/// Titles and Menu_Languages start as empty lists rather than null, and Disc_CountryCode
		/// starts as a two-byte array. The setters accept null later, so code reading these after a
		/// caller replaced them cannot rely on that.
		/// </summary>
		public VFDVDInfo()
		{
			Titles = new List<VFDVDTitleInfo>();
			Menu_Languages = new List<string>();
			// Two bytes, one per character of the country code. Both stay zero until filled.
			Disc_CountryCode = new byte[2];
		}
	}
}
