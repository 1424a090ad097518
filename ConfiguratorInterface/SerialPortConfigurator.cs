/*
 * Windows Forms control that edits serial port settings. The PortParams property reads its combo
 * boxes and check boxes into a SerialPortParams value, and writes a value back into them, mapping
 * handshake and stop bits through fixed display strings. Every editing control's change handler
 * raises ConfigChanged, so a host sees each edit. The port list is rebuilt from "SerialPort"
 * trading offers each time the drop-down opens. The R button asks a resolved discovery object to
 * search for serial ports; both need ClientHelper set first.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ConfiguratorInterface
{
    public partial class SerialPortConfigurator : UserControl
    {
        /// <summary>
        /// Set only through ClientHelper. The port drop-down handler and the R button both
        /// dereference it, so it must be assigned before either is used.
        /// </summary>
        private IManager _helper;
        public SerialPortConfigurator()
        {
            InitializeComponent();
        }

        public IManager ClientHelper
        {
            set { _helper = value; }
            get { return _helper; }
        }

        [Browsable(false)]
        public SerialPortParams PortParams
        {
            get
            {
                SerialPortParams res = new SerialPortParams();

                // The baud rate box is editable, so any text can reach Int32.Parse; empty or
                // non-numeric text throws FormatException out of the getter. The data bits box is
                // a fixed list, but an unselected box leaves Text empty with the same result.
                res.BaudRate = Int32.Parse(baudeRate.Text);
                res.DataBits = Int32.Parse(dataBits.Text);
                
                // The parity items are exactly the Parity member names, so a selected item parses
                // directly, for example "Even" gives Parity.Even. Empty text makes Enum.Parse
                // throw ArgumentException.
                res.Parity =
                    (System.IO.Ports.Parity)System.Enum.Parse(typeof(System.IO.Ports.Parity),
                                                              parity.Text);
                res.PortName = portName.Text;
                res.DtrEnable = dtrEnable.Checked;
                res.RtsEnable = rtsEnable.Checked;
                
                // Besides mapping the display string, the getter re-applies the RTS rule: under
                // Hardware or Both the port drives RTS itself, so the RTS box is disabled. Text
                // matching no case leaves res.Handshake at its default, Handshake.None.
                switch (handshake.Text)
                {
                    case "None":
                        res.Handshake = System.IO.Ports.Handshake.None;
                        rtsEnable.Enabled = true;
                        break;
                    case "Xon/Xoff":
                        res.Handshake = System.IO.Ports.Handshake.XOnXOff;
                        rtsEnable.Enabled = true;
                        break;
                    case "Hardware":
                        res.Handshake = System.IO.Ports.Handshake.RequestToSend;
                        rtsEnable.Enabled = false;
                        break;
                    case "Both":
                        res.Handshake = System.IO.Ports.Handshake.RequestToSendXOnXOff;
                        rtsEnable.Enabled = false;
                        break;
                }

                // The display strings must match those the setter writes, including the comma in
                // "1,5". Unmatched text leaves StopBits at its default value, StopBits.None.
                switch (stopBits.Text)
                {
                    case "1":
                        res.StopBits = System.IO.Ports.StopBits.One;
                        break;
                    case "1,5":
                        res.StopBits = System.IO.Ports.StopBits.OnePointFive;
                        break;
                    case "2":
                        res.StopBits = System.IO.Ports.StopBits.Two;
                        break;
                }
                return res;
            }
            // Each assignment below fires that control's TextChanged or CheckedChanged handler, so
            // loading a value raises ConfigChanged several times. Setting the handshake text also
            // re-runs the RTS enable rule through handshake_TextChanged.
            set
            {
                baudeRate.Text = value.BaudRate.ToString();
                dataBits.Text = value.DataBits.ToString();
                dtrEnable.Checked = value.DtrEnable;
                rtsEnable.Checked = value.RtsEnable;
                switch (value.Handshake)
                {
                    case System.IO.Ports.Handshake.None:
                        handshake.Text = "None";
                        break;
                    case System.IO.Ports.Handshake.XOnXOff:
                        handshake.Text = "Xon/Xoff";
                        break;
                    case System.IO.Ports.Handshake.RequestToSend:
                        handshake.Text = "Hardware";
                        break;
                    case System.IO.Ports.Handshake.RequestToSendXOnXOff:
                        handshake.Text = "Both";
                        break;
                }
                // Parity.ToString() yields the member name, which is the same string the getter
                // parses back.
                parity.Text = value.Parity.ToString();
                portName.Text = value.PortName;
                switch (value.StopBits)
                {
                    case System.IO.Ports.StopBits.One:
                        stopBits.Text = "1";
                        break;
                    case System.IO.Ports.StopBits.OnePointFive:
                        stopBits.Text = "1,5";
                        break;
                    case System.IO.Ports.StopBits.Two:
                        stopBits.Text = "2";
                        break;
                }
            }
        }

        #region Events

        /// <summary>
        /// Raised with ConfigChangedEventArgs(true) by every editing control in the group.
        /// </summary>
        public event ConfigChangedEventHandler ConfigChanged;

        /// <summary>
        /// Shared handler wired in the designer to the port name, DTR, RTS, parity, stop bits, data
        /// bits and baud rate controls.
        /// </summary>
        private void OnChange(object sender, EventArgs e)
        {
            if (ConfigChanged != null)
                ConfigChanged(this, new ConfigChangedEventArgs(true));
        }

        /// <summary>
        /// Uses the same rule as the getter: RTS can be chosen by hand only for None or Xon/Xoff.
        /// </summary>
        private void handshake_TextChanged(object sender, EventArgs e)
        {
            rtsEnable.Enabled = !((handshake.Text == "Hardware") || (handshake.Text == "Both"));

            if (ConfigChanged != null)
                ConfigChanged(this, new ConfigChangedEventArgs(true));
        }

        /// <summary>
        /// Clears and refills the list on every opening, so ports found since the last opening
        /// appear. Each item is the value of the offer's first property.
        /// </summary>
        private void portName_DropDown(object sender, EventArgs e)
        {
            portName.Items.Clear();

            foreach (omg.org.CosTrading.Offer offer in _helper.FindOffers("SerialPort", "TRUE"))
            {
                portName.Items.Add(offer.properties[0].value.Value);
            }

        }

        /// <summary>
        /// Only starts discovery. The port list is rebuilt when the drop-down next opens, not here.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            ((garvito.ru.Discovery.DeviceDiscovery)_helper.ResolveObject("Discovery.0/Discovery")).Discover("SerialPort");
        }

        #endregion

    }
}
