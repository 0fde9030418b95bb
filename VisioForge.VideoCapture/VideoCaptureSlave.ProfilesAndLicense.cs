/*
 * Reads the device-profile XML embedded in the assembly into DSDeviceProfile objects, fills the
 * Windows Media profile lists from SharedResources, and checks license keys. LoadDeviceProfiles
 * gets its text from GetDeviceProfilesXml and appends results to deviceProfiles. It converts each
 * stream_type attribute through StringToBDAType. BuildWmvProfiles pairs WMV8 names with
 * descriptions by position and stamps fixed GUIDs on the leading entries. IsValidKey strips dashes
 * and uppercases a key, then compares its last four characters with the text ComputeChecksum
 * builds from the first twenty. MixBits is a separate bit-mixing helper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;

namespace VisioForge.VideoCapture
{
	/// <summary>
	/// Video Capture and Streaming SDK for .NET
	/// </summary>
	public sealed partial class VideoCaptureSlave : IDisposable
	{
		/// <summary>
		/// Load device profiles.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void LoadDeviceProfiles()
		{
			// Any exception here is swallowed, including a missing resource or malformed XML.
			// deviceProfiles keeps whatever profiles were added before the failure, and the rest
			// are dropped.
			try
			{
				string xml = GetDeviceProfilesXml();
				var doc = new XmlDocument();
				doc.LoadXml(xml);

				// The root element must be named profiles; with any other root nothing is loaded.
				XmlNode list = doc.SelectSingleNode("profiles");
				if (list == null)
				{
					return;
				}

				XmlNode node1;
				XmlNode node2;
				XmlNode node3;

				DSConnection connection;

				for (int i = 0; i < list.ChildNodes.Count; i++)
				{
					var profile = new DSDeviceProfile();

					node1 = list.ChildNodes[i];
					// Non-element children such as XML comments have no attribute collection, so
					// they are skipped rather than ending the load.
					if (node1 == null || node1.Attributes == null)
					{
						continue;
					}

					// Every attribute read in this block is required. If one is absent, the
					// indexer yields null and .Value throws, so the outer catch stops the whole
					// loop at this profile.
					profile.CaptureDevice = node1.Attributes["name"].Value;
					profile.Name = node1.Attributes["src_name"].Value;
					profile.DeviceType = node1.Attributes[ResourceStrings.GetString(4098)].Value;
					profile.TV = DSDeviceProfile.StringToBool(node1.Attributes["tv"].Value);
					profile.Radio = DSDeviceProfile.StringToBool(node1.Attributes[ResourceStrings.GetString(4114)].Value);
					profile.BDA = StringToBDAType(node1.Attributes["stream_type"].Value);
					profile.BDAAnalogTV = DSDeviceProfile.StringToBool(node1.Attributes["analog"].Value);
					profile.CrossbarAutoRoute = DSDeviceProfile.StringToBool(node1.Attributes["crossbar_autocln"].Value);

					// This child element is optional, and each filter sub-element inside it is
					// read only when present. An absent one leaves that profile property at its
					// default.
					node2 = node1.SelectSingleNode(ResourceStrings.GetString(4164));
					if (node2 != null)
					{
						node3 = node2.SelectSingleNode("tv_tuner");
						if (node3 != null && node3.Attributes != null)
						{
							profile.TVTuner = node3.Attributes["name"].Value;
						}

						node3 = node2.SelectSingleNode("crossbar_filter");
						if (node3 != null && node3.Attributes != null)
						{
							profile.CrossbarFilter = node3.Attributes["name"].Value;
						}

						node3 = node2.SelectSingleNode("audio_crossbar");
						if (node3 != null && node3.Attributes != null)
						{
							profile.AudioCrossbarFilter = node3.Attributes["name"].Value;
						}

						node3 = node2.SelectSingleNode("mux");
						if (node3 != null && node3.Attributes != null)
						{
							profile.Mux = node3.Attributes["name"].Value;
						}

						node3 = node2.SelectSingleNode("video_encoder");
						if (node3 != null && node3.Attributes != null)
						{
							// Unlike its siblings, the video encoder is taken from a guid
							// attribute rather than a name attribute.
							profile.VideoEncoder = node3.Attributes["guid"].Value;
						}

						node3 = node2.SelectSingleNode("audio_encoder");
						if (node3 != null && node3.Attributes != null)
						{
							profile.AudioEncoder = node3.Attributes["name"].Value;
						}
					}

					// Links under connection_enc go to ConnectionsEnc and those under connection
					// go to ConnectionsSrc. Both read the same four attributes, and each must be
					// present.
					node2 = node1.SelectSingleNode("connection_enc");
					if (node2 != null)
					{
						for (int j = 0; j < node2.ChildNodes.Count; j++)
						{
							node3 = node2.ChildNodes[j];
							if (node3.Attributes != null)
							{
								connection = new DSConnection
								{
									SrcFilter = node3.Attributes["src_filter"].Value,
									SrcPin = node3.Attributes["src_pin"].Value,
									DestFilter = node3.Attributes["dest_filter"].Value,
									DestPin = node3.Attributes["dest_pin"].Value
								};

								profile.ConnectionsEnc.Add(connection);
							}
						}
					}

					node2 = node1.SelectSingleNode("connection");
					if (node2 != null)
					{
						for (int j = 0; j < node2.ChildNodes.Count; j++)
						{
							node3 = node2.ChildNodes[j];
							if (node3.Attributes != null)
							{
								connection = new DSConnection
								{
									SrcFilter = node3.Attributes["src_filter"].Value,
									SrcPin = node3.Attributes["src_pin"].Value,
									DestFilter = node3.Attributes["dest_filter"].Value,
									DestPin = node3.Attributes["dest_pin"].Value
								};

								profile.ConnectionsSrc.Add(connection);
							}
						}
					}

					// Profiles are appended to deviceProfiles, which this method does not clear,
					// so a second call adds each entry again.
					deviceProfiles.Add(profile);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The device profiles ship with the engine as the resource DeviceProfiles.xml.
		/// </summary>
		private static string GetDeviceProfilesXml()
		{
			// If the named resource is absent, the stream is null and the StreamReader constructor
			// throws ArgumentNullException. Both objects are disposed once the text is read.
			using (var stream = typeof(VideoCaptureSlave).Assembly.GetManifestResourceStream("VisioForge.VideoCapture.Resources.DeviceProfiles.xml"))
			using (var reader = new System.IO.StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// A stream type that names no BDA type gives the first one.
		/// </summary>
		private static VisioForge.Types.VFBDAType StringToBDAType(string value)
		{
			VisioForge.Types.VFBDAType type;
			// Parsing ignores case, so a value that differs from an enum name only in letter case
			// still matches.
			return Enum.TryParse(value, true, out type) ? type : default(VisioForge.Types.VFBDAType);
		}

		/// <summary>
		/// Load Windows Media profiles.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void LoadWmProfileLists()
		{
			// The two lists are passed by ref so the shared loader can fill or replace these
			// fields directly.
			SharedResources.LoadWMInternalProfiles(ref ProfileNames, ref ProfileDescriptions);
		}

		/// <summary>
		/// Load Windows Media Profiles
		/// </summary>
		private void BuildWmvProfiles()
		{
			List<string> names;
			List<string> descriptions;

			// names and descriptions are matched by index, so entry i of each describes the same
			// profile.
			SharedResources.WMV8Profiles(out names, out descriptions);

			// When the counts differ, nothing is added and no IDs are assigned.
			if (names.Count != descriptions.Count)
			{
				return;
			}

			for (int i = 0; i < names.Count; i++)
			{
				var profile = new DSWMV8Profile
				{
					Name = names[i],
					Description = descriptions[i]
				};

				// Entries are appended to WmvProfiles as it stands. The fixed positions below line
				// up with this call's entries only if the list started empty.
				WmvProfiles.Add(profile);
			}

			if (WmvProfiles.Count > 0)
			{
				// Each GUID is bound to a position in the list returned by WMV8Profiles, so
				// reordering that list silently gives profiles different IDs. Assigning the
				// IDs needs at least 27 entries.
				WmvProfiles[0].ID = new Guid("c7941056-8e0b-4a6b-b26c-ecda54a8db98");
				WmvProfiles[1].ID = new Guid("73358c2d-e2f2-4919-b434-5787e5adb1ca");
				WmvProfiles[2].ID = new Guid("cc005786-61d4-4cfc-9d17-e114ea81a092");
				WmvProfiles[3].ID = new Guid("d40b4eef-12c9-43c6-8fdd-86a2edded01c");
				WmvProfiles[4].ID = new Guid("b3da2085-e5fb-466f-b462-dd4bb3e9e853");

				WmvProfiles[5].ID = new Guid("5af6b5d6-bb90-4c2b-b67a-3898abf69b0d");
				WmvProfiles[6].ID = new Guid("7e831fae-643b-4dab-9001-180c82ff05e4");
				WmvProfiles[7].ID = new Guid("f0b578b9-16c7-48d4-9211-2e3478b736df");
				WmvProfiles[8].ID = new Guid("e110f757-217b-43ed-9cc7-10d7fae366c9");
				WmvProfiles[9].ID = new Guid("0cb2fb7b-8957-4c93-89f1-149761f80c75");

				WmvProfiles[10].ID = new Guid("8d3c7331-4ad3-46e5-8190-b2152fb7cd44");
				WmvProfiles[11].ID = new Guid("98e81e62-3b61-43ac-8a4e-830ea0424d02");
				WmvProfiles[12].ID = new Guid("87bcaf8d-37cf-4897-a727-93f7d6298388");
				WmvProfiles[13].ID = new Guid("06e0e032-ffe5-43e1-9b38-f790fc1da889");

				WmvProfiles[14].ID = new Guid("1de1225d-552c-45e9-a6d9-25c480598a7d");
				WmvProfiles[15].ID = new Guid("c7c044e0-7b04-4407-8e7f-55b0e6d03da3");
				WmvProfiles[16].ID = new Guid("4f5fe7cb-4cc0-4541-aa39-39b423013caa");
				WmvProfiles[17].ID = new Guid("875258b3-ed2a-4c81-883b-2abc7341b26d");

				WmvProfiles[18].ID = new Guid("37528669-c45f-4b2f-b89b-c109ed17001a");
				WmvProfiles[19].ID = new Guid("3c59bc67-9e13-477d-9ec7-ba28a304e66d");
				WmvProfiles[20].ID = new Guid("69698e46-63cb-4222-9d29-c6ba08a3cd47");
				WmvProfiles[21].ID = new Guid("c7a0039d-21f7-43b3-9371-b7c32deb266b");

				WmvProfiles[22].ID = new Guid("d0f0fa5d-558f-4d46-85a7-4d89908deb8e");
				WmvProfiles[23].ID = new Guid("0a1468ff-ec59-421c-93da-4d606e815428");
				WmvProfiles[24].ID = new Guid("af75c8e6-90d8-4a78-8f6d-33a3d742f155");
				WmvProfiles[25].ID = new Guid("d98ad230-9684-4afc-9217-a468aa9ce2a1");
				WmvProfiles[26].ID = new Guid("a021f94a-e971-448c-bb59-b11454c8c08b");
			}
		}

		#region Private methods

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private static byte MixBits(long abgr, byte redEndByte, byte greenEndByte, byte blueEndByte)
		{
			byte ret;

			try
			{
				// The shift amounts are reduced to 0..24 for red and 0..2 for green. For example,
				// redEndByte 30 becomes 5, which is odd, so the AND branch is taken.
				redEndByte = (byte)(redEndByte % 25);
				greenEndByte = (byte)(greenEndByte % 3);

				// The parity of the reduced red value picks the mix: odd ANDs the green-shifted
				// value with blueEndByte, and even ORs it. Either result is XORed with the byte
				// found at the red shift, then truncated to 8 bits.
				if (redEndByte % 2 != 0)
				{
					ret = (byte)(((abgr >> redEndByte) & 0xFF) ^ ((abgr >> greenEndByte) & blueEndByte));
				}
				else
				{
					ret = (byte)(((abgr >> redEndByte) & 0xFF) ^ ((abgr >> greenEndByte) | blueEndByte));
				}
			}
			catch
			{
				ret = 0;
			}

			return ret;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[System.ComponentModel.Localizable(false)]
		private static bool IsValidKey(string code)
		{
			bool ret;

			try
			{
				// Dashes are removed and letters uppercased with the invariant culture, so
				// grouping and case in the key do not matter. A null code throws and is reported
				// as invalid.
				string pass = code.Replace("-", string.Empty).ToUpper(System.Globalization.CultureInfo.InvariantCulture);

				if (pass.Length == 24)
				{
					// Characters 20 to 23 are the check part, and the first 20 characters are the
					// data it must match.
					string sCheck = pass.Substring(20, 4);
					pass = pass.Substring(0, (pass.Length - 4));

					ret = sCheck == ComputeChecksum(pass);
				}
				else
				{
					ret = false;
				}
			}
			catch
			{
				ret = false;
			}

			return ret;
		}

		#endregion

		#region Developer license information

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[System.ComponentModel.Localizable(false)]
		private static string ComputeChecksum(string input)
		{
			string ret;

			try
			{
				int i;
				// a and b start at fixed seeds and are brought back into range by subtracting 0xFF
				// whenever they exceed 0xFF.
				ushort a = 0x56;
				ushort b = 0xAF;

				for (i = 0; i < input.Length; i++)
				{
					// Only the low 8 bits of each character are added. Since a is at most 0xFF
					// before the add, a single subtraction keeps it at most 0xFF; the same holds
					// for b.
					a += (byte)input[i];

					if (a > 0xFF)
					{
						a -= 0xFF;
					}

					b += a;

					if (b > 0xFF)
					{
						b -= 0xFF;
					}
				}

				// b becomes the high byte and a the low byte, and the result is formatted as
				// decimal text. For input "A" (code 65): a = 0x56 + 65 = 151, b = 0xAF + 151 =
				// 326, reduced to 71, so r = 71 * 256 + 151 = 18327.
				ushort r = (ushort)((b << 8) + a);

				ret = r.ToString(CultureInfo.InvariantCulture);
			}
			catch
			{
				ret = string.Empty;
			}

			return ret;
		}

		#endregion
	}
}
