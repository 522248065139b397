/*
 * Runs whole uploads from the form to the simulated fixture, which records what it receives into
 * the image file. The test then compares that file with the packets expected from the firmware.
 * Each form is started before its fixture is plugged in, because a fixture present at start is
 * ignored. The helpers drive the buttons on the form's thread and close the message box that
 * reports success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DMXUploader2._0.UI;
using Xunit;

namespace DMXUploader2._0.Tests
{
    public class UploadTests
    {
        /// <summary>
        /// Holds the firmware bytes that the form uploads.
        /// </summary>
        private readonly string firmware = Path.GetTempFileName();
        /// <summary>
        /// The fixture records the received bytes here, and they are compared with Packets.
        /// </summary>
        private readonly string image = Path.GetTempFileName();

        /// <summary>The packets as TransferThread sends them: from <paramref name="start"/> on, 136 bytes each,
        /// byte 6 set to the speed, the last one filled up with what the previous one left in the buffer.</summary>
        private static byte[] Packets(byte[] file, int start)
        {
            List<byte> packets = new List<byte>();
            byte[] packet = new byte[136];
            // For example, 1000 bytes from start 10 give packets at 10, 146, … 962, which is 8
            // packets. The last one copies only 38 new bytes and keeps 98 left from the packet
            // before, for 1088 bytes in all.
            for (int i = start; i < file.Length; i += 136)
            {
                Array.Copy(file, i, packet, 0, Math.Min(136, file.Length - i));
                packet[6] = 1;
                packets.AddRange(packet);
            }
            return packets.ToArray();
        }

        /// <summary>A running form with the file chosen, made before the fixture is plugged in.</summary>
        private MainForm FormWithFile(byte[] file)
        {
            File.WriteAllBytes(firmware, file);
            MainForm form = Device.StartProgram();
            // The form runs on its own UI thread, so the change goes through Invoke. The path box
            // is the only TextBox and is read-only only to the user.
            form.Invoke(new MethodInvoker(() => form.Controls.OfType<TextBox>().Single().Text = firmware));
            return form;
        }

        private static void Click(Button button)
        {
            // Invoke waits for the handler, so the asserts that follow see the button states the
            // click left.
            button.Invoke(new MethodInvoker(button.PerformClick));
        }

        private static bool CloseMessageBox()
        {
            // The message box is found by its runtime type name, and ToArray takes a snapshot of
            // OpenForms first. The method returns true only when a box was found and closed, so
            // WaitFor(CloseMessageBox) waits until one appears.
            Form box = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            box?.Invoke(new MethodInvoker(box.Close));
            return box != null;
        }

        private static void AssertButtonsBack(MainForm form)
        {
            // Upload becoming enabled marks the end of the transfer, and only then are the other
            // buttons checked.
            Device.WaitFor(() => form.getUploadButton().Enabled);
            Assert.True(form.getRefreshButton().Enabled && form.getAddFileButton().Enabled);
            Assert.False(form.getStopButton().Enabled);
        }

        private void UploadToSuccess(MainForm form)
        {
            Device.WaitFor(() => form.getComNameComboBox().SelectedItem != null);
            Click(form.getUploadButton());
            Assert.False(form.getUploadButton().Enabled || form.getAddFileButton().Enabled || form.getRefreshButton().Enabled);
            // A successful upload shows a message box, which must be closed before the buttons
            // come back.
            Device.WaitFor(CloseMessageBox);
            AssertButtonsBack(form);
            Assert.Equal("100%", form.getPercentLabel().Text);
            Assert.Equal(form.getProgressBar().Maximum, form.getProgressBar().Value);
        }

        [Theory]
        [InlineData("", false, 1000)]
        [InlineData("--nak 1 3", false, 1000)]  // each NAKed packet is sent again, the image is the same
        [InlineData("", true, 11 + 136)]         // Erase skips byte 10 too; one packet, the bar full
        public void UploadSendsTheFileInPacketsAndEndsInSuccess(string deviceArguments, bool erase, int length)
        {
            byte[] file = new byte[length];
            // Seeding with the length gives the same bytes on every run.
            new Random(length).NextBytes(file);
            MainForm form = FormWithFile(file);
            using (new Device("--image " + image + " " + deviceArguments))
            {
                form.Invoke(new MethodInvoker(() => form.Controls.OfType<CheckBox>().Single().Checked = erase));
                // Another program reading the file does not stop the upload.
                using (File.OpenRead(firmware))
                {
                    UploadToSuccess(form);
                }
                // The first 10 bytes are never sent, or the first 11 with Erase.
                Assert.Equal(Packets(file, erase ? 11 : 10), File.ReadAllBytes(image));
            }
        }

        [Fact]
        public void AfterTheCountdownReachesZeroTheUploadSkipsByteTenToo()
        {
            byte[] file = new byte[11 + 136];
            new Random(0).NextBytes(file);
            MainForm form = FormWithFile(file);
            using (new Device("--image " + image))
            {
                // The countdown starts at 55 to 60 seconds, so the wait is longer than the default
                // 10.
                Device.WaitFor(() => form.getBoxCountDownLabel().Text == "0s", 70);
                // TimeThread sets the version flag to 2 one tick after it shows "0s".
                Thread.Sleep(1500);
                UploadToSuccess(form);
                Assert.Equal(Packets(file, 11), File.ReadAllBytes(image));
            }
        }

        [Fact]
        public void StopEndsAnUploadWithoutSuccessAndTheNextUploadWorks()
        {
            byte[] file = new byte[500];
            MainForm form = FormWithFile(file);
            using (new Device("--silent"))
            {
                Device.WaitFor(() => form.getComNameComboBox().SelectedItem != null);
                Click(form.getUploadButton());
                // Stop is clicked mid-transfer, once the bar has first moved.
                Device.WaitFor(() => form.getProgressBar().Value == 1);
                Click(form.getStopButton());
                AssertButtonsBack(form);
                // Unlike success, Stop shows no message box.
                Assert.False(CloseMessageBox());
                Assert.NotEqual("100%", form.getPercentLabel().Text);
            }
            // A fresh plug-in checks that the same form can still upload after a stop.
            using (new Device("--image " + image))
            {
                UploadToSuccess(form);
                Assert.Equal(Packets(file, 10), File.ReadAllBytes(image));
            }
        }

        [Fact]
        public async Task UploadWithoutAFileSaysSoAndStartsNothing()
        {
            MainForm form = Device.StartProgram();
            // MessageBox.Show blocks the click handler until the box is closed, and Invoke waits
            // for that handler, so the closer must already be running on another thread.
            Task closer = Task.Run(() => Device.WaitFor(CloseMessageBox));
            Click(form.getUploadButton());
            await closer;
            // Upload returned before starting anything, so Stop stays disabled.
            Assert.False(form.getStopButton().Enabled);
        }
    }
}
