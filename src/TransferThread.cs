/*
 * Uploads a file to the device over a serial port in 136-byte packets, one at a time. After
 * skipping a header of 10 bytes (11 when the erase or new-version flag is set), it sends each
 * packet and then spins until the PortListener flags report ACK, which moves on to the next
 * packet, or NAK, which resends the same one. A static stop flag on MainForm aborts the upload.
 * Progress shows on the form, and at the end the port is closed, the buttons are restored and
 * static flags on other forms are reset.
 */
using System.IO;
using DMXUploader2._0.UI;
using System.Windows.Forms;
using System.Drawing;

namespace DMXUploader2._0.Control
{
    public class TransferThread
    {
        private MainForm mf;
        private string inputFilePath;
        private string comName;
        private bool eraseFlag;
        private bool newVersionFlag;
        private int transferSpeed = 1;

        public TransferThread(MainForm mf, string inputFilePath, string comName, bool eraseFlag, bool newVersionFlag)
        {
            this.mf = mf;
            this.inputFilePath = inputFilePath;
            this.comName = comName;
            this.eraseFlag = eraseFlag;
            this.newVersionFlag = newVersionFlag;
        }

        public void transfer()
        {
            // Cleared first, so a stop left over from an earlier upload does not end this one at
            // once.
            MainForm.setSTOPFLAG(false);
            SerialPortManager spManager = new SerialPortManager(comName);
            spManager.init();
            long fileLength = 0;
            FileStream fileStream = new FileStream(this.inputFilePath, FileMode.Open, FileAccess.Read);
            //读前10字节
            fileStream.Read(new byte[10], 0, 10);               

            if (eraseFlag)
            {
                // The extra header byte read here is excluded from the payload size, which gives
                // the length minus 11.
                fileStream.Read(new byte[1], 0, 1);
                //读去掉前10字节和否文件擦除标志位一个字节后的字节数大小
                fileLength = fileStream.Length - 11;
            }
            else
            {
                if (newVersionFlag)
                {
                    fileStream.Read(new byte[1], 0, 1);
                    //读去掉前10字节和否文件擦除标志位一个字节后的字节数大小
                    fileLength = fileStream.Length - 11;
                }
                else
                {
                    fileLength = fileStream.Length - 10;
                }
            }

            //计算要传送的包数
            int packageNum = 0;
            // Rounds up. For example, a 300-byte payload is 2 full packets with 28 bytes left
            // over, so 3 packets.
            if (fileLength % 136 == 0)
            {
                packageNum = (int)fileLength / 136;
            }
            else
            {
                packageNum = (int)(fileLength / 136 + 1);
            }
            this.mf.getProgressBar().Maximum = packageNum;
            int sendCount = 0;
            int readByte;
            //读包
            byte[] packet = new byte[136];
            readByte = fileStream.Read(packet, 0, 136);
            bool sendFlag = true;
            bool sendByteFlag = true;
            int showNum = 1;
            while (readByte != 0)
            {
                // Busy-waits with no sleep. sendFlag limits sending to once per reply, and only an
                // ACK or a stop leaves this loop.
                while (true)
                {
                    if (sendFlag)
                    {
                        // Byte 6 of every packet, resends included, is overwritten with the speed
                        // value before sending.
                        packet[6] = (byte)this.transferSpeed;
                        //设置加速传输方法
                        spManager.send(packet);
                        //传输的方法
                        if (sendByteFlag)
                        {
                            if (sendCount < packageNum)
                            {
                                sendCount = sendCount + 1;
                                double d = (double)sendCount / packageNum * 100;
                                string percentString = string.Format("{0:F}%", d);
                                // Toggles only when showNum is even, so the label color flips on
                                // every second packet counted.
                                if (mf.getPercentLabel().ForeColor == Color.Black && showNum % 2 == 0)
                                {
                                    mf.getPercentLabel().ForeColor = Color.Blue;
                                }
                                else if (mf.getPercentLabel().ForeColor == Color.Blue && showNum % 2 == 0)
                                {
                                    mf.getPercentLabel().ForeColor = Color.Black;
                                }
                                mf.getPercentLabel().Text = "Uploading " + percentString;
                                mf.getProgressBar().Value = sendCount;
                                showNum++;
                            }
                            else
                            {
                                mf.getProgressBar().Value = packageNum;
                            }
                        }
                        sendFlag = false;
                    }
                    if (PortListener.isNAKFlag())
                    {
                        PortListener.setNAKFlag(false);
                        sendFlag = true;
                        sendByteFlag = false;
                    }
                    // If NAK and ACK are both set in one pass, this branch runs last and wins, so
                    // the next packet is read.
                    if (PortListener.isACKFlag())
                    {
                        PortListener.setACKFlag(false);
                        sendFlag = true;
                        sendByteFlag = true;
                        // The next packet is read only after an ACK. A zero result after the last
                        // packet ends the outer loop.
                        readByte = fileStream.Read(packet, 0, 136);
                        break;
                    }
                    if (MainForm.isSTOPFLAG())
                    {
                        break;
                    }
                }
                if (MainForm.isSTOPFLAG())
                {
                    break;
                }
            }

            fileStream.Close();
           
            // A stop before the final ACK leaves readByte nonzero, so no success message is shown.
            if (readByte == 0)
            {
                mf.getPercentLabel().ForeColor = Color.Black;
                MessageBox.Show(mf, "Upgrade Successful!");
                mf.getPercentLabel().Text = "100%";
            }
            spManager.close();
            mf.getRefreshButton().Enabled = true;
            mf.getAddFileButton().Enabled = true;
            mf.getUploadButton().Enabled = true;
            mf.getStopButton().Enabled = false;
            // These static flags on other forms are reset however the transfer ended.
            MK2WASH_MessageDialog.IS_RE_PLUG_FLAG = false;
            CountDownForm.COUNTDOWN_FINISH_FLAG = false;
        }
    }
}
