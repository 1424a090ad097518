using System.Windows.Forms;

namespace ManagementConsole
{
	/// <summary>
	/// The host-node operations of the console's hosts tree that the host state helpers
	/// (HostState.cs, HostStateComplex.cs) call; MainForm implements them.
	/// </summary>
	internal interface INodesManager
	{
		TreeNode FindHostNode(string hostName);
		TreeNode CreateHostNode(string hostName);
		void AddHostNodeToDomain(string domainName, TreeNode node);
		void RemoveHostNode(TreeNode node);
		string GetDomainNameByHostNode(TreeNode hostNode);
		void ShowStartedHostNode(TreeNode hostNode);
		void ShowStoppedHostNode(TreeNode hostNode);
		void ShowAlienHostNode(TreeNode hostNode);
		void Reset(string domainName);
		void UpdateDomainState();
	}
}
