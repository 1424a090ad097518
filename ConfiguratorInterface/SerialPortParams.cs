/*
 * Value type holding serial port settings, and a factory that turns them into a SerialPort.
 * Default gives 9600 baud, 8 data bits, one stop bit, no parity, no handshake and no DTR or RTS.
 * SerialPortConfigurator fills and reads this struct.
 */
using System.IO.Ports;
using System.Text;

namespace ConfiguratorInterface
{
    public struct SerialPortParams
    {
        public string PortName;
        public int BaudRate;
        public int DataBits;
        public StopBits StopBits;
        public Parity Parity;
        public Handshake Handshake;
        public bool DtrEnable;
        public bool RtsEnable;

        public static SerialPortParams Default
        {
            get
            {
                return new SerialPortParams
                {
                    PortName = "",
                    BaudRate = 9600,
                    DataBits = 8,
                    StopBits = StopBits.One,
                    Parity = Parity.None,
                    Handshake = Handshake.None,
                    DtrEnable = false,
                    RtsEnable = false,
                };
            }
        }

        public SerialPort CreatePort()
        {
            // Builds the port with ASCII encoding but does not open it. The caller owns the
            // returned SerialPort and must open and dispose it.
            SerialPort port = new SerialPort(this.PortName, this.BaudRate, this.Parity, this.DataBits, this.StopBits)
            {
                Encoding = Encoding.ASCII,
                Handshake = this.Handshake,
                DtrEnable = this.DtrEnable,
            };

            // RTS is controlled by the handshake when Handshake is RequestToSend or RequestToSendXOnXOff
            if (this.Handshake != Handshake.RequestToSend && this.Handshake != Handshake.RequestToSendXOnXOff)
            {
                // When the handshake uses RTS, RtsEnable stays at the SerialPort default.
                port.RtsEnable = this.RtsEnable;
            }

            return port;
        }
    }
}
