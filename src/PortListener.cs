/*
 * Turns bytes arriving on a serial port into two process-wide flags. The data-received handler
 * reads one byte at a time and sets the acknowledge or negative-acknowledge flag. Pollers read and
 * clear those flags through the static accessors.
 */
using System.IO.Ports;

namespace DMXUploader2._0.Control
{
    public class PortListener
    {
        private SerialPort com;

        /// <summary>
        /// Static so the transfer loop can poll them without a reference to the listener instance;
        /// volatile so its spinning reads see what the serial event thread sets.
        /// </summary>
        private static volatile bool ACK_FLAG = false;
        private static volatile bool NAK_FLAG = false;

        /// <summary>
        /// Each received byte is compared against these two values, which are the ASCII ACK and NAK
        /// control codes.
        /// </summary>
        private static byte ACK = 6;
        private static byte NAK = 21;

        public void setCom(SerialPort serialPort)
        {
            // This must run before recieveData is attached to the port's event, since the handler
            // reads through this field.
            this.com = serialPort;
        }

        public SerialPort getCom()
        {
            return com;
        }

        public static bool isACKFlag()
        {
            return ACK_FLAG;
        }
        public static bool isNAKFlag()
        {
            return NAK_FLAG;
        }
        public static void setACKFlag(bool ACKFlag)
        {
            PortListener.ACK_FLAG = ACKFlag;
        }
        public static void setNAKFlag(bool NAKFlag)
        {
            PortListener.NAK_FLAG = NAKFlag;
        }

        /// <summary>
        /// Reads only one byte per call and ignores any byte matching neither code. Flags are only
        /// set here, never cleared.
        /// </summary>
        public void recieveData(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] byteReceive = new byte[1];
            int readLength = this.com.Read(byteReceive,0,1);
            if (readLength != 0)
            {
                if (byteReceive[0] == ACK)
                {
                    ACK_FLAG = true;
                }
                else if (byteReceive[0] == NAK)
                {
                    NAK_FLAG = true;
                }
            }
        }
    }
}
