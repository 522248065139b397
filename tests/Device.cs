using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DMXUploader2._0.UI;
using Xunit;

// The code keeps its state in static flags: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DMXUploader2._0.Tests
{
    /// <summary>Runs stubs/device.py: the fixture plugged in until disposed.</summary>
    public sealed class Device : IDisposable
    {
        public const string Port = "/dev/ttyUSB129";
        private readonly Process process;

        public Device(string arguments = "")
        {
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.py");
            process = Process.Start(new ProcessStartInfo("python3", script + " " + arguments) { UseShellExecute = false });
            WaitFor(() => File.Exists(Port));
        }

        public void Dispose()
        {
            Process.Start("kill", process.Id.ToString()).WaitForExit();
            process.WaitForExit();
        }

        private static MainForm running;

        /// <summary>Runs a MainForm as Program does, in Application.Run, on a thread of its own, after
        /// closing the one before: mono's text layout fails when forms on two threads draw at once.</summary>
        public static MainForm StartProgram()
        {
            running?.Invoke(new MethodInvoker(running.Close));
            MainForm form = null;
            Thread ui = new Thread(() => { form = new MainForm(); Application.Run(form); }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            WaitFor(() => form != null && form.IsHandleCreated);
            return running = form;
        }

        public static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }
    }
}
