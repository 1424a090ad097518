/*
 * Builds a settings panel that edits one V4L2Config for a video capture source. The device list is
 * filled once in the constructor from trading offers, and choosing a device refills the input
 * list. ResetConfiguration or LoadConfiguration must run before SaveConfiguration, because
 * ConfigToWindow and WindowToConfig copy between the controls and m_config. Every edit raises
 * ConfigChanged with true, and a save raises it with false.
 */
using System;
using System.Windows.Forms;
using omg.org.CORBA;

namespace MMSS_CONF_GUI.V4L2
{
    public partial class V4L2GUI : UserControl, ConfiguratorInterface.IConfigurator
    {
        private ConfiguratorInterface.IManager m_manager;

        /// <summary>
        /// Null until ResetConfiguration or LoadConfiguration assigns it; WindowToConfig writes
        /// into it and does not create it.
        /// </summary>
        internal V4L2Config m_config;

        public event ConfiguratorInterface.ConfigChangedEventHandler ConfigChanged;

        public V4L2GUI(ConfiguratorInterface.IManager manager, string uid)
        {
            m_manager = manager;
            
            InitializeComponent();

            m_cbDevice.BeginUpdate();
            garvito.ngp.Component.Trading trading = m_manager.Trading;
            omg.org.CosTrading.Offer[] offers = trading.FindOffers("V4L2_MMSS_Device", "", false);
            // When the trading service lists no devices, the list is filled with 16 offers built
            // from the index and the count 16.
            if (offers.Length != 0)
            {
                foreach (var offer in offers)
                    m_cbDevice.Items.Add(new V4L2Offer(offer));
            }
            else
            {
                for (int i = 0; i < 16; i++)
                    m_cbDevice.Items.Add(new V4L2Offer(i, 16));
            }
            m_cbDevice.EndUpdate();

            // Setting the index raises m_cbDevices_SelectedIndexChanged, so the input list is
            // filled and ConfigChanged fires while the constructor is still running.
            m_cbDevice.SelectedIndex = 0;
        }

        public void ResetConfiguration()
        {
            m_config = new V4L2Config();
            ConfigToWindow();
            EmitConfigChanged(true);
        }

        public void LoadConfiguration(System.IO.Stream stream)
        {
            m_config = (V4L2Config)garvito.ngp.Common.Config.BoostConfig.Deserialize(stream, typeof(V4L2Config));
            ConfigToWindow();
            EmitConfigChanged(true);
        }

        public void SaveConfiguration(System.IO.Stream stream, out string[] dependencies, out ConfiguratorInterface.ServiceOffer[] offers, out System.Collections.Generic.Dictionary<string, int> licensedFeatures)
        {
            licensedFeatures = null;
            WindowToConfig();
            // WindowToConfig runs first so the stream holds what the controls show now, not what
            // was last loaded.
            m_config.Serialize(stream);
            dependencies = new string[0];
            Offers.VideoSource videoOffer = new Offers.VideoSource("video/raw", false, String.Empty);
            videoOffer.id = "video"; // Configurator (GUI or other) MUST have an id for each declared IServiceDescriptor
            // Announces a single raw video source offer with the id "video", and declares no
            // dependencies.
            offers = new ConfiguratorInterface.ServiceOffer[1] { videoOffer };
            EmitConfigChanged(false);
        }

        private void m_cbDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            V4L2Offer offer = (V4L2Offer)m_cbDevice.SelectedItem;
            m_cbInput.Items.Clear();
            // The selected offer's "video_inputs" property becomes the new input list; an empty
            // list leaves no input selected.
            string[] inputs = (string[]) offer.GetProperty("video_inputs");
            m_cbInput.Items.AddRange(inputs);
            if (inputs.Length != 0)
                m_cbInput.SelectedIndex = 0;
            EmitConfigChanged(true);
        }

        private void m_cbInput_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ConfigChanged != null)
                ConfigChanged(this, new ConfiguratorInterface.ConfigChangedEventArgs(true));
        }

        private void m_chbNeedUmux_CheckedChanged(object sender, EventArgs e)
        {
            m_config.SetNeedUmux(m_chbNeedUmux.Checked);
            m_sbMuxChannel.Enabled = m_chbNeedUmux.Checked;
            EmitConfigChanged(true);
        }

        private void EmitConfigChanged(bool arg)
        {
            if (ConfigChanged != null)
                ConfigChanged(this, new ConfiguratorInterface.ConfigChangedEventArgs(arg));
        }

        private void ConfigToWindow()
        {
            // The stored index is clamped to the last item, so nDevice 20 with 16 devices selects
            // 15; with an empty list Count - 1 is -1, which clears the selection. The device must
            // be set before the input, because changing it refills m_cbInput.
            m_cbDevice.SelectedIndex = Math.Min(m_config.nDevice, m_cbDevice.Items.Count - 1);
            m_cbInput.SelectedIndex = Math.Min(m_config.nInput, m_cbInput.Items.Count - 1);
            // Setting Checked can raise m_chbNeedUmux_CheckedChanged, which writes the same value
            // back into m_config.
            m_chbNeedUmux.Checked = m_config.GetNeedUmux();
            m_sbMuxChannel.Enabled = m_config.GetNeedUmux();
            m_sbMuxChannel.Value = m_config.nMuxChannel;
            m_cbAccessMethod.SelectedIndex = m_config.eMethod;

            m_videoControl.LoadTvadc(m_config.sVideo);
        }

        private void WindowToConfig()
        {
            m_config.nDevice = m_cbDevice.SelectedIndex;
            m_config.nInput = m_cbInput.SelectedIndex;
            m_config.SetNeedUmux(m_chbNeedUmux.Checked);
            m_config.nMuxChannel = (int) m_sbMuxChannel.Value;
            m_config.eMethod = m_cbAccessMethod.SelectedIndex;

            m_videoControl.SaveTvadc(m_config.sVideo);
        }

        public System.Windows.Forms.Control Control
        {
            get { return this; }
        }

        public System.Windows.Forms.TabControl.TabPageCollection TabPages
        {
            get { return null; }
        }

        public bool IsValid
        {
            get { return true; }
        }

        public void OnStop()
        {
        }

        public void OnStart()
        {
        }

        private void m_videoControl_ConfigChanged(object sender, EventArgs e)
        {
            EmitConfigChanged(true);
        }

        private void m_cbAccessMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            EmitConfigChanged(true);
        }
    }
}
