/*
 * Configures a resize filter through its IVFResize interface. The crop, size and mode properties
 * stay plain values until Update copies them to the filter. InitIntf caches the interface after
 * Init creates the filter, Update fetches it lazily if needed, and Clear drops the cached
 * reference before the base class releases the filter.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSResize : DSBaseFilter
    {
        public static readonly Guid CLSID_VFResize = new Guid("7C4A6E1D-2B3F-4A58-9E61-5D0C8B2F3A71");

        private IVFResize resize;

        public DSResize()
        {
            ClassID = CLSID_VFResize;
            Name = "VisioForge Resize";
        }

        public int CropLeft { get; set; }

        public int CropTop { get; set; }

        public int CropRight { get; set; }

        public int CropBottom { get; set; }

        public int NewWidth { get; set; }

        public int NewHeight { get; set; }

        /// <summary>
        /// Width and Height are aliases of NewWidth and NewHeight, just as Mode is an alias of
        /// ResizeMode.
        /// </summary>
        public int Width
        {
            get => NewWidth;
            set => NewWidth = value;
        }

        public int Height
        {
            get => NewHeight;
            set => NewHeight = value;
        }

        public bool LetterBox { get; set; }

        public VFResizeMode ResizeMode { get; set; }

        public VFResizeMode Mode
        {
            get => ResizeMode;
            set => ResizeMode = value;
        }

        public int SrcWidth { get; set; }

        public int SrcHeight { get; set; }

        public override bool Init(IFilterGraph2 graph, Guid clsid)
        {
            return base.Init(graph, clsid) && InitIntf();
        }

        public override bool InitIntf()
        {
            resize = Filter as IVFResize;
            // An error is raised only when a filter exists but lacks the interface; with no filter
            // the method just returns false.
            if (resize == null && Filter != null)
            {
                RaiseError("Resize interface not available");
            }

            return resize != null;
        }

        public void Update()
        {
            if (resize == null && !InitIntf())
            {
                return;
            }

            // Source size, crop and mode go to the filter before the output resolution, and only
            // the resolution call's result is checked.
            resize.put_SourceSize(SrcWidth, SrcHeight);
            resize.put_Crop(CropLeft, CropTop, CropRight, CropBottom);
            resize.put_ResizeMode((int)ResizeMode, LetterBox);
            int hr = resize.put_Resolution(NewWidth, NewHeight);
            if (hr < 0)
            {
                RaiseError("Unable to apply resize settings: " + DsError.GetErrorText(hr));
            }
        }

        public override void Clear()
        {
            resize = null;
            base.Clear();
        }
    }
}
