using System.Drawing;
using System.Windows.Forms;

namespace DMXUploader2._0.UI
{
    partial class MainForm
    {
        private ComboBox comNameComboBox;
        private Label boxCountDownLabel;
        private Button refreshButton;
        private TextBox filePathTextBox;
        private Button addFileButton;
        private CheckBox eraseCheckBox;
        private Button uploadButton;
        private Button stopButton;
        private ProgressBar progressBar;
        private Label percentLabel;

        private void InitializeComponent()
        {
            this.comNameComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Size = new Size(200, 21) };
            // Visible from the start with empty text: TimeThread only changes its text.
            this.boxCountDownLabel = new Label { Location = new Point(220, 15), Size = new Size(60, 20) };
            this.refreshButton = new Button { Text = "Refresh", Location = new Point(290, 10), Size = new Size(90, 25) };
            this.filePathTextBox = new TextBox { ReadOnly = true, Location = new Point(12, 45), Size = new Size(268, 21) };
            this.addFileButton = new Button { Text = "Add file", Location = new Point(290, 43), Size = new Size(90, 25) };
            this.eraseCheckBox = new CheckBox { Text = "Erase", Location = new Point(12, 78), Size = new Size(80, 24) };
            this.uploadButton = new Button { Text = "Upload", Location = new Point(190, 78), Size = new Size(90, 25) };
            this.stopButton = new Button { Text = "Stop", Enabled = false, Location = new Point(290, 78), Size = new Size(90, 25) };
            this.progressBar = new ProgressBar { Location = new Point(12, 115), Size = new Size(368, 23) };
            // Black: TransferThread toggles it between black and blue.
            this.percentLabel = new Label { Text = "0%", ForeColor = Color.Black, Location = new Point(12, 145), Size = new Size(368, 20) };
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            this.addFileButton.Click += new System.EventHandler(this.addFileButton_Click);
            this.uploadButton.Click += new System.EventHandler(this.uploadButton_Click);
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { comNameComboBox, boxCountDownLabel, refreshButton, filePathTextBox, addFileButton, eraseCheckBox, uploadButton, stopButton, progressBar, percentLabel });
            this.ClientSize = new Size(392, 175);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Text = "Firmware Upload";
        }
    }
}
