/*
 * Watches for a configured serial port to appear and drives a 60-second countdown on the main
 * form. A 50 ms timer scans the system's port names. When the port first shows up, and it was not
 * marked as already plugged in, the watcher starts a one-second countdown timer, lists the port in
 * the combo box and sets static form flags. When the port is gone, it stops the countdown, clears
 * the combo box and label, and sets the version flag back to 0.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Timers;
using DMXUploader2._0.UI;
using Microsoft.VisualBasic.Devices;


namespace DMXUploader2._0.Control
{
    public class TimeThread
    {
        private MainForm mf;
        private Timer boxTimer = new Timer();
        private Timer listenPortTimer = new Timer();
        private Computer computer = new Computer();
        /// <summary>
        /// Set once the port has been seen, so later ticks cannot restart the countdown. It is
        /// cleared only when the port disappears.
        /// </summary>
        private bool countDownFlag = false; 
        /// <summary>
        /// When true, the first sighting of the port only marks it as seen, with no countdown and
        /// no combo box entry. A countdown then needs the port to vanish and return.
        /// </summary>
        private bool alreadyPlugInFlag = false;
        private int second;
        private string devicePort = ConfigurationManager.AppSettings["DevicePort"];

        public TimeThread(MainForm mf, bool alreadyPlugInFlag)
        {
            this.mf = mf;
            // Both timers raise their ticks on the form's thread, which owns the controls they change.
            this.boxTimer.SynchronizingObject = mf;
            this.listenPortTimer.SynchronizingObject = mf;
            this.boxTimer.Interval = 1000;
            this.boxTimer.Elapsed += new ElapsedEventHandler(boxTimer_Elapsed);
            this.boxTimer.Enabled = false;
            this.listenPortTimer.Interval = 50;
            this.listenPortTimer.Elapsed += new ElapsedEventHandler(listenPortTimer_Elapsed);
            this.listenPortTimer.Enabled = true;
            this.alreadyPlugInFlag = alreadyPlugInFlag;
        }

        public void threadInit()
        {
            
        }

        public void boxTimerStop()
        {
            this.boxTimer.Enabled = false;
        }

        private void boxTimerStart()
        {
            mf.getBoxCountDownLabel().Visible = true;
            this.second = 60;
            this.boxTimer.Enabled = true;
            // Version flag 1 is set while counting. The countdown handler moves it to 2 at zero,
            // and the port watcher resets it to 0 on unplug.
            MainForm.setSoftWareVersionFlag(1);
        }

        /// <summary>
        /// Runs on the form's thread. At zero the version flag becomes 2
        /// and the label stays at "0s" until the timer stops.
        /// </summary>
        private void boxTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Starting from 60, the first tick shows 60s and then at once 59s. After sixty ticks
            // second reaches 0, and each tick after that keeps "0s" and re-sets flag 2.
            if (second != 0)
            {
                mf.setBoxCountDownTimeLabelText(this.second + "s");
                this.second = this.second - 1;
            }
            else
            {
                MainForm.setSoftWareVersionFlag(2);
            }
            mf.setBoxCountDownTimeLabelText(this.second + "s");
        }

        /// <summary>
        /// Polls every 50 ms for the DevicePort setting, the fixed port the device shows up on.
        /// </summary>
        private void listenPortTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            foreach (string COM in computer.Ports.SerialPortNames)
            {
                if (COM.Equals(devicePort))
                {
                    // The combo box serves as a marker. Once the port is listed, later ticks skip
                    // this block while the port stays present.
                    if (!mf.getComNameComboBox().Items.Contains(devicePort))
                    {
                        if (!countDownFlag)
                        {
                            if (!alreadyPlugInFlag)
                            {
                                boxTimerStart();
                                mf.getComNameComboBox().Items.Add(COM);
                                mf.getComNameComboBox().SelectedIndex = 0;
                                MainForm.setAlreadyUploadFlag(false);
                            }
                        }
                        countDownFlag = true;
                        alreadyPlugInFlag = false;
                    }
                    break;
                }
            }
            // This check runs on every tick while the port is absent, not just once on removal, so
            // the combo box and label are cleared again each time.
            if (!computer.Ports.SerialPortNames.Contains(devicePort))
            {
                countDownFlag = false;
                this.boxTimer.Enabled = false;
                mf.getComNameComboBox().Items.Clear();
                mf.setBoxCountDownTimeLabelText("");
                MainForm.setSoftWareVersionFlag(0);
            }
        }
    }
}
