using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Framework.UI.Contracts.WinFormsControls
{
    /// <summary>The connection window: the server, the user name and the password that the user connects with.</summary>
    public interface IConnectionForm : IDisposable
    {
        /// <summary>The server as typed or chosen: a host name or address, with ":port" where it is not the default.</summary>
        string HostName { get; set; }

        string UserName { get; set; }

        string Password { get; set; }

        /// <summary>The endpoints of the known host that HostName names; empty for a host typed by hand.</summary>
        string Url { get; }

        /// <summary>True while a connection is being made: the window takes no input.</summary>
        bool IsConnecting { set; }

        /// <summary>Offers these hosts in the server list.</summary>
        void SetHostNames(ICollection<ConnectionNode> hostNames);

        /// <summary>Shows an error of the connection over the window.</summary>
        void ShowError(string message);

        /// <summary>The user asks to connect with a server named.</summary>
        event EventHandler ConnectRequested;

        event FormClosedEventHandler FormClosed;

        void Show();

        void Close();
    }
}
