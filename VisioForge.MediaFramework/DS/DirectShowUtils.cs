/*
 * Stops or resumes a filter graph through IMediaControl depending on the state GetState reports
 * within a one-second wait.
 */
using DirectShowLib;

namespace VisioForge.MediaFramework.DS
{
    public static class DirectShowUtils
    {
        /// <summary>
        /// The HRESULT from GetState is ignored; only the state it writes is used.
        /// </summary>
        private static FilterState GetState(IMediaControl control)
        {
            control.GetState(1000, out FilterState state);
            return state;
        }

        public static void StopIfGraphRunning(IMediaControl control)
        {
            if (control != null && GetState(control) != FilterState.Stopped)
            {
                control.Stop();
            }
        }

        /// <summary>
        /// Only a paused graph is run; a stopped or running graph is left as it is.
        /// </summary>
        public static void ResumeIfGraphRunning(IMediaControl control)
        {
            if (control != null && GetState(control) == FilterState.Paused)
            {
                control.Run();
            }
        }
    }
}
