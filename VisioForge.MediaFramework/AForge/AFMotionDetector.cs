using System;
using System.Drawing;
using System.Runtime.InteropServices;
using VisioForge.MediaFramework.Classes;
using VisioForge.Types;

namespace VisioForge.MediaFramework.AForge
{
    // Motion detector on raw frames: each frame's grey image is compared with a background (a slowly adapting model for
    // SimpleBackgroundModeling, the previous frame otherwise); pixels that differ by more than DifferenceThreshold are
    // motion. The share of motion pixels is raised through OnMotionDetection; motion regions or grid cells can be
    // highlighted in the frame.
    public class AFMotionDetector
    {
        private readonly object sync = new object();

        private byte[] frame = new byte[0];

        private byte[] gray;

        private byte[] background;

        private bool[] motion;

        private bool started;

        public AFMotionProcessorType ProcessorType { get; set; }

        public AFMotionDetectorType DetectorType { get; set; }

        public int DifferenceThreshold { get; set; } = 15;

        public bool SuppressNoise { get; set; } = true;

        public bool KeepObjectsEdges { get; set; }

        public Color HighlightColor { get; set; } = Color.Red;

        public bool HighlightMotionRegions { get; set; } = true;

        public int MinObjectsWidth { get; set; }

        public int MinObjectsHeight { get; set; }

        public int GridWidth { get; set; } = 16;

        public int GridHeight { get; set; } = 16;

        public bool HighlightMotionGrid { get; set; }

        public float MotionAmountToHighlight { get; set; } = 0.15f;

        public event EventHandler<AFMotionDetectionEventArgs> OnMotionDetection;

        public void Start()
        {
            started = true;
        }

        public void Clean()
        {
            lock (sync)
            {
                started = false;
                background = null;
                gray = null;
                motion = null;
            }
        }

        public void ProcessFrame(ref VideoFrameBufferEventArgs2 e)
        {
            lock (sync)
            {
                Process(e);
            }
        }

        private void Process(VideoFrameBufferEventArgs2 e)
        {
            if (!started || e == null || e.Buffer == IntPtr.Zero || e.Width <= 0 || e.Height <= 0)
            {
                return;
            }

            int w = e.Width, h = e.Height, bytes = Image.GetPixelFormatSize(e.PixelFormat) / 8;
            int stride = (w * bytes + 3) & ~3;
            if (bytes < 3 || stride * h > e.BufferLen)
            {
                return;
            }

            if (frame.Length < e.BufferLen)
            {
                frame = new byte[e.BufferLen];
            }

            Marshal.Copy(e.Buffer, frame, 0, e.BufferLen);
            if (gray == null || gray.Length != w * h)
            {
                gray = new byte[w * h];
                motion = new bool[w * h];
                background = null;
            }

            for (int y = 0; y < h; y++)
            {
                int row = (h - 1 - y) * stride;
                for (int x = 0; x < w; x++)
                {
                    int i = row + x * bytes;
                    gray[y * w + x] = (byte)((frame[i + 2] * 77 + frame[i + 1] * 150 + frame[i] * 29) >> 8);
                }
            }

            if (background == null)
            {
                background = (byte[])gray.Clone();
                Raise(0);
                return;
            }

            for (int i = 0; i < gray.Length; i++)
            {
                motion[i] = Math.Abs(gray[i] - background[i]) > DifferenceThreshold;
                if (DetectorType == AFMotionDetectorType.SimpleBackgroundModeling)
                {
                    background[i] = (byte)(background[i] + Math.Sign(gray[i] - background[i]));
                }
                else
                {
                    background[i] = gray[i];
                }
            }

            if (SuppressNoise)
            {
                motion = Morph(motion, w, h, false);
                if (KeepObjectsEdges)
                {
                    motion = Morph(motion, w, h, true);
                }
            }

            int count = 0, left = w, right = -1, top = h, bottom = -1;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    if (motion[y * w + x])
                    {
                        count++;
                        left = Math.Min(left, x);
                        right = Math.Max(right, x);
                        top = Math.Min(top, y);
                        bottom = Math.Max(bottom, y);
                    }
                }
            }

            if (count > 0 && (right - left + 1 < MinObjectsWidth || bottom - top + 1 < MinObjectsHeight))
            {
                count = 0;
            }

            if (count > 0 && (HighlightMotionRegions || HighlightMotionGrid))
            {
                Highlight(e, w, h, bytes, stride);
            }

            Raise((float)count / (w * h));
        }

        private void Raise(float level)
        {
            OnMotionDetection?.Invoke(this, new AFMotionDetectionEventArgs(level));
        }

        // Erosion (dilate false) or dilation (dilate true) with the 4-neighbourhood.
        private static bool[] Morph(bool[] src, int w, int h, bool dilate)
        {
            var dst = new bool[src.Length];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = y * w + x;
                    bool l = x > 0 && src[i - 1], r = x < w - 1 && src[i + 1], u = y > 0 && src[i - w], d = y < h - 1 && src[i + w];
                    dst[i] = dilate ? src[i] || l || r || u || d : src[i] && l && r && u && d;
                }
            }

            return dst;
        }

        private void Highlight(VideoFrameBufferEventArgs2 e, int w, int h, int bytes, int stride)
        {
            int gw = Math.Max(1, GridWidth), gh = Math.Max(1, GridHeight);
            var cells = new int[gw * gh];
            if (HighlightMotionGrid)
            {
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        if (motion[y * w + x])
                        {
                            cells[y * gh / h * gw + x * gw / w]++;
                        }
                    }
                }
            }

            float cellArea = (float)w * h / (gw * gh);
            Color c = HighlightColor;
            for (int y = 0; y < h; y++)
            {
                int row = (h - 1 - y) * stride;
                for (int x = 0; x < w; x++)
                {
                    bool mark = HighlightMotionRegions && motion[y * w + x]
                        || HighlightMotionGrid && cells[y * gh / h * gw + x * gw / w] / cellArea > MotionAmountToHighlight && (x * gw % w < gw || y * gh % h < gh);
                    if (mark)
                    {
                        int i = row + x * bytes;
                        frame[i] = c.B;
                        frame[i + 1] = c.G;
                        frame[i + 2] = c.R;
                    }
                }
            }

            Marshal.Copy(frame, 0, e.Buffer, e.BufferLen);
            e.UpdateData = true;
        }
    }
}
