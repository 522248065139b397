/*
 * Opens a serial port at 115200 baud, 8 data bits, no parity and one stop bit, hooks a
 * PortListener to its received-data event, and writes 136-byte packets until it is closed.
 */
using System.IO.Ports;

namespace DMXUploader2._0.Control
{
    public class SerialPortManager
    {
        private string comNum;
        private SerialPort com;

        public SerialPortManager(string comNum)
        {
            this.comNum = comNum;
        }

        public void init()
        {
            this.com = new SerialPort();
            com.BaudRate = 115200;
            com.PortName = comNum;
            com.DataBits = 8;
            com.Parity = Parity.None;
            com.StopBits = StopBits.One;
            // With a threshold of 1, the received event fires as soon as a single byte is
            // buffered.
            com.ReceivedBytesThreshold = 1;
            PortListener pListener = new PortListener();
            com.Open();
            pListener.setCom(com);
            this.com.DataReceived += new SerialDataReceivedEventHandler(pListener.recieveData); 
        }

        public void send(byte[] packet)
        {
            // Always writes 136 bytes, so the packet passed in must be at least that long.
            com.Write(packet, 0, 136);
        }



        public void close()
        {
            com.Close();
        }
    }
}
