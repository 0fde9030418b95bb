/*
 * Keeps text-logo overlay effects for a capture session in the shared effectList, each keyed by a
 * numeric ID. Video_Effects_Text_Logo either creates an entry with defaults or rewrites the core
 * text, font and timing fields of the first entry with that ID. Each Parameters method looks up
 * the same ID and overwrites one group of TextLogo fields; it changes nothing unless an entry with
 * that ID is already in the list. When Status is Work and the videoEffects interface is available,
 * each change is pushed to it at once; otherwise it stays in the list only. Exceptions are
 * swallowed and only shown in a message box in Debug_Mode.
 */
namespace VisioForge.VideoCapture
{
	using System;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;

	using MediaFramework.Classes;

	using MediaFramework.VisioForge;

	using Resources;

	using Types;


	public sealed partial class VideoCaptureSlave : IDisposable
	{
		/// <summary>
		/// Creates or updates the text logo with the given id. On a match it sets Enabled and
		/// rewrites the timing, text and font fields. With no match it builds a new entry from
		/// defaults. Both paths reset TransparentBg to true, Transp to 0 and BGColor to white. Any
		/// earlier Parameters_Text or Parameters_Transparency values for this id are therefore lost
		/// and must be applied again after this call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo(int id,
			int startTime,
			int stopTime,
			bool enabled,
			string text,
			int x,
			int y,
			string fontName,
			int fontSize,
			bool bold,
			bool italic,
			bool underline,
			bool strikeOut,
			Color fontColor)
		{
			// se keeps the matched entry after the loop breaks, and the else branch relies on it;
			// with no match it holds the last entry scanned, which is then unused.
			VFVideoEffect se = null, newEffect;

			try
			{
				bool found = false;

				for (int i = 0; i < this.effectList.Count; i++)
				{
					se = this.effectList[i];

					// Only the first entry with this id is touched; later entries with the same id
					// are never reached.
					if (se.smp.ID == id)
					{
						found = true;
						se.smp.Enabled = enabled;
						break;
					}
				}

				if (!found)
				{
					newEffect = new VFVideoEffect();
					// Defaults go in first so the assignments below win; TextLogo fields not set
					// here, such as borders, gradient, shape and rotation, keep whatever that
					// helper gives them.
					VideoCaptureSlave.Add_Video_Effects_Default_Values(ref newEffect);
					newEffect.smp.ID = id;
					newEffect.smp.Enabled = enabled;
					newEffect.smp.StartTime = startTime;
					newEffect.smp.StopTime = stopTime;
					newEffect.smp.Type = EffectTypes.evTextLogo;
					newEffect.smp.TextLogo.Text = text;
					newEffect.smp.TextLogo.X = x;
					newEffect.smp.TextLogo.Y = y;
					newEffect.smp.TextLogo.FontName = fontName;
					newEffect.smp.TextLogo.FontSize = fontSize;
					newEffect.smp.TextLogo.FontBold = bold;
					newEffect.smp.TextLogo.FontItalic = italic;
					newEffect.smp.TextLogo.FontUnderline = underline;
					newEffect.smp.TextLogo.FontStrikeout = strikeOut;
					// Colours are stored as packed 32-bit ARGB ints, e.g. Color.Red gives
					// 0xFFFF0000, which is -65536 as an int.
					newEffect.smp.TextLogo.FontColor = fontColor.ToArgb();
					newEffect.smp.TextLogo.TransparentBg = true;
					newEffect.smp.TextLogo.Transp = 0;
					newEffect.smp.TextLogo.BGColor = Color.White.ToArgb();

					// The entry is added even when capture is not running, in which case only this
					// list copy holds it.
					this.effectList.Add(newEffect);

					// The null check precedes IntfAvailable, so short-circuit evaluation never
					// dereferences a null videoEffects.
					if (this.Status == VFVideoCaptureStatus.Work && !(this.videoEffects == null) &&
						this.videoEffects.IntfAvailable)
					{
						// A brand-new effect is registered with += on effect, whereas existing
						// entries are refreshed through effect_settings.
						this.videoEffects.EffectsIntf.effect += newEffect.smp;
					}
				}
				else
				{
					se.smp.StartTime = startTime;
					se.smp.StopTime = stopTime;
					// Type is forced to evTextLogo, so an existing non-text effect with this id is
					// turned into a text logo.
					se.smp.Type = EffectTypes.evTextLogo;
					se.smp.TextLogo.Text = text;
					se.smp.TextLogo.X = x;
					se.smp.TextLogo.Y = y;
					se.smp.TextLogo.FontName = fontName;
					se.smp.TextLogo.FontSize = fontSize;
					se.smp.TextLogo.FontBold = bold;
					se.smp.TextLogo.FontItalic = italic;
					se.smp.TextLogo.FontUnderline = underline;
					se.smp.TextLogo.FontStrikeout = strikeOut;
					se.smp.TextLogo.FontColor = fontColor.ToArgb();
					se.smp.TextLogo.TransparentBg = true;
					se.smp.TextLogo.Transp = 0;
					se.smp.TextLogo.BGColor = Color.White.ToArgb();

					if (this.Status == VFVideoCaptureStatus.Work && !(this.videoEffects == null) &&
						this.videoEffects.IntfAvailable)
					{
						this.videoEffects.EffectsIntf.effect_settings = se.smp;
					}
				}
			}
			catch (Exception ex)
			{
				// Every failure, including one from the effects interface, lands here; outside
				// Debug_Mode it is silent, and fields assigned before the throw stay changed in
				// the list.
				if (this.Debug_Mode)
				{
					_ = MessageBox.Show("Video_Effects_Text_Logo2: " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Sets the border mode and the inner and outer border colours and sizes of an existing
		/// entry. The enum is stored as its int value. The TextLogo type is not checked, so any
		/// effect with this id gets these fields.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Effect(int id,
			VFTextEffectMode mode,
			Color innerColor,
			Color outerColor,
			int innerSize,
			int outerSize)
		{
			VFVideoEffect se;

			try
			{
				for (int i = 0; i < this.effectList.Count; i++)
				{
					se = this.effectList[i];

					if (se.smp.ID == id)
					{
						se.smp.TextLogo.BorderMode = (int) mode;
						se.smp.TextLogo.InnerBorderColor = innerColor.ToArgb();
						se.smp.TextLogo.InnerBorderSize = innerSize;
						se.smp.TextLogo.OuterBorderColor = outerColor.ToArgb();
						se.smp.TextLogo.OuterBorderSize = outerSize;

						if (this.Status == VFVideoCaptureStatus.Work && !(this.videoEffects == null) &&
							this.videoEffects.IntfAvailable)
						{
							this.videoEffects.EffectsIntf.effect_settings = se.smp;
						}

						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					_ = MessageBox.Show("Video_Effects_Text_Logo_Parameters_Effect: " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Stores the gradient flag, mode and both ARGB colours. The mode and colours are written
		/// even when gradientEnabled is false, so they are kept for later re-enabling.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Gradient(int id,
			bool gradientEnabled,
			VFTextGradientMode mode,
			Color color1,
			Color color2)
		{
			VFVideoEffect se;

			try
			{
				for (int i = 0; i < this.effectList.Count; i++)
				{
					se = this.effectList[i];

					if (se.smp.ID == id)
					{
						se.smp.TextLogo.Gradient = gradientEnabled;
						se.smp.TextLogo.GradientMode = (int) mode;
						se.smp.TextLogo.GradientColor1 = color1.ToArgb();
						se.smp.TextLogo.GradientColor2 = color2.ToArgb();

						if (this.Status == VFVideoCaptureStatus.Work && !(this.videoEffects == null) &&
							this.videoEffects.IntfAvailable)
						{
							this.videoEffects.EffectsIntf.effect_settings = se.smp;
						}

						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					_ = MessageBox.Show(
						Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Gradient + ex.Message);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Rect(int id,
			bool rectEnabled,
			int rectWidth,
			int rectHeight)
		{
			VFVideoEffect se;

			try
			{
				for (int i = 0; i < this.effectList.Count; i++)
				{
					se = this.effectList[i];

					if (se.smp.ID == id)
					{
						// Disabled is encoded as zero width and height, so rectEnabled true with 0
						// and 0 leaves the same stored state as rectEnabled false.
						if (rectEnabled)
						{
							se.smp.TextLogo.RectWidth = rectWidth;
							se.smp.TextLogo.RectHeight = rectHeight;
						}
						else
						{
							se.smp.TextLogo.RectWidth = 0;
							se.smp.TextLogo.RectHeight = 0;
						}

						if (this.Status == VFVideoCaptureStatus.Work && !(this.videoEffects == null) &&
							this.videoEffects.IntfAvailable)
						{
							this.videoEffects.EffectsIntf.effect_settings = se.smp;
						}

						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					_ = MessageBox.Show(
						Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Border_Rectangle + ex.Message);
				}
			}
		}

		/// <summary>
		/// Stores the rotation and flip modes as ints on the matched entry and pushes them when the
		/// session is live.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Rotate(int id,
			VFTextRotationMode rotationMode,
			VFTextFlipMode flipMode)
		{
			VFVideoEffect se;

			try
			{
				for (int i = 0; i < this.effectList.Count; i++)
				{
					se = this.effectList[i];

					if (se.smp.ID == id)
					{
						se.smp.TextLogo.RotationMode = (int) rotationMode;
						se.smp.TextLogo.FlipMode = (int) flipMode;

						if (this.Status == VFVideoCaptureStatus.Work && !(this.videoEffects == null) &&
							this.videoEffects.IntfAvailable)
						{
							this.videoEffects.EffectsIntf.effect_settings = se.smp;
						}

						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					_ = MessageBox.Show(
						Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Border_Rotate + ex.Message);
				}
			}
		}

		/// <summary>
		/// All shape fields are written even when shapeEnabled is false, so the geometry and colour
		/// survive a disable and re-enable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Shape(int id,
			bool shapeEnabled,
			VFTextShapeType type,
			int x,
			int y,
			int width,
			int height,
			Color color)
		{
			VFVideoEffect se;

			try
			{
				for (int i = 0; i < this.effectList.Count; i++)
				{
					se = this.effectList[i];

					if (se.smp.ID == id)
					{
						se.smp.TextLogo.BGShape = shapeEnabled;
						se.smp.TextLogo.BGShapeType = (int) type;
						se.smp.TextLogo.BGShapeX = x;
						se.smp.TextLogo.BGShapeY = y;
						se.smp.TextLogo.BGShapeWidth = width;
						se.smp.TextLogo.BGShapeHeight = height;
						se.smp.TextLogo.BGShapeColor = color.ToArgb();

						if (this.Status == VFVideoCaptureStatus.Work && !(this.videoEffects == null) &&
							this.videoEffects.IntfAvailable)
						{
							this.videoEffects.EffectsIntf.effect_settings = se.smp;
						}

						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					_ = MessageBox.Show(
						Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Shape + ex.Message);
				}
			}
		}

		/// <summary>
		/// Replaces the transparent white background that Video_Effects_Text_Logo sets, and also
		/// sets direction, alignment, antialiasing and draw quality. A later
		/// Video_Effects_Text_Logo call on this id resets the background fields again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Text(int id,
			bool backgroundTransparent,
			Color backgroundColor,
			bool vertical,
			bool rightToLeft,
			VFTextAlign align,
			VFTextAntialiasingMode antialiasing,
			VFTextDrawMode drawMode)
		{
			VFVideoEffect se;

			try
			{
				for (int i = 0; i < this.effectList.Count; i++)
				{
					se = this.effectList[i];

					if (se.smp.ID == id)
					{
						se.smp.TextLogo.TransparentBg = backgroundTransparent;
						se.smp.TextLogo.BGColor = backgroundColor.ToArgb();
						se.smp.TextLogo.Vertical = vertical;
						se.smp.TextLogo.RightToLeft = rightToLeft;
						se.smp.TextLogo.Align = (int) align;
						se.smp.TextLogo.Antialiasing = (int) antialiasing;
						se.smp.TextLogo.DrawQuality = (int) drawMode;

						if (this.Status == VFVideoCaptureStatus.Work && !(this.videoEffects == null) &&
							this.videoEffects.IntfAvailable)
						{
							this.videoEffects.EffectsIntf.effect_settings = se.smp;
						}

						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					_ = MessageBox.Show(
						Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Text + ex.Message);
				}
			}
		}

		/// <summary>
		/// The transparency value is stored as given, with no range check. Video_Effects_Text_Logo
		/// resets it to 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Transparency(int id,
			int transparency)
		{
			VFVideoEffect se;

			try
			{
				for (int i = 0; i < this.effectList.Count; i++)
				{
					se = this.effectList[i];

					if (se.smp.ID == id)
					{
						se.smp.TextLogo.Transp = transparency;

						// These nested ifs test the same three conditions as the combined check in
						// the other methods.
						if (this.Status == VFVideoCaptureStatus.Work && !(this.videoEffects == null))
						{
							if (this.videoEffects.IntfAvailable)
							{
								this.videoEffects.EffectsIntf.effect_settings =
									se.smp;
							}
						}

						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					_ = MessageBox.Show(
						Resources.Resources.E_Video_Effects_Text_Logo_Plus_Parameters_Tranparency + ex.Message);
				}
			}
		}

		/// <summary>
		/// Only toggles Enabled on an existing entry. Unlike Video_Effects_Text_Logo, it never
		/// creates an entry and leaves the other fields as they are.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Video_Effects_Text_Logo_Parameters_Update(int id,
			bool enabled)
		{
			VFVideoEffect se;

			try
			{
				for (int i = 0; i < this.effectList.Count; i++)
				{
					se = this.effectList[i];

					if (se.smp.ID == id)
					{
						se.smp.Enabled = enabled;

						if (this.Status == VFVideoCaptureStatus.Work && !(this.videoEffects == null))
						{
							if (this.videoEffects.IntfAvailable)
							{
								this.videoEffects.EffectsIntf.effect_settings =
									se.smp;
							}
						}

						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (this.Debug_Mode)
				{
					_ = MessageBox.Show(
						Resources.Resources.E_Video_Effects_Text_Logo + ex.Message);
				}
			}
		}
	}
}
