/*
 * Wraps one V4L2 device description as a name-to-value property map, filled either from a trading
 * offer or as a placeholder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace MMSS_CONF_GUI.V4L2
{
    class V4L2Offer
    {
        Dictionary<string, Object> m_props;
        public V4L2Offer(omg.org.CosTrading.Offer offer)
        {
            m_props = garvito.ngp.Component.Trading.ExtractProperties(offer);
        }
        /// <summary>
        /// For example, nDevice 2 and nInputs 3 give inputs "Unknown Input 0" to "Unknown Input 2",
        /// and ToString then gives "[2] Unknown device".
        /// </summary>
        public V4L2Offer(int nDevice, int nInputs)
        {
            m_props = new Dictionary<string, object>();
            m_props["device_number"] = nDevice;
            m_props["device_name"] = "Unknown device";
            string []video_inputs = new string[nInputs];
            for (int i = 0; i < video_inputs.Length; i++)
                video_inputs[i] = "Unknown Input " + i;
            m_props["video_inputs"] = video_inputs;
        }
        public Object GetProperty(string name)
        {
            // The dictionary indexer throws KeyNotFoundException if the name is absent.
            return m_props[name];
        }
        public override string ToString()
        {
            // Needs both the "device_number" and "device_name" keys, which an offer-built map must
            // also supply.
            return "[" + m_props["device_number"].ToString() + "] "
                + m_props["device_name"];
        }
    }
}
