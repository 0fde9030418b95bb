using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using VisioForge.Types;
using VisioForge.VideoCapture;

// Lists the devices, captures about two seconds of the first camera to an AVI file, saves a frame as PNG and stops.
internal static class Program
{
    /// <summary>
    /// Windows Forms needs a single-threaded apartment for the form and panel used here.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        using (Form form = new Form { Width = 660, Height = 520 })
        {
            Panel panel = new Panel { Dock = DockStyle.Fill };
            form.Controls.Add(panel);
            // Show creates the window handles of the form and its panel before the panel is given
            // to the capture object.
            form.Show();

            VideoCaptureSlave capture = new VideoCaptureSlave(panel);
            capture.OnError += (sender, e) => Console.WriteLine("OnError: " + e.Message);

            Console.WriteLine("Video capture devices: " + string.Join(", ", capture.Video_CaptureDevices()));
            Console.WriteLine("Audio capture devices: " + string.Join(", ", capture.Audio_CaptureDevices()));

            string avi = Path.Combine(Path.GetTempPath(), "capture-example.avi");
            string png = Path.Combine(Path.GetTempPath(), "capture-example.png");
            // Each [0] assumes at least one entry; with no device or codec the lookup fails before
            // capture starts.
            capture.Video_CaptureDevice = capture.Video_CaptureDevices()[0];
            capture.Video_CaptureFormat = "640x480 RGB24";
            capture.Audio_CaptureDevice = capture.Audio_CaptureDevices()[0];
            capture.Audio_OutputDevice = capture.Audio_OutputDevices()[0];
            capture.Mode = VFVideoCaptureMode.VideoCapture;
            capture.Output_Format = VFVideoCaptureOutputFormat.AVI;
            capture.Video_Codec = capture.Video_Codecs()[0];
            capture.Audio_Codec_Name = capture.Audio_Codecs()[0];
            capture.Output_Filename = avi;

            capture.Start();
            Console.WriteLine("Status after Start: " + capture.Status);
            // Twenty passes of 100 ms give about two seconds, and DoEvents keeps the form's
            // messages flowing meanwhile.
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }

            // The frame is saved before Stop, while the capture still runs.
            capture.Frame_Save(png, VFImageFormat.PNG, 90);
            capture.Stop();
            Console.WriteLine("Status after Stop: " + capture.Status);
            Console.WriteLine("AVI file: " + (File.Exists(avi) ? new FileInfo(avi).Length + " bytes" : "missing"));
            Console.WriteLine("PNG file: " + (File.Exists(png) ? new FileInfo(png).Length + " bytes" : "missing"));
            capture.Dispose();
        }
    }
}
