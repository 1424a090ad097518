/*
 * Updates a tree of host nodes from reported host states, with one handler for each relation a
 * host can have to the domain. The local, participant, alien and free handlers look the host node
 * up by name. Nodes that exist go through HostNodeExistsState, which rebuilds the node when its
 * domain differs, and missing nodes go through HostNodeNotExistsState. Both end in
 * HostNodeShowerState, which picks how the node is drawn. Each call creates its handlers anew, so
 * they share only the nodes manager.
 */
using System.Windows.Forms;
using garvito.ru.InfraServer;

namespace ManagementConsole
{
	internal class LocalHostState : HostState
	{
		public LocalHostState(INodesManager nodesManager)
			: base(nodesManager)
		{
		}

		public void Update(string domainName, string hostName, EHostState hostState)
		{
			TreeNode hostNode = NodesManager.FindHostNode(hostName);
			if (hostNode != null)
			{
				// When the host reports stopped, the domain is reset before the node is redrawn.
				if (EHostState.S_STOPPED == hostState)
				{
					NodesManager.Reset(domainName);
				}

				// A host found under another domain resets that domain and refreshes domain state.
				// HostNodeExistsState then compares the domain again and rebuilds the node if it
				// still differs.
				if (NodesManager.GetDomainNameByHostNode(hostNode) != domainName)
				{
					NodesManager.Reset(domainName);
					NodesManager.UpdateDomainState();
				}

				HostNodeExistsState state = new HostNodeExistsState(NodesManager);
				state.Update(hostNode, domainName, hostName, hostState);
			}
			else
			{
				HostNodeNotExistsState state = new HostNodeNotExistsState(NodesManager);
				state.Update(domainName, hostName, hostState);
			}
		}
	}

	internal class DomainParticipantState : HostState
	{
		public DomainParticipantState(INodesManager nodesManager)
			: base(nodesManager)
		{
		}

		/// <summary>
		/// Same flow as LocalHostState, but this handler never resets or refreshes a domain.
		/// </summary>
		public void Update(string domainName, string hostName, EHostState hostState)
		{
			TreeNode hostNode = NodesManager.FindHostNode(hostName);
			if (hostNode != null)
			{
				HostNodeExistsState state = new HostNodeExistsState(NodesManager);
				state.Update(hostNode, domainName, hostName, hostState);
			}
			else
			{
				HostNodeNotExistsState state = new HostNodeNotExistsState(NodesManager);
				state.Update(domainName, hostName, hostState);
			}
		}
	}

	internal class AlienHostState : HostState
	{
		public AlienHostState(INodesManager nodesManager)
			: base(nodesManager)
		{
		}

		public void Update(string domainName, string hostName, EHostState hostState)
		{
			// Nodes for these hosts are only ever removed. If the node is missing, nothing is
			// created or drawn.
			TreeNode hostNode = NodesManager.FindHostNode(hostName);
			if (hostNode != null)
			{
				NodesManager.RemoveHostNode(hostNode);
			}
		}
	}

	internal class FreeHostState : HostState
	{
		public FreeHostState(INodesManager nodesManager)
			: base(nodesManager)
		{
		}

		public void Update(string hostName, EHostState hostState)
		{
			// Free hosts belong to no domain, so the empty string is passed as the domain name.
			TreeNode hostNode = NodesManager.FindHostNode(hostName);
			if (hostNode != null)
			{
				// A stopped free host is removed from the tree rather than shown as stopped.
				if (EHostState.S_STOPPED == hostState)
				{
					NodesManager.RemoveHostNode(hostNode);
				}
				else
				{
					HostNodeExistsState state = new HostNodeExistsState(NodesManager);
					state.Update(hostNode, "", hostName, hostState);
				}
			}
			else
			{
				// A stopped free host with no node gets no node.
				if (EHostState.S_STOPPED != hostState)
				{
					HostNodeNotExistsState state = new HostNodeNotExistsState(NodesManager);
					state.Update("", hostName, hostState);
				}
			}
		}
	}

	internal class HostNodeNotExistsState : HostState
	{
		public HostNodeNotExistsState(INodesManager nodesManager)
			: base(nodesManager)
		{
		}

		public void Update(string domainName, string hostName, EHostState hostState)
		{
			TreeNode hostNode = null;

			// The node is attached under the domain before its display is set. For free hosts the
			// domain name is empty.
			hostNode = NodesManager.CreateHostNode(hostName);
			NodesManager.AddHostNodeToDomain(domainName, hostNode);

			HostNodeShowerState state = new HostNodeShowerState(NodesManager);
			state.Update(hostNode, hostState);
		}
	}

	internal class HostNodeExistsState : HostState
	{
		public HostNodeExistsState(INodesManager nodesManager)
			: base(nodesManager)
		{
		}

		public void Update(TreeNode oldHostNode, string domainName, string hostName, EHostState hostState)
		{
			TreeNode hostNode = oldHostNode;
			// On a domain mismatch the old node is removed and a fresh one is built, not moved.
			// Example: a node under A with a report for B is removed, created under B, then shown.
			if (NodesManager.GetDomainNameByHostNode(hostNode) != domainName)
			{
				NodesManager.RemoveHostNode(hostNode);

				HostNodeNotExistsState state = new HostNodeNotExistsState(NodesManager);
				state.Update(domainName, hostName, hostState);
			}
			else
			{
				HostNodeShowerState state = new HostNodeShowerState(NodesManager);
				state.Update(hostNode, hostState);
			}
		}
	}

	internal class HostNodeShowerState : HostState
	{
		public HostNodeShowerState(INodesManager nodesManager)
			: base(nodesManager)
		{
		}

		public void Update(TreeNode hostNode, EHostState hostState)
		{
			// Any state not listed here leaves the node's display unchanged.
			switch (hostState)
			{
				case EHostState.S_STARTED:
					NodesManager.ShowStartedHostNode(hostNode);
					break;

				case EHostState.S_STOPPED:
				// Critical is drawn the same way as stopped.
				case EHostState.S_CRITICAL:
					NodesManager.ShowStoppedHostNode(hostNode);
					break;

				case EHostState.S_STARTING:
				// Transitional states use the alien display.
				case EHostState.S_STOPPING:
					NodesManager.ShowAlienHostNode(hostNode);
					break;
			}
		}
	}
}
