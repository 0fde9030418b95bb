// Stands in for the maker's native video effects filter: keeps the effect list (IVFEffects45) and the parameters it is
// given (IVFFilterSettings), loads picture logo files, hands each RGB24/RGB32 frame to the registered frame callbacks and
// passes it on; it renders no effect itself.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;

namespace VisioForge.NativeFilters
{
    [Guid(DSVideoEffectsPro.ClsidString)]
    [StandInFilter("VisioForge Video Effects Pro", null)]
    public class VideoEffectsProFilter : TransformStandIn, IVFEffects45, IVFVideoEffectsPro, IVFFilterSettings
    {
        private readonly List<VFVideoEffect.Settings> effects = new List<VFVideoEffect.Settings>();

        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();

        private VFFrameCallback callback24;

        private VFFrameCallback callback32;

        public VideoEffectsProFilter() : base("VisioForge Video Effects Pro", MediaType.Video)
        {
        }

        public VFEffectList effect
        {
            get => new VFEffectList(this);
            set
            {
            }
        }

        public VFVideoEffect.Settings effect_settings
        {
            set
            {
                lock (effects)
                {
                    int i = effects.FindIndex(e => e.ID == value.ID);
                    if (i < 0)
                    {
                        effects.Add(value);
                    }
                    else
                    {
                        effects[i] = value;
                    }
                }

                LoadLogo(value);
            }
        }

        public void add_effect(VFVideoEffect.Settings settings)
        {
            lock (effects)
            {
                effects.Add(settings);
            }

            LoadLogo(settings);
        }

        // A picture logo (type 1) given by file is loaded when it is set; a file that cannot be read fails the call.
        private static void LoadLogo(VFVideoEffect.Settings settings)
        {
            if (settings.Type == 1 && settings.GraphicalLogo.HBmp == 0 && !string.IsNullOrEmpty(settings.GraphicalLogo.Filename))
            {
                using (System.Drawing.Image.FromFile(settings.GraphicalLogo.Filename))
                {
                }
            }
        }

        public void remove_effect(int id)
        {
            lock (effects)
            {
                effects.RemoveAll(e => e.ID == id);
            }
        }

        public int get_effect_count()
        {
            lock (effects)
            {
                return effects.Count;
            }
        }

        public VFVideoEffect.Settings get_effect(int index)
        {
            lock (effects)
            {
                return effects[index];
            }
        }

        public void set_sg_callback_24(VFFrameCallback callback)
        {
            callback24 = callback;
        }

        public void set_sg_callback_32(VFFrameCallback callback)
        {
            callback32 = callback;
        }

        public int SetParam(string name, object value)
        {
            lock (settings)
            {
                settings[name] = value;
            }

            return 0;
        }

        public int GetParam(string name, out object value)
        {
            lock (settings)
            {
                return settings.TryGetValue(name, out value) ? 0 : HResult.E_INVALIDARG;
            }
        }

        protected override void OnReceive(StandInPin input, MediaSample sample)
        {
            VFFrameCallback cb24 = callback24, cb32 = callback32;
            AMMediaType type = Input.ConnectedType;
            VideoInfoHeader vih = Formats.GetVideoInfo(type);
            int bits = type == null ? 0 : type.subType == MediaSubType.RGB24 ? 24 : type.subType == MediaSubType.RGB32 ? 32 : 0;
            bool keep = true;
            if (vih != null && bits != 0 && (cb24 != null || cb32 != null))
            {
                GCHandle handle = GCHandle.Alloc(sample.Buffer, GCHandleType.Pinned);
                try
                {
                    IntPtr buffer = handle.AddrOfPinnedObject();
                    int width = vih.BmiHeader.Width, height = Math.Abs(vih.BmiHeader.Height);
                    keep = cb24 == null || cb24(buffer, sample.Length, width, height, bits, sample.StartTime);
                    keep &= cb32 == null || cb32(buffer, sample.Length, width, height, bits, sample.StartTime);
                }
                finally
                {
                    handle.Free();
                }
            }

            if (keep)
            {
                base.OnReceive(input, sample);
            }
        }
    }
}
