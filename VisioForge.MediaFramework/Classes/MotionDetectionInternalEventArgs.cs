using System;

namespace VisioForge.MediaFramework.Classes
{
    // Motion found by the effects filter: per-cell share of changed pixels (0..100, row by row from the top) and the
    // share of the whole frame (0..1).
    public class MotionDetectionInternalEventArgs : EventArgs
    {
        public MotionDetectionInternalEventArgs(byte[] matrix, int matrixWidth, int matrixHeight, float level)
        {
            Matrix = matrix;
            MatrixWidth = matrixWidth;
            MatrixHeight = matrixHeight;
            Level = level;
        }

        public byte[] Matrix { get; }

        public int MatrixWidth { get; }

        public int MatrixHeight { get; }

        public float Level { get; }
    }
}
