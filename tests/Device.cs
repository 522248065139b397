using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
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
