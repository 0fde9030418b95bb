using System.Drawing;

namespace VisioForge.MediaFramework.VisioForge
{
    public class VFVideoEffect
    {
        public struct DeintBlendSettings
        {
            public byte BlendThresh1;
            public byte BlendThresh2;
            public double BlendConstants1;
            public double BlendConstants2;
        }

        public struct DenoiseCASTSettings
        {
            public int BlockWidth;
            public int BlockHeight;
            public int TemporalDifferenceThreshold;
            public int NumberOfMotionPixelsThreshold;
            public int StrongEdgeThreshold;
            public int EdgePixelWeight;
            public int NonEdgePixelWeight;
            public int GaussianThresholdY;
            public int GaussianThresholdUV;
            public int HistoryWeight;
        }

        public struct GraphicalLogoSettings
        {
            public uint X;
            public uint Y;
            public string Filename;
            public int StretchMode;
            public int HBmp;
            public int TranspLevel;
            public int ColorKey;
            public bool UseColorKey;
        }

        public struct TextLogoSettings
        {
            public string Text;
            public int X;
            public int Y;
            public bool TransparentBg;
            public string FontName;
            public int FontSize;
            public bool FontBold;
            public bool FontItalic;
            public bool FontUnderline;
            public bool FontStrikeout;
            public int FontColor;
            public int BGColor;
            public int Transp;
            public int BorderMode;
            public int InnerBorderColor;
            public int InnerBorderSize;
            public int OuterBorderColor;
            public int OuterBorderSize;
            public bool Gradient;
            public int GradientMode;
            public int GradientColor1;
            public int GradientColor2;
            public int RectWidth;
            public int RectHeight;
            public int RotationMode;
            public int FlipMode;
            public bool BGShape;
            public int BGShapeType;
            public int BGShapeX;
            public int BGShapeY;
            public int BGShapeWidth;
            public int BGShapeHeight;
            public int BGShapeColor;
            public bool Vertical;
            public bool RightToLeft;
            public int Align;
            public int Antialiasing;
            public int DrawQuality;
        }

        // The record handed to the effects filter (IVFEffects45.effect_settings / effect += ...).
        public struct Settings
        {
            public int ID;
            public bool Enabled;
            public int StartTime;
            public int StopTime;
            public int Type;
            public int AmountI;
            public double AmountD;
            public int MinI;
            public int MaxI;
            public double ScaleD;
            public int TurbulenceI;
            public int FactorI;
            public byte DeintCAVTThreshold;
            public byte DeintTriangleWeight;
            public byte DenoiseAdaptiveThreshold;
            public byte DenoiseAdaptiveBlurMode;
            public DeintBlendSettings DeintBlend;
            public DenoiseCASTSettings DenoiseCAST;
            public GraphicalLogoSettings GraphicalLogo;
            public TextLogoSettings TextLogo;
        }

        public Settings smp;

        public VFVideoEffect()
        {
            InitStruct();
        }

        public void InitStruct()
        {
            smp = new Settings { Enabled = true, StopTime = 0 };
            smp.DeintBlend = new DeintBlendSettings { BlendThresh1 = 5, BlendThresh2 = 9, BlendConstants1 = 0.3, BlendConstants2 = 0.7 };
            smp.DenoiseCAST = new DenoiseCASTSettings
            {
                BlockWidth = 4, BlockHeight = 4, TemporalDifferenceThreshold = 16, NumberOfMotionPixelsThreshold = 0,
                StrongEdgeThreshold = 8, EdgePixelWeight = 128, NonEdgePixelWeight = 16, GaussianThresholdY = 12,
                GaussianThresholdUV = 6, HistoryWeight = 192
            };
            smp.GraphicalLogo.Filename = string.Empty;
            smp.TextLogo = new TextLogoSettings
            {
                Text = string.Empty, FontName = "Arial", FontSize = 12, FontColor = Color.White.ToArgb(),
                BGColor = Color.Black.ToArgb(), TransparentBg = true
            };
        }
    }
}
