// Stand-in for the serial driver, compiled into non-Windows builds only in place of System.dll's
// System.IO.Ports.SerialPort: mono's own cannot open a pseudo-terminal (stubs/device.py) and throws
// on ReceivedBytesThreshold. It holds only the members the program uses, reads and writes the port's
// path as a file, and raises DataReceived from a reader thread for each byte that arrives.
using System.Threading;

namespace System.IO.Ports
{
    public class SerialPort
    {
        private FileStream input;
        private FileStream output;
        private Thread reader;
        private int received = -1;

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
        public int ReceivedBytesThreshold { get; set; }
        public event SerialDataReceivedEventHandler DataReceived;

        public void Open()
        {
            input = new FileStream(PortName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            output = new FileStream(PortName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            reader = new Thread(readLoop) { IsBackground = true };
            reader.Start();
        }

        private void readLoop()
        {
            // The handler reads the byte on this thread before the next one is taken.
            while ((received = input.ReadByte()) != -1)
            {
                DataReceived?.Invoke(this, null);
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (received < 0 || count == 0)
            {
                return 0;
            }
            buffer[offset] = (byte)received;
            received = -1;
            return 1;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            output.Write(buffer, offset, count);
            output.Flush();
        }

        public void Close()
        {
            // A reader blocked in ReadByte would otherwise take the first byte of the next opening.
            reader.Abort();
            input.Close();
            output.Close();
        }
    }
}
