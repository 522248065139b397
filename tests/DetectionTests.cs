/*
 * Checks the detection of a plugged fixture. Each Device plugs one in, and the test waits until
 * the port is listed and selected, the countdown shows 55 to 60 seconds and then falls, and
 * unplugging clears both. A second test confirms that a fixture present at start is neither listed
 * nor counted down.
 */
using System.Text.RegularExpressions;
using DMXUploader2._0.UI;
using Xunit;

namespace DMXUploader2._0.Tests
{
    public class DetectionTests
    {
        /// <summary>
        /// Parses "&lt;n&gt;s" and returns -1 for anything else, so "57s" gives 57 and "" gives -1.
        /// A wait on a value above 0 therefore lasts until the countdown text appears.
        /// </summary>
        private static int Seconds(MainForm form)
        {
            Match match = Regex.Match(form.getBoxCountDownLabel().Text, @"^(\d+)s$");
            return match.Success ? int.Parse(match.Groups[1].Value) : -1;
        }

        [Fact]
        public void EachPlugInListsThePortAndCountsDownAndUnplugClearsBoth()
        {
            MainForm form = Device.StartProgram();
            bool offFormThread = false;
            // The |= keeps the flag true once any change to the label has come from a thread other
            // than the form's.
            form.getBoxCountDownLabel().TextChanged += (sender, e) => offFormThread |= form.InvokeRequired;
            // The second plug-in starts a fresh countdown.
            for (int plugIn = 0; plugIn < 2; plugIn++)
            {
                using (new Device())
                {
                    Device.WaitFor(() => form.getComNameComboBox().Items.Count == 1);
                    Assert.Equal(Device.Port, form.getComNameComboBox().SelectedItem);
                    Device.WaitFor(() => Seconds(form) > 0);
                    int first = Seconds(form);
                    Assert.InRange(first, 55, 60);
                    Device.WaitFor(() => Seconds(form) < first);
                }
                Device.WaitFor(() => form.getComNameComboBox().Items.Count == 0 && form.getBoxCountDownLabel().Text == "");
            }
            Assert.False(offFormThread, "the timers changed the form from another thread");
        }

        [Fact]
        public void FixturePresentAtStartGetsNoCountdownAndIsNotListed()
        {
            using (new Device())
            {
                MainForm form = Device.StartProgram();
                // An absence cannot be waited for, so a fixed pause gives detection time to act
                // before the checks.
                System.Threading.Thread.Sleep(1500);
                Assert.Empty(form.getComNameComboBox().Items);
                Assert.Equal("", form.getBoxCountDownLabel().Text);
            }
        }
    }
}
