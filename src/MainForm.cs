/*
 * Builds the upload window and holds the static flags that other threads read and write through
 * static setters. The constructor checks whether the configured port is already present and hands
 * the form and that answer to TimeThread. Upload checks its inputs, stops the countdown, locks the
 * buttons and starts TransferThread on a background thread with the file, the port, the erase
 * choice and whether the version flag is 2. Stop only raises STOP_FLAG. Refresh lists the serial
 * ports again.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DMXUploader2._0.Control;
using Microsoft.VisualBasic.Devices;

namespace DMXUploader2._0.UI
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Volatile, so that other threads reading it through isSTOPFLAG see the write made by the
        /// Stop click on the UI thread.
        /// </summary>
        private static volatile bool STOP_FLAG = false;
        /// <summary>
        /// Read only when Upload is clicked, and only the value 2 changes what the transfer gets.
        /// </summary>
        private static int softWareVersionFlag = 0;
        private static bool alreadyUploadFlag = false;

        /// <summary>
        /// Created once per form and stopped when an upload starts.
        /// </summary>
        private TimeThread timeThread;

        public MainForm()
        {
            InitializeComponent();
            // A fixture plugged in before the start gets no countdown for its first detection.
            bool alreadyPlugInFlag = new Computer().Ports.SerialPortNames.Contains(ConfigurationManager.AppSettings["DevicePort"]);
            // The form itself goes to TimeThread, and the public getters below are how code
            // outside the form reaches its controls.
            this.timeThread = new TimeThread(this, alreadyPlugInFlag);
        }

        /// <summary>
        /// The Stop click sets it to true, and this form never sets it back to false.
        /// </summary>
        public static void setSTOPFLAG(bool stopFlag)
        {
            MainForm.STOP_FLAG = stopFlag;
        }
        public static bool isSTOPFLAG()
        {
            return STOP_FLAG;
        }
        /// <summary>
        /// 0: no fixture, 1: counting down, 2: the countdown reached zero and the upload uses the new
        /// version's format.
        /// </summary>
        public static void setSoftWareVersionFlag(int softWareVersionFlag)
        {
            MainForm.softWareVersionFlag = softWareVersionFlag;
        }
        public static void setAlreadyUploadFlag(bool alreadyUploadFlag)
        {
            MainForm.alreadyUploadFlag = alreadyUploadFlag;
        }

        /// <summary>
        /// Callers on other threads must reach these controls through Invoke, which DetectionTests
        /// checks for the countdown label.
        /// </summary>
        public ComboBox getComNameComboBox()
        {
            return comNameComboBox;
        }
        public Label getBoxCountDownLabel()
        {
            return boxCountDownLabel;
        }
        /// <summary>
        /// Sets Text directly without Invoke, so it must be called on the form's thread.
        /// </summary>
        public void setBoxCountDownTimeLabelText(string text)
        {
            boxCountDownLabel.Text = text;
        }
        public ProgressBar getProgressBar()
        {
            return progressBar;
        }
        public Label getPercentLabel()
        {
            return percentLabel;
        }
        public Button getRefreshButton()
        {
            return refreshButton;
        }
        public Button getAddFileButton()
        {
            return addFileButton;
        }
        public Button getUploadButton()
        {
            return uploadButton;
        }
        public Button getStopButton()
        {
            return stopButton;
        }

        /// <summary>
        /// On Cancel the earlier path stays. The text box is read-only, so this dialog is the only
        /// way a user sets the path.
        /// </summary>
        private void addFileButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                filePathTextBox.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// The file is checked before the port, so with neither set only the file message appears.
        /// The buttons are enabled again elsewhere when the transfer ends, as AssertButtonsBack in
        /// the tests expects.
        /// </summary>
        private void uploadButton_Click(object sender, EventArgs e)
        {
            // Only emptiness is checked here, so a path that no longer exists still gets through.
            if (filePathTextBox.Text == "")
            {
                MessageBox.Show(this, "Please add a firmware file first.");
                return;
            }
            if (comNameComboBox.SelectedItem == null)
            {
                MessageBox.Show(this, "Please select a port first.");
                return;
            }
            // The countdown is over once the upload begins.
            timeThread.boxTimerStop();
            refreshButton.Enabled = false;
            addFileButton.Enabled = false;
            uploadButton.Enabled = false;
            stopButton.Enabled = true;
            // The tests show the last argument has the same effect as Erase: the packets start at
            // file byte 11 instead of 10.
            TransferThread transferThread = new TransferThread(this, filePathTextBox.Text, comNameComboBox.SelectedItem.ToString(), eraseCheckBox.Checked, softWareVersionFlag == 2);
            // A background thread lets the click return at once and does not keep the process
            // alive after the form closes.
            new Thread(transferThread.transfer) { IsBackground = true }.Start();
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            MainForm.setSTOPFLAG(true);
        }

        /// <summary>
        /// With no ports the list stays empty and SelectedItem stays null, so Upload refuses to
        /// start.
        /// </summary>
        private void refreshButton_Click(object sender, EventArgs e)
        {
            comNameComboBox.Items.Clear();
            comNameComboBox.Items.AddRange(new Computer().Ports.SerialPortNames.ToArray());
            if (comNameComboBox.Items.Count > 0)
            {
                // Selecting the first port is what lets Upload pass its port check without a
                // manual choice.
                comNameComboBox.SelectedIndex = 0;
            }
        }
    }
}
