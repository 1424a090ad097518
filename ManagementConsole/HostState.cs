/*
 * Base for the host-state handlers, holding the nodes manager they use to find and change tree
 * nodes.
 */
using System.Windows.Forms;
using garvito.ru.InfraServer;

namespace ManagementConsole
{
	internal class HostState
	{
		private INodesManager m_nodesManager;

		public HostState(INodesManager nodesManager)
		{
			m_nodesManager = nodesManager;
		}
		protected INodesManager NodesManager => m_nodesManager;
	}
}
