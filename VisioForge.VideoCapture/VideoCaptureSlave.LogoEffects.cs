/*
 * Adds, updates and removes video effects (picture logos, text logos and CAST denoise) held in
 * effectList, each keyed by an integer ID. Each setter scans effectList for that ID. On a match it
 * overwrites the found value's fields and, while status is Running and the effects interface is
 * available, pushes them through effect_settings. Otherwise it builds a new value with InitStruct,
 * appends it to effectList and, when running, hands it to the filter through effect +=. Removal
 * uses effect -= and RemoveAt, and exceptions are caught and reported through RaiseOnError only
 * when Debug_Mode is set.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using VisioForge.Types;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.MediaFramework.Classes;

namespace VisioForge.VideoCapture
{
	public sealed partial class VideoCaptureSlave : IDisposable
	{        
        #region Effects

        #region Video Effects

        #region Image Logo

        /// <summary>
        /// Sets a picture logo loaded by filename, placed at x, y and active between startTime and
        /// stopTime; both the update and the add path set StretchMode to 3 and Type to 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_Effects_Picture_Logo(int id, int startTime, int stopTime, bool enabled, string filename, uint x, uint y)
        {
            try
            {              
                // When the loop ends without a match, Value still holds the last entry read, but
                // it is only used when found is true.
                VFVideoEffect Value = default(VFVideoEffect);
                bool found = false;

                // This search stops at the first entry with the id. The add path below is reached
                // only when no entry has the id yet.
                for (int i = 0; i < effectList.Count; i++)
                {                    
                    Value = effectList[i];
                    if (Value.smp.ID == id)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
	                // exist            
	                Value.smp.GraphicalLogo.X = x;
	                Value.smp.GraphicalLogo.Y = y;
	                Value.smp.GraphicalLogo.Filename = filename;
	                Value.smp.GraphicalLogo.StretchMode = 3;

	                // These four fields are the ones Video_Effects_Picture_Logo_Ex fills from a
	                // bitmap and color key; zeroing them means an ID first set through that method
	                // loses its bitmap handle, transparency level and color key here.
	                Value.smp.GraphicalLogo.HBmp = 0;
	                Value.smp.GraphicalLogo.TranspLevel = 0;
	                Value.smp.GraphicalLogo.ColorKey = 0;
	                Value.smp.GraphicalLogo.UseColorKey = false;

	                Value.smp.Enabled = enabled;
	                Value.smp.StartTime = startTime;
	                Value.smp.StopTime = stopTime;
	                Value.smp.Type = 1;

                    // Outside the Running state, or without an available interface, the new
                    // settings are stored only in Value and nothing is sent to the filter.
                    if (Status == VFVideoCaptureStatus.Running && (videoEffects != null) && videoEffects.IntfAvailable)
                        videoEffects.EffectsIntf.effect_settings = Value.smp;
                    return;
                }
	                
	            // Add path: InitStruct runs before any field is set, so every field not assigned
	            // below keeps the value it gives.
	            VFVideoEffect in_value = new VFVideoEffect();
	            in_value.InitStruct();

	            in_value.smp.ID = id;
	            in_value.smp.Enabled = enabled;

	            in_value.smp.StartTime = startTime;
	            in_value.smp.StopTime = stopTime;
	            in_value.smp.Type = 1;

	            in_value.smp.GraphicalLogo.X = x;
	            in_value.smp.GraphicalLogo.Y = y;
	            in_value.smp.GraphicalLogo.Filename = filename;
	            in_value.smp.GraphicalLogo.StretchMode = 3;

	            in_value.smp.GraphicalLogo.HBmp = 0;
	            in_value.smp.GraphicalLogo.TranspLevel = 0;
	            in_value.smp.GraphicalLogo.ColorKey = 0;
	            in_value.smp.GraphicalLogo.UseColorKey = false;

	            // The entry joins effectList before the filter call, so it is kept even when
	            // capture is not running or when effect += throws; the catch below swallows that
	            // throw.
	            effectList.Add(in_value); 			

	            if (Status == VFVideoCaptureStatus.Running && videoEffects != null)
	            {
	                if (videoEffects.IntfAvailable)
	                    videoEffects.EffectsIntf.effect += in_value.smp;
	            }
            }
            catch (Exception ex)
            {
                // Errors never reach the caller; with Debug_Mode off they are dropped silently.
                if (Debug_Mode)
                    RaiseOnError(Resources.Resources.E_Video_Effects_Picture_Logo + ex.Message);
            }
        }

        #endregion

        #region Title Logo

        /// <summary>
        /// Sets a text logo with ID id; the same ID search, update path and add path as the picture
        /// logo are used, with Type 0 and TextLogo fields instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_Effects_Text_Logo(int id, int startTime, int stopTime, bool enabled, 
            string text, int x, int y, bool transparentBg, 
            string fontName, int fontSize, bool fontBold, bool fontItalic, bool fontUnderline, bool fontStrikeOut, 
            Color fontColor, Color backgroundColor)
        {
            try
            {
                VFVideoEffect Value = default(VFVideoEffect);
                bool found = false;

                for (int i = 0; i < effectList.Count; i++)
                {                    
                    Value = effectList[i];
                    if (Value.smp.ID == id)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
	                // exist            
                    Value.smp.TextLogo.Text = text;
                    Value.smp.TextLogo.X = x;
                    Value.smp.TextLogo.Y = y;
                    Value.smp.TextLogo.TransparentBg = transparentBg;
                    Value.smp.TextLogo.FontName = fontName;
                    Value.smp.TextLogo.FontSize = fontSize;
                    Value.smp.TextLogo.FontBold = fontBold;
                    Value.smp.TextLogo.FontItalic = fontItalic;
                    Value.smp.TextLogo.FontUnderline = fontUnderline;
                    Value.smp.TextLogo.FontStrikeout = fontStrikeOut;
                    // ToArgb packs alpha, red, green and blue into one int, for example opaque red
                    // (255, 255, 0, 0) becomes 0xFFFF0000, which as an int is -65536.
                    Value.smp.TextLogo.FontColor = fontColor.ToArgb();
                    Value.smp.TextLogo.BGColor = backgroundColor.ToArgb();

                    Value.smp.Enabled = enabled;
                    Value.smp.StartTime = startTime;
                    Value.smp.StopTime = stopTime;
                    Value.smp.Type = 0;

                    // Same rule as the picture logo: settings reach the filter only while Running
                    // with the interface available.
                    if (Status == VFVideoCaptureStatus.Running && (videoEffects != null) && videoEffects.IntfAvailable)
                        videoEffects.EffectsIntf.effect_settings = Value.smp;
                    return;
                }
               
                VFVideoEffect in_value = new VFVideoEffect();
                in_value.InitStruct();

                in_value.smp.ID = id;
                in_value.smp.Enabled = enabled;

                in_value.smp.StartTime = startTime;
                in_value.smp.StopTime = stopTime;
                in_value.smp.Type = 0;

                in_value.smp.TextLogo.Text = text;
                in_value.smp.TextLogo.X = x;
                in_value.smp.TextLogo.Y = y;
                in_value.smp.TextLogo.TransparentBg = transparentBg;
                in_value.smp.TextLogo.FontName = fontName;
                in_value.smp.TextLogo.FontSize = fontSize;
                in_value.smp.TextLogo.FontBold = fontBold;
                in_value.smp.TextLogo.FontItalic = fontItalic;
                in_value.smp.TextLogo.FontUnderline = fontUnderline;
                in_value.smp.TextLogo.FontStrikeout = fontStrikeOut;
                in_value.smp.TextLogo.FontColor = fontColor.ToArgb();
                in_value.smp.TextLogo.BGColor = backgroundColor.ToArgb();

                // Appended before the filter call, so a failed effect += still leaves the entry in
                // effectList.
                effectList.Add(in_value); 

                if (Status == VFVideoCaptureStatus.Running && videoEffects != null)
                {
                    if (videoEffects.IntfAvailable)
                        videoEffects.EffectsIntf.effect += in_value.smp;
                }		  
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                    RaiseOnError(Resources.Resources.E_Video_Effects_Text_Logo + ex.Message);
            }
        }

        #endregion

        #region Remove effect

        /// <summary>
        /// Removes the effect with this ID from the running filter first, then from effectList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_Effects_Remove(int id)
        {
			try
			{
                // The filter is asked to drop the ID whenever capture is running, even if
                // effectList holds no entry with that ID.
                if (Status == VFVideoCaptureStatus.Running && (videoEffects != null) && videoEffects.IntfAvailable)
                    videoEffects.EffectsIntf.effect -= id;

                // Only the first entry with a matching ID is removed; the break stops the loop
                // right after RemoveAt, so later indexes are never read after the shift.
                for (int i = 0; i < effectList.Count; i++)
                {
                    if (effectList[i].smp.ID == id)
                    {
                        effectList.RemoveAt(i);
                        break;
                    }
                }
			}
			catch (Exception ex)
			{
				if (Debug_Mode)
                    RaiseOnError(Resources.Resources.E_Video_Effects_Remove + ex.Message);
			}
        }

        /// <summary>
        /// Removes every effect, from the running filter and from the list.
        /// </summary>
        public void Video_Effects_Clear()
        {
            // Without this guard, reading Count on a null list would throw here, since this method
            // has no catch of its own.
            if (effectList == null)
            {
                return;
            }

            // Walking from the end keeps lower indexes valid while entries disappear; with IDs 5,
            // 7, 9, i = 2 removes 9, then i = 1 removes 7, then i = 0 removes 5, whereas a forward
            // walk would skip entries after each removal shifted the list.
            for (int i = effectList.Count - 1; i >= 0; i--)
            {
                // Each call goes through Video_Effects_Remove, so the filter is updated too while
                // running and any error is handled there.
                Video_Effects_Remove(effectList[i].smp.ID);
            }
        }

        #endregion

        #region Denoise

        /// <summary>
        /// Sets CAST denoise parameters for ID id with Type 30; the byte parameters are copied
        /// field for field into DenoiseCAST in both paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_Effects_Denoise_CAST_Parameters(int id, bool enabled, byte temporalDifferenceThreshold,
            byte numberOfMotionPixelsThreshold, byte strongEdgeThreshold, byte blockWidth, byte blockHeight,
            byte edgePixelWeight, byte nonEdgePixelWeight, byte gaussianThresholdY, byte gaussianThresholdUv,
            byte historyWeight)
        {
            try
            {
                VFVideoEffect Value = default(VFVideoEffect);
                bool found = false;

                for (int i = 0; i < effectList.Count; i++)
                {
                    Value = effectList[i];
                    if (Value.smp.ID == id)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    // exist            
                    Value.smp.Enabled = enabled;
                    // StartTime and StopTime are not touched here, so an existing entry keeps its
                    // own times.
                    Value.smp.Type = 30;
                    Value.smp.DenoiseCAST.TemporalDifferenceThreshold = temporalDifferenceThreshold;
                    Value.smp.DenoiseCAST.NumberOfMotionPixelsThreshold = numberOfMotionPixelsThreshold;
                    Value.smp.DenoiseCAST.StrongEdgeThreshold = strongEdgeThreshold;
                    Value.smp.DenoiseCAST.BlockWidth = blockWidth;
                    Value.smp.DenoiseCAST.BlockHeight = blockHeight;
                    Value.smp.DenoiseCAST.EdgePixelWeight = edgePixelWeight;
                    Value.smp.DenoiseCAST.NonEdgePixelWeight = nonEdgePixelWeight;
                    Value.smp.DenoiseCAST.GaussianThresholdY = gaussianThresholdY;
                    Value.smp.DenoiseCAST.GaussianThresholdUV = gaussianThresholdUv;
                    Value.smp.DenoiseCAST.HistoryWeight = historyWeight;

                    if (Status == VFVideoCaptureStatus.Running && (videoEffects != null) && videoEffects.IntfAvailable)
                        videoEffects.EffectsIntf.effect_settings = Value.smp;
                    return;
                }
                
                // A new denoise entry gets its StartTime and StopTime only from InitStruct, since
                // this path never assigns them.
                VFVideoEffect in_value = new VFVideoEffect();
                in_value.InitStruct();

                in_value.smp.ID = id;
                in_value.smp.Enabled = enabled;
                in_value.smp.Type = 30;

                in_value.smp.DenoiseCAST.TemporalDifferenceThreshold = temporalDifferenceThreshold;
                in_value.smp.DenoiseCAST.NumberOfMotionPixelsThreshold = numberOfMotionPixelsThreshold;
                in_value.smp.DenoiseCAST.StrongEdgeThreshold = strongEdgeThreshold;
                in_value.smp.DenoiseCAST.BlockWidth = blockWidth;
                in_value.smp.DenoiseCAST.BlockHeight = blockHeight;
                in_value.smp.DenoiseCAST.EdgePixelWeight = edgePixelWeight;
                in_value.smp.DenoiseCAST.NonEdgePixelWeight = nonEdgePixelWeight;
                in_value.smp.DenoiseCAST.GaussianThresholdY = gaussianThresholdY;
                in_value.smp.DenoiseCAST.GaussianThresholdUV = gaussianThresholdUv;
                in_value.smp.DenoiseCAST.HistoryWeight = historyWeight;

                // Appended before the filter call, matching the logo setters.
                effectList.Add(in_value); 

                if (Status == VFVideoCaptureStatus.Running && videoEffects != null)
                {
                    if (videoEffects.IntfAvailable)
                    {
                        videoEffects.EffectsIntf.effect += in_value.smp;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                    RaiseOnError(Resources.Resources.E_Video_Effects_Denoise_Parameters + ex.Message);
            }
        }

        #endregion


        #region External Picture Logo

        /// <summary>
        /// Sets a picture logo like Video_Effects_Picture_Logo, but also takes a bitmap, a
        /// transparency level and a color key, which the plain version resets to zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_Effects_Picture_Logo_Ex(string filename, int id, int startTime, int stopTime, bool enabled, uint x, uint y, 
            Bitmap bitmap, int transparencyLevel, Color colorKey, bool useColorKey)
        {
            try
            {
                VFVideoEffect Value = default(VFVideoEffect);
                bool found = false;

                for (int i = 0; i < effectList.Count; i++)
                {
                    Value = effectList[i];
                    if (Value.smp.ID == id)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
	                // exist            
	                Value.smp.Enabled = enabled;
	                Value.smp.StartTime = startTime;
	                Value.smp.StopTime = stopTime;
	                Value.smp.Type = 1;

                    Value.smp.GraphicalLogo.X = x;
                    Value.smp.GraphicalLogo.Y = y;
	                Value.smp.GraphicalLogo.Filename = filename;
	                Value.smp.GraphicalLogo.StretchMode = 3;

	                // GetHbitmap creates a new GDI bitmap handle on each call, including every
	                // update of an existing ID; a null bitmap stores 0 instead.
	                if (bitmap != null)              
	                    Value.smp.GraphicalLogo.HBmp = (int)bitmap.GetHbitmap();	                
	                else
	                    Value.smp.GraphicalLogo.HBmp = 0;

	                Value.smp.GraphicalLogo.TranspLevel = transparencyLevel;
                    // ColorKey is stored as a packed ARGB int, and UseColorKey decides whether it
                    // is applied.
                    Value.smp.GraphicalLogo.ColorKey = colorKey.ToArgb();
                    Value.smp.GraphicalLogo.UseColorKey = useColorKey;

	                // The nested checks test the same three conditions as the update paths of the
	                // other setters.
	                if (Status == VFVideoCaptureStatus.Running && videoEffects != null)
	                {
	                    if (videoEffects.IntfAvailable)
	                        videoEffects.EffectsIntf.effect_settings = Value.smp;
	                }
	                
	                return;
	            }

	            VFVideoEffect in_value = new VFVideoEffect();
	            in_value.InitStruct();

	            in_value.smp.ID = id;
	            in_value.smp.Enabled = enabled;

	            in_value.smp.StartTime = startTime;
	            in_value.smp.StopTime = stopTime;
	            in_value.smp.Type = 1;

	            in_value.smp.GraphicalLogo.X = x;
	            in_value.smp.GraphicalLogo.Y = y;
	            in_value.smp.GraphicalLogo.Filename = filename;
	            in_value.smp.GraphicalLogo.StretchMode = 3;

	            // Same rule as the update path: a new handle only when a bitmap is given, 0
	            // otherwise.
	            if (bitmap != null)
	                in_value.smp.GraphicalLogo.HBmp = (int)bitmap.GetHbitmap();	            
	            else
	                in_value.smp.GraphicalLogo.HBmp = 0;

	            in_value.smp.GraphicalLogo.TranspLevel = transparencyLevel;
                in_value.smp.GraphicalLogo.ColorKey = colorKey.ToArgb();
                in_value.smp.GraphicalLogo.UseColorKey = useColorKey;

	            // Appended before the filter call, so the entry and its bitmap handle stay in
	            // effectList if effect += throws.
	            effectList.Add(in_value);

                if (Status == VFVideoCaptureStatus.Running && videoEffects != null)
                {
                    if (videoEffects.IntfAvailable)
                        videoEffects.EffectsIntf.effect += in_value.smp;
                }
            }
            catch (Exception ex)
            {
                if (Debug_Mode)
                    RaiseOnError(Resources.Resources.E_Video_Effects_Picture_Logo_Ex + ex.Message);
            }
        }

        #endregion

        #endregion


        #endregion
								
	}
}
