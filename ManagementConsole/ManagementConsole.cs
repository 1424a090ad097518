/*
 * Runs the administrator console window: the constructor loops over a connection dialog until an
 * admin login succeeds, and Load then builds the domain branch and subscribes three notification
 * callbacks through the manager. Domain events carry host states; each is filtered by a per-host
 * timestamp and handed to a state helper chosen by whether the host is the local node, in the
 * current domain, in another domain or in no domain. System and GUI events carry item statuses
 * that add, remove or re-icon object nodes in the hosts tree and role nodes in the roles tree.
 * Menu commands call the manager or distribute tickets, and the tree mostly changes only when the
 * resulting events come back. Host sets are guarded by m_lockHosts, host tree edits by
 * _lockHostsTree and role edits by locking rolesDomainNode.
 */
using System;
using System.Windows.Forms;

namespace ManagementConsole {
	/// <summary>
	/// The public host-node methods (create, find, add to domain, remove, show started, stopped or
	/// alien) are reachable through the form instance that OnDomainEvents passes to each host state
	/// helper.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form, INodesManager {
		/// <summary>
		/// Assigned inside the login loop and left null after any failed attempt; once the
		/// constructor returns it is non-null, and every remote operation goes through it.
		/// </summary>
		private GuiClient.ManagerImpl manager;
		/// <summary>
		/// Control shown in the right panel of the System tab for the selected object;
		/// treeView_BeforSelect disposes it before the next selection fills the panel.
		/// </summary>
		private System.Windows.Forms.Control configurator;
		/// <summary>
		/// Same role as configurator, but for the right panel of the Roles tab.
		/// </summary>
		private System.Windows.Forms.Control user_configurator;
		/// <summary>
		/// Root of the roles tree, replaced whenever DomainName changes; it is also the object that
		/// role and user-object edits lock on.
		/// </summary>
		private System.Windows.Forms.TreeNode rolesDomainNode;
		/// <summary>
		/// Node name entered in the connection dialog; events for this host go to LocalHostState,
		/// and its host agent is the one used for domain-wide operations.
		/// </summary>
		private string _nodeName;
		/// <summary>
		/// Backing field of DomainName; set only through the property so that a change rebuilds the
		/// roles tree.
		/// </summary>
		private string m_domainName;
		/// <summary>
		/// One menu instance is shared by every named domain branch; InitDomain creates it before
		/// DomainName is set, because CreateDomainNode reads it.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip m_domainMenu;
		/// <summary>
		/// Its submenu is rebuilt on every opening of the domain menu, so it always lists the
		/// homeless hosts known at that moment.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem m_addHostMenuItem;
		/// <summary>
		/// Used with Invoke so that GetDomain can run on the UI thread when it is called from a
		/// worker thread.
		/// </summary>
		private GetDomainDelegate m_getDomainDelegate;
		private AddHostNodeToDomainDelegate m_addHostNodeToDomainDelegate;

		#region	// Контекстные меню.
		/// <summary>
		/// Создание контекстного меню для домена.
		/// </summary>
		/// <returns> Контекстное меню для узла домена
		/// </returns>
		private System.Windows.Forms.ContextMenuStrip CreateDomainContextMenu() {
			// Creating the menu with the components container ties its disposal to the form's
			// Dispose.
			System.Windows.Forms.ContextMenuStrip contextMenu = new System.Windows.Forms.ContextMenuStrip(components);
			contextMenu.ImageList = this.manager.Thumbnails;
			// The Add host submenu is filled only when the menu opens, because the set of homeless
			// hosts keeps changing.
			contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.domainItem_Opening);

			m_addHostMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			m_addHostMenuItem.Text = "Add host";
			m_addHostMenuItem.Name = "AddHostItem";
			contextMenu.Items.Add(m_addHostMenuItem);

			// A "-" text item is turned into a separator by the tool strip.
			contextMenu.Items.Add("-");

			System.Windows.Forms.ToolStripMenuItem propagateItem = new System.Windows.Forms.ToolStripMenuItem();
			propagateItem.Text = "Propagate domain info";
			propagateItem.Name = "PropagateDomainInfo";
			propagateItem.Click += new System.EventHandler(this.propagateDomainInfoItem_Click);
			contextMenu.Items.Add(propagateItem);

			return contextMenu;
		}

		/// <summary>
		/// Форма создания контекстного меню для хоста. Возможность удаления хоста из
		/// домена реализуется с помощью обычного хоста, но не с помощью "бездомного" хоста.
		/// Для "бездомного" хоста допустимо только добавление его в виртуальный домен.
		/// </summary>
		/// <param name="hostName"> Имя узла, для которого создается контекстное
		/// </param>
		/// <returns> Контекстное меню для узла с ролью IInfraServerRole::host
		/// </returns>
		private System.Windows.Forms.ContextMenuStrip CreateHostContextMenu(string hostName) {
			// Each host node gets its own menu instance because the Create Object item carries
			// that host's name.
			System.Windows.Forms.ContextMenuStrip contextMenu = new System.Windows.Forms.ContextMenuStrip();
			contextMenu.ImageList = this.manager.Thumbnails;
			contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.hostContextMenu_Opening);
			
			System.Windows.Forms.ToolStripMenuItem createItem = new System.Windows.Forms.ToolStripMenuItem();
			createItem.Text = "Create Object";
			// The host name in Name is used three ways: createObjectItem_DropDownOpening asks for
			// that host's packages, serviceItem_Click reads it as the owner of the new object, and
			// hostContextMenu_Opening finds this item by it. Tag "host" selects the "hosts/" uid
			// prefix.
			createItem.Name = hostName;
			createItem.Tag = "host";
			// добавляем заглушку перед выпадением меню
			createItem.DropDownItems.Add ("-");
			// Without any drop-down item the entry has no submenu arrow, so DropDownOpening would
			// never fire and the real list would never be built.
			contextMenu.Items.Add(createItem);
			
			contextMenu.Items.Add("-");
			
			System.Windows.Forms.ToolStripMenuItem removeHostItem = new System.Windows.Forms.ToolStripMenuItem();
			removeHostItem.Text = "Remove";
			removeHostItem.Name = "RemoveHost";
			removeHostItem.Image = ManagementConsole.Properties.Resources.DELETE;
			// Removal goes through a domain ticket, not through a direct tree edit.
			removeHostItem.Click += new System.EventHandler(this.removeHostItem_Click);
			contextMenu.Items.Add(removeHostItem);
			
			
			// Packages are fetched again on every opening, so a package installed on the host
			// later shows up without rebuilding the menu.
			createItem.DropDownOpening += new System.EventHandler (createObjectItem_DropDownOpening);

			return contextMenu;
		}

		/// <summary>
		/// The sender is the Create Object item itself; its Name is the host whose packages are
		/// listed.
		/// </summary>
		private void createObjectItem_DropDownOpening(object sender, EventArgs e) {
			System.Windows.Forms.ToolStripMenuItem parent = (System.Windows.Forms.ToolStripMenuItem) sender;
			UpdateContextMenu (parent, this.manager.GetPackagesForHost (parent.Name));
		}

		/// <summary>
		/// Создание контекстного меню для роли.
		/// </summary>
		/// <param name="roleName">Имя роли для которого создается контекстное меню.</param>
		private System.Windows.Forms.ContextMenuStrip CreateRoleContextMenu (string roleName) {
			// Unlike the host menu there is no Opening handler, so Create Object is always enabled
			// for a role.
			System.Windows.Forms.ContextMenuStrip contextMenu = new System.Windows.Forms.ContextMenuStrip ();
			contextMenu.ImageList = this.manager.Thumbnails;
			
			System.Windows.Forms.ToolStripMenuItem createItem = new System.Windows.Forms.ToolStripMenuItem();
			createItem.Text = "Create Object";
			// Name carries the role name that serviceItem_Click uses as the object's parent; Tag
			// "role" selects the "roles/" uid prefix.
			createItem.Name = roleName;
			createItem.Tag = "role";
			// добавляем заглушку перед выпадением меню
			createItem.DropDownItems.Add ("-");
			contextMenu.Items.Add(createItem);
			
			// Filled once right away and again on every drop-down opening through
			// createObjectItem2_DropDownOpening.
			UpdateContextMenu(createItem, manager.GetUserPackages ());

			System.Windows.Forms.ToolStripMenuItem deleteItem = new System.Windows.Forms.ToolStripMenuItem();
			deleteItem.Text = "&Delete";
			// DeleteRole works from treeRoles.SelectedNode, so this item's Name and Tag are not
			// read by the click path.
			deleteItem.Name = roleName;
			deleteItem.Tag = "user";
			deleteItem.Image = ManagementConsole.Properties.Resources.DELETE;
			deleteItem.Click += new System.EventHandler(this.DeleteRole);
			contextMenu.Items.Add (deleteItem);
			
			createItem.DropDownOpening += new System.EventHandler (createObjectItem2_DropDownOpening);
			return contextMenu;
		}

		/// <summary>
		/// User packages do not depend on the role, so every role menu shows the same list.
		/// </summary>
		private void createObjectItem2_DropDownOpening(object sender, EventArgs e) {
			System.Windows.Forms.ToolStripMenuItem parent = (System.Windows.Forms.ToolStripMenuItem) sender;
			UpdateContextMenu (parent, manager.GetUserPackages ());
		}

		/// <summary>
		/// Rebuilds the submenu as two levels, package then service. serviceItem_Click depends on
		/// this depth: from a service item, OwnerItem is the package item and OwnerItem.OwnerItem
		/// is the Create Object item. Images are looked up by sId in the shared thumbnail list, and
		/// a missing key leaves the item without an image.
		/// </summary>
		private void UpdateContextMenu (System.Windows.Forms.ToolStripMenuItem contextMenu, garvito.ru.InfraServer.DictionaryBase_package.PackageInfo[] packages) {
			contextMenu.DropDownItems.Clear ();
			foreach (garvito.ru.InfraServer.DictionaryBase_package.PackageInfo package in packages) {
				System.Windows.Forms.ToolStripMenuItem packageItem = new System.Windows.Forms.ToolStripMenuItem();
				packageItem.Text = package.sFriendlyName;
				packageItem.Image = this.manager.Thumbnails.Images [package.sId];
				foreach (garvito.ru.InfraServer.DictionaryBase_package.ServiceInfo service in package.theServices) {
					System.Windows.Forms.ToolStripMenuItem serviceItem = new System.Windows.Forms.ToolStripMenuItem();
					// The click handler reads the ServiceInfo back from Tag to get sId and the
					// human-readable name.
					serviceItem.Tag = service;
					serviceItem.Text = service.sHumanReadableName;
					packageItem.DropDownItems.Add(serviceItem);
					serviceItem.Image = this.manager.Thumbnails.Images [service.sId];
					serviceItem.Click += new System.EventHandler(this.serviceItem_Click);
				}
				contextMenu.DropDownItems.Add (packageItem);
			}
			// With no packages a separator placeholder is added again, so the submenu keeps its
			// arrow and can be reopened later.
			if (contextMenu.DropDownItems.Count == 0) {
				contextMenu.DropDownItems.Add ("-");
			}
		}
		#endregion
	
		#region	// Данные о хостах.
		/// <summary>
		/// Объект с помощью которого обеспечивается эксклюзивное выполнение блоков кода,
		/// непосредственно связанных с обновлением Tree-структуры.
		/// </summary>
		private object _lockHostsTree = new object();
		/// <summary>
		/// Hosts reported with an empty domain name; they fill the Add host submenu, and their host
		/// menus are cancelled on opening. SortedSet keeps the menu alphabetical and drops
		/// duplicates.
		/// </summary>
		private System.Collections.Generic.SortedSet<string> m_homelessHosts = new System.Collections.Generic.SortedSet<string>();
		/// <summary>
		/// Host names of the named domain branch, kept alongside the homeless set so RemoveHostNode
		/// can drop a name from the right set.
		/// </summary>
		private System.Collections.Generic.SortedSet<string> m_domainHosts = new System.Collections.Generic.SortedSet<string>();
		/// <summary>
		/// Guards both host sets, which UI handlers and IsHomelessHost read.
		/// </summary>
		private object m_lockHosts = new object();

		/// <summary>
		/// Latest accepted event time per host name; entries are only overwritten and never
		/// removed, so Reset does not clear them.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, DateTime> m_hostEventTimeStamp = new System.Collections.Generic.Dictionary<string, DateTime> ();
		/// <summary>
		/// Guards m_hostEventTimeStamp in IsActualEvent.
		/// </summary>
		private object m_lockTimeStamp = new object ();
		#endregion
		#region	// Запуск окон администратора.
		/// <summary>
		/// Создание главной формы и подключение к узлу.
		/// </summary>
		/// <param name="env"></param>
		public MainForm(GuiClient.ClientEnvironment env) {
			// Designer setup runs first because the components container and both trees must exist
			// before menus are created and image lists assigned.
			InitializeComponent();

			m_getDomainDelegate += GetDomain;
			m_addHostNodeToDomainDelegate += AddHostNodeToDomain;

			Icon = Properties.Resources.services;


			// The reactor is disposed when the login loop ends, so it only covers the connection
			// and authentication calls made inside it.
			using (garvito.ngp.Common.CorbaReactor reactor = new garvito.ngp.Common.CorbaReactor())
			{
				// Repeats the dialog until a manager survives authentication; a failed or
				// unauthorized attempt leaves manager null and shows the dialog again.
				do {
					ConnectionDialog dlg = new ConnectionDialog();
					System.Windows.Forms.DialogResult result = dlg.ShowDialog();

					if (result == System.Windows.Forms.DialogResult.OK) {
						_nodeName = dlg.Node;


						try {
							// The manager is built before authentication because the security
							// provider below needs it.
							manager = new GuiClient.ManagerImpl(this, dlg.Endpoints, env, null);

							using (garvito.ngp.Common.CorbaRoot root = new garvito.ngp.Common.CorbaRoot(dlg.Endpoints)) {
								// The session is used only to check IsUnrestricted and is disposed
								// right after; a user without unrestricted rights is turned away
								// even with a valid password.
								using (garvito.ngp.BusinessLayer.IUserSession userSession = new garvito.ngp.BusinessLayer.Impl.SecurityInfoProvider(manager, root).Authenticate(dlg.UserName,dlg.Password)) {
									if (!userSession.IsUnrestricted) {
										System.Windows.Forms.MessageBox.Show("Only Admin role can run this tool.", "Authorization Error!",
											System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
										manager = null;
									}
								}
							}
						}
						catch (garvito.ngp.BusinessLayer.AuthenticationException ex) {
							garvito.ngp.Common.Logging.Log.Error(ex);
							System.Windows.Forms.MessageBox.Show(
								"Please provide valid user name and password.", "Authentication Error!", 
								System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );

							manager = null;
						}
						catch (Exception ex) {
							garvito.ngp.Common.Logging.Log.Error(ex);
							System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
							manager = null;
						}
					}
					else if (result == System.Windows.Forms.DialogResult.Cancel) {
						// Cancel ends the whole process from inside the constructor, so the form
						// is never shown.
						Environment.Exit(0);
					}

					if (manager != null) this.Text = this.Text + " [" + dlg.Node + " => " + dlg.Endpoints + "]";

					dlg.Dispose();
				}
				while(manager == null);
			}

			// After the loop manager is non-null, so both trees can share its thumbnail list for
			// node icons.
			theTreeView.ImageList = manager.Thumbnails;
			treeRoles.ImageList = manager.Thumbnails;

			// Domain setup and event subscription wait for Load, when the form is about to be
			// shown.
			Load += new System.EventHandler(MainForm_Load);
		}

		/// <summary>
		/// InitDomain runs before InitInfraEventConsumer so that the domain menu and the roles root
		/// exist before the first event handler touches them.
		/// </summary>
		void MainForm_Load(object sender, EventArgs e) {
			InitDomain ();
			manager.InitInfraEventConsumer (OnDomainEvents, OnSystemEvents, OnGuiEvents);

			toolStripStatusLabel.Text = "Initialization complete";
		}

		/// <summary>
		/// The menu must be created first: setting DomainName can rebuild the roles root, and
		/// CreateDomainNode reads m_domainMenu.
		/// </summary>
		private void InitDomain () {
			m_domainMenu = CreateDomainContextMenu ();
			DomainName = manager.GetDomain ();
		}

		/// <summary>
		/// Replaces the whole roles tree with a fresh root; earlier role nodes are discarded, and
		/// new ones come only from CreateRole or from role and user-object events.
		/// </summary>
		private void UpdateRoles (string domainName) {
			rolesDomainNode = CreateDomainNode (domainName);
			// The roles root gets the Create Role menu instead of the hosts-domain menu that
			// CreateDomainNode attached.
			rolesDomainNode.ContextMenuStrip = this.roleDomainContextMenu;
			
			treeRoles.Nodes.Clear ();
			treeRoles.Nodes.Add (rolesDomainNode);
			treeRoles.HideSelection = false;
			rolesDomainNode.Expand ();
		}
		#endregion
		#region	// Работа с доменом.
		/// <summary>
		/// Имя текущего домена.
		/// </summary>
		private string DomainName {
			// Reading returns the cached name without a remote call; IsSameDomain is where it is
			// refreshed from the manager.
			get {
				return m_domainName;
			}
			set {
				// Only a real change rebuilds the roles tree: null to "D1" rebuilds it, while
				// setting "D1" again does nothing.
				if (m_domainName != value) {
					UpdateRoles (value);
				}
				m_domainName = value;
			}
		}

		/// <summary>
		/// Проверка, совпадает ли заданный домен с доменом, к которому принадлежит хост.
		/// Домен определяется провайдером.
		/// </summary>
		/// <param name="domainName"> Имя домена, относительно которого нужно определить
		/// является ли хост, к которому мы обращаемся, 
		/// базового домена с точки зрения текущего провайдера событий
		/// </param>
		/// <returns> Принадлежит ли хост, к которому есть доступ, домену 
		/// с точки зрения текущего провайдера</returns>
		private bool IsSameDomain (string domainName) {
			// Queries the manager on every call; when the answer differs from the cached name,
			// DomainName is updated, which rebuilds the roles tree as a side effect.
			string realCDomainName = manager.GetDomain();
			if (DomainName != realCDomainName) {
				DomainName = realCDomainName;
			}
			return (domainName == DomainName);
		}

		/// <summary>
		/// Сброс отображаемой Tree-структуры хостов.
		/// </summary>
		/// <param name="domainName"> Имя домена, информация об узлах которого должна быть
		/// заполнена в Tree-структуре.
		/// </param>
		public void Reset (string domainName) {
			// Clears the hosts tree and both host sets, then InitDomain creates a new domain menu
			// and reads the domain name again from the manager; branches come back as domain
			// events arrive.
			theTreeView.Nodes.Clear ();
			m_homelessHosts.Clear ();
			m_domainHosts.Clear ();

			InitDomain ();
		}
		#endregion
		#region	// Обновление информации о хосте.
		/// <summary>
		/// Обновление информации о системе, которую предоставляет хост
		/// </summary>
		/// <param name="hostNode"></param>
		private void UpdateSystemInfo (System.Windows.Forms.TreeNode hostNode) {
			// The host agent is resolved by the path "hosts/<name>/HostAgent/HostAgent"; any
			// failure in resolving or calling it leaves the tooltip "offline".
			try {
				garvito.ru.InfraServer.HostAgent proxy = (garvito.ru.InfraServer.HostAgent)
					manager.RootContainer.FindExternalObject ("hosts/" + hostNode.Name + "/HostAgent/HostAgent");
				garvito.ru.InfraServer.PlatformInfo plInfo = proxy.GetPlatformInfo ();
				hostNode.ToolTipText =
					plInfo.OsMachine + " running NGP " + plInfo.NgpVersion
						+ " under " + plInfo.OsSysName + " (" + plInfo.OsRelease + " " + plInfo.OsVersion + ")";
				// Only a started host (icon "HOST") gets an OS-specific icon, so dead and alien
				// icons are kept. Example: an OsSysName of "Linux" lowers to "linux" and gives
				// "HOST_LINUX"; any other system name keeps "HOST".
				if (hostNode.ImageKey == "HOST") {
					switch (plInfo.OsSysName.ToLower()) {
							case "win32": hostNode.SelectedImageKey = hostNode.ImageKey = "HOST_WIN32"; break;
							case "linux": hostNode.SelectedImageKey = hostNode.ImageKey = "HOST_LINUX"; break;
					}
				}
			}
			catch { 
				hostNode.ToolTipText = "offline"; 
			}
		}

		/// <summary>
		/// Создание узла с именем хоста.
		/// </summary>
		/// <param name="hostName">Имя хоста, для которого должен быть создан узел.
		/// </param>
		/// <returns> Созданный для хоста узел, его роль - IInfraServerRole::host
		/// </returns>
		public System.Windows.Forms.TreeNode CreateHostNode (string hostName) {
			// Name is the host name so Nodes.Find can locate it, and Tag false marks it as not
			// started for IsHostStarted. UpdateSystemInfo makes a remote call here, so creating a
			// node waits on that host's agent.
			System.Windows.Forms.TreeNode hostNode = new System.Windows.Forms.TreeNode (hostName);
			hostNode.Name = hostName;
			hostNode.ImageKey = "HOST_DEAD";
			hostNode.SelectedImageKey = "HOST_DEAD";
			hostNode.Tag = false;
			hostNode.ContextMenuStrip = CreateHostContextMenu (hostName);

			UpdateSystemInfo(hostNode);
			return hostNode;
		}

		/// <summary>
		/// Исключение узла из Tree-структуры.
		/// </summary>
		/// <param name="node"> Узел хоста, исключаемый из Tree-структуры.
		/// </param>
		public void RemoveHostNode (System.Windows.Forms.TreeNode node) {
			// The parent must be a domain branch; a homeless parent has an empty Text, which picks
			// the homeless set. Removing the local node from a named domain also clears every host
			// under that branch, since the view is built from the local host's domain.
			string hostName = node.Text;
			System.Windows.Forms.TreeNode domainNode = node.Parent;
			lock (m_lockHosts) {
				if (IsHomelessDomain(domainNode.Text)) {
					m_homelessHosts.Remove (hostName);
				}
				else {
					m_domainHosts.Remove (hostName);
					if (hostName == _nodeName) domainNode.Nodes.Clear ();
				}
			}
			// TreeNode.Remove detaches the host node from its domain branch (Mono's
			// TreeNodeCollection.Remove only removes a node of that collection).
			node.Remove();
			// A branch left without hosts is dropped, and GetDomain recreates it when needed.
			if (domainNode.Nodes.Count == 0) {
				theTreeView.Nodes.Remove(domainNode);
			}
		}

		/// <summary>
		/// Tag true enables Create Object and the host panel; UpdateSystemInfo runs after the icon
		/// becomes "HOST" so it can switch to the OS-specific icon.
		/// </summary>
		public void ShowStartedHostNode (System.Windows.Forms.TreeNode hostNode) {
			hostNode.ImageKey = "HOST";
			hostNode.SelectedImageKey = "HOST";
			hostNode.Tag = true;
			UpdateSystemInfo(hostNode);
		}

		/// <summary>
		/// Object nodes are removed because UpdateSystemObject ignores events for hosts that are
		/// not started, so the children could not be kept current.
		/// </summary>
		public void ShowStoppedHostNode (System.Windows.Forms.TreeNode hostNode) {
			hostNode.ImageKey = "HOST_DEAD";
			hostNode.SelectedImageKey = "HOST_DEAD";
			hostNode.Tag = false;
			hostNode.Nodes.Clear();
		}

		/// <summary>
		/// Hosts of another domain get no system info and no children; Tag false keeps them out of
		/// the object-related actions.
		/// </summary>
		public void ShowAlienHostNode (System.Windows.Forms.TreeNode hostNode) {
			hostNode.ImageKey = "HOST_ALIEN";
			hostNode.SelectedImageKey = "HOST_ALIEN";
			hostNode.Tag = false;
			hostNode.ToolTipText = "Not available";
			hostNode.Nodes.Clear();
		}

		/// <summary>
		/// Searches only the direct children of each domain branch by Name and returns the first
		/// match, or null when no branch holds the host.
		/// </summary>
		public System.Windows.Forms.TreeNode FindHostNode (string hostName) {
			System.Windows.Forms.TreeNode hostNode = null;
			// Идем по всем доменам.
			System.Windows.Forms.TreeNode[] matchedNodes = null;
			foreach (System.Windows.Forms.TreeNode domainNode in theTreeView.Nodes) {
				// В каждом домене ищем хост с требуемым именем.
				matchedNodes = domainNode.Nodes.Find (hostName, false);
				if (matchedNodes.Length > 0) {
					hostNode = matchedNodes [0];
					break;
				}
			}
			return hostNode;
		}

		/// <summary>
		/// Получение имени домена относительно хоста.
		/// </summary>
		/// <param name="hostNode"> Хост, домен которого должен быть возвращен.
		/// </param>
		/// <returns> Строку с именем домена, к которому принадлежит хост.
		/// </returns>
		public string GetDomainNameByHostNode (System.Windows.Forms.TreeNode hostNode) {
			// Имя домена возвращается пустым в случае невозможности
			// определения хоста.
			string domainName = "";

			// A root node has no parent, so calling this on a domain branch yields the empty
			// string, the same value as for a homeless host.
			System.Windows.Forms.TreeNode parentNode = hostNode.Parent;
			if (parentNode != null) {
				domainName = parentNode.Text;
			}

			return domainName;
		}

		/// <summary>
		/// Добавление хоста в ветку домена.
		/// </summary>
		/// <param name="domainName">Имя домена, в ветку которого добавляется хост.
		/// </param>
		/// <param name="node">Узел хоста, который требуется добавить.
		/// </param>
		public void AddHostNodeToDomain (string domainName, System.Windows.Forms.TreeNode node) {
			// GetDomain creates the branch when it is missing. When the local node is added to the
			// homeless branch, the branch and the homeless set are cleared first. Example:
			// homeless set {a, b}; adding local "me" to "" leaves the branch with only "me" and
			// the set {me}.
			System.Windows.Forms.TreeNode domainNode = GetDomain (domainName);

			if (IsHomelessDomain (domainName) && node.Text == _nodeName) {
				domainNode.Nodes.Clear ();
			}
			domainNode.Nodes.Add(node);
			domainNode.Expand();
			lock (m_lockHosts) {
				if (IsHomelessDomain (domainName)) {
					if (node.Text == _nodeName) m_homelessHosts.Clear ();
					m_homelessHosts.Add (node.Text);
				}
				else {
					m_domainHosts.Add (node.Text);
				}
			}
		}
		#endregion
		#region	// Обработка событий от брокера
		/// <summary>
		/// Fetches every host status from the local host's domain and replays them as domain
		/// events. The statuses are read on the calling thread; the conversion and dispatch run on
		/// a thread-pool thread, and OnDomainEvents then marshals back to the UI. Any failure, a
		/// null domain or an empty status list ends the call quietly.
		/// </summary>
		public void UpdateDomainState () {
			// убеждаемя, что домен для слива информации существует
			try {
				garvito.ru.InfraServer.HostAgent domainHost = manager.HostAgent;
				garvito.ru.InfraServer.Domain theDomain = domainHost.GetDomain ();
				if (theDomain == null) return;

				garvito.ru.InfraServer.HostStatus[] status = theDomain.EnumerateHostStatuses (false, true);
				if (status.Length == 0) return;

				// Running from a pool thread means OnDomainEvents sees InvokeRequired and
				// re-enters on the UI thread.
				System.Threading.ThreadPool.QueueUserWorkItem(delegate(object st) {

					System.Collections.Generic.List<garvito.ru.Notification._Event> events = new System.Collections.Generic.List<garvito.ru.Notification._Event>();
					foreach (garvito.ru.InfraServer.HostStatus s in status) {
						// Each status is wrapped in an event with empty source strings, since only
						// the body is read by OnDomainEvents.
						events.Add(CommonNotification.Utility.MakeEvent(string.Empty, string.Empty, s));
					}
					OnDomainEvents(this, events.ToArray());

				});
			
			} catch { }
		}

		/// <summary>
		/// Вывод в trace информации о полученном событии.
		/// </summary>
		/// <param name="status"> Структура о полученном событии.
		/// </param>
		private void TraceHostStatus (garvito.ru.InfraServer.HostStatus status) {
			// Logs state, domain, host and timestamp before the staleness check, so events that
			// are dropped later are still logged.
			garvito.ngp.Common.Logging.Log.Info("Event {0} received from {1}/{2} time: {3}", 
				status.State,
				status.DomainName,
				status.HostName,
				status.Timestamp);
		}

		/// <summary>
		/// Обработка сообщения о событии из GUI-сервера.
		/// </summary>
		/// <param name="events">Событие о статусе.</param>
		private void OnGuiEvents(object sender, garvito.ru.Notification._Event[] events) {
			// Invoke is synchronous, so the notification thread waits while the same method runs
			// again on the UI thread and then returns. Only item statuses for user objects and
			// roles are handled here; system objects are left to OnSystemEvents.
			if (theTreeView.InvokeRequired) {
				theTreeView.Invoke (new CommonNotification.ReceiveDelegate (OnGuiEvents), sender, events);
				return;
			}

			foreach (garvito.ru.Notification._Event evt in events) {
				object filterable_data = evt.Body;
				if( filterable_data is garvito.ru.InfraServer.SItemStatus ) {
					garvito.ru.InfraServer.SItemStatus st = (garvito.ru.InfraServer.SItemStatus) filterable_data;
					string uid = st.ItemName;

					garvito.ngp.Common.Logging.Log.Info("Event: object {0} is {1} ({2})", uid, st.Status.ToString (), st.Timestamp);

					try {
						// A failure while handling one event is logged and the loop continues with
						// the rest of the batch.
						switch (ResolveEventProvider(st.ItemName)) {
							case EventProviderType.E_EVENT_USER_OBJECT:
								UpdateUserObject (st, uid);
								break;
							case EventProviderType.E_EVENT_ROLE:
								UpdateRole (st);
								break;
						}
					}
					catch (Exception ex) {
						garvito.ngp.Common.Logging.Log.Error(ex);
					}
				}
			}
		}

		/// <summary>
		/// Обработка сообщения о событии доменного брокера.
		/// </summary>
		/// <param name="events">Событие о статусе.</param>
		private void OnDomainEvents(object sender, garvito.ru.Notification._Event[] events) {
			// Each host status is routed by comparing names. Example with current domain "D1":
			// host equal to _nodeName goes to LocalHostState whatever its domain; host "h2" in
			// "D1" goes to DomainParticipantState; in "D2" to AlienHostState; with an empty domain
			// to FreeHostState.
			if (theTreeView.InvokeRequired) {
				theTreeView.Invoke (new CommonNotification.ReceiveDelegate (OnDomainEvents), sender, events);
				return;
			}

			foreach (garvito.ru.Notification._Event evt in events) {

				object filterable_data = evt.Body;
				if( filterable_data is garvito.ru.InfraServer.HostStatus ) {
					garvito.ru.InfraServer.HostStatus st = (garvito.ru.InfraServer.HostStatus) filterable_data;
					// Сделано с целью выводить в лог информацию о событии.
					TraceHostStatus(st);

					string domainName = st.DomainName;
					string hostName = st.HostName;
					garvito.ru.InfraServer.EHostState state = st.State;

					// The timestamp arrives as a POSIX-style string and is parsed before being
					// compared with the last one seen for this host.
					if (!IsActualEvent (hostName, garvito.ngp.Common.Utils.ParsePosixTime(st.Timestamp))) {
						// event older than we already know
						continue;
					}

					// Monitor locks can be re-entered by the same thread, so GetDomain and the
					// node methods called from the helpers can take this lock again on the UI
					// thread.
					lock (_lockHostsTree) {
						if (hostName == _nodeName) {
							LocalHostState localState = new LocalHostState (this);
							localState.Update (domainName, hostName, state);
						}
						else {
							// IsSameDomain may refresh DomainName and rebuild the roles tree
							// before the host is classified.
							if (IsSameDomain (domainName)) {
								DomainParticipantState domNodeState = new DomainParticipantState (this);
								domNodeState.Update (domainName, hostName, state);
							}
							else if (domainName != "") {
								AlienHostState alienHostState = new AlienHostState (this);
								alienHostState.Update (domainName, hostName, state);
							}
							else {
								FreeHostState freeHostState = new FreeHostState (this);
								freeHostState.Update (hostName, state);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Обработка сообщения о событии из исполнительного менеджера.
		/// </summary>
		/// <param name="events">Событие о статусе.</param>
		private void OnSystemEvents(object sender, garvito.ru.Notification._Event[] events) {
			// Only names that ResolveEventProvider classifies as host or package objects are
			// handled; role and user events that reach this consumer are ignored.
			if (theTreeView.InvokeRequired) {
				theTreeView.Invoke (new CommonNotification.ReceiveDelegate (OnSystemEvents), sender, events);
				return;
			}

			foreach (garvito.ru.Notification._Event evt in events) {
				object filterable_data = evt.Body;
				if( filterable_data is garvito.ru.InfraServer.SItemStatus ) {
					garvito.ru.InfraServer.SItemStatus st = (garvito.ru.InfraServer.SItemStatus) filterable_data;
					string uid = st.ItemName;

					garvito.ngp.Common.Logging.Log.Info("Event: object {0} is {1} ({2})", uid, st.Status.ToString (), st.Timestamp);

					try {
						switch (ResolveEventProvider(st.ItemName)) {
							case EventProviderType.E_EVENT_SYSTEM_OBJECT:
								UpdateSystemObject (st, uid);
								break;
						}
					}
					catch (Exception ex) {
						garvito.ngp.Common.Logging.Log.Error(ex);
					}
				}
			}
		}
		#endregion
		#region	// Обработчики событий компонентов.
		/// <summary>
		/// Обработчик события добавления хоста по имени.
		/// </summary>
		private void AddHostByName () {
			// Any result other than Cancel goes on to AddHost, which ignores an empty name.
			using (HostNameDialog dlg = new HostNameDialog()) {
				if (dlg.ShowDialog () == System.Windows.Forms.DialogResult.Cancel) return;
				AddHost (dlg.HostName);
			}
		}

		private void addHostByNameItem_Click (object sender, EventArgs e) {
			AddHostByName ();
		}

		/// <summary>
		/// Rebuilds the Add host submenu on each opening: "By name..." first, then a separator,
		/// then one item per homeless host in sorted order, read under m_lockHosts.
		/// </summary>
		private void domainItem_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			System.Windows.Forms.ToolStripMenuItem nameItem = new System.Windows.Forms.ToolStripMenuItem();
			nameItem.Text = "By name...";
			nameItem.Name = "ByName";
			nameItem.Click += new System.EventHandler (addHostByNameItem_Click);
			m_addHostMenuItem.DropDownItems.Clear ();
			m_addHostMenuItem.DropDownItems.Add (nameItem);
			m_addHostMenuItem.DropDownItems.Add ("-");

			// показываем список "домных" и "бездомных" хостов в меню
			// на самом деле показываем "бездомные" хосты
			lock (m_lockHosts) {
				foreach (string homelessHostName in m_homelessHosts) {
					System.Windows.Forms.ToolStripMenuItem hostItem = new System.Windows.Forms.ToolStripMenuItem();
					hostItem.Text = homelessHostName;
					hostItem.Name = homelessHostName;
					hostItem.Click += new System.EventHandler(this.addHostItem_Click);
					m_addHostMenuItem.DropDownItems.Add (hostItem);
				}
			}

			e.Cancel = false;
		}

		/// <summary>
		/// Searches the whole hosts tree, all levels, for nodes whose Name equals the key, which
		/// for object nodes is the uid.
		/// </summary>
		private System.Windows.Forms.TreeNode[] FindObjects(string objName) {
			return this.theTreeView.Nodes.Find(objName, true);
		}

		/// <summary>
		/// Detaches the node from its own parent, not only from the root list.
		/// </summary>
		private void RemoveObject (System.Windows.Forms.TreeNode node) {
			node.Remove ();
		}

		/// <summary>
		/// Name holds the uid for lookups, and Tag holds the IObjectInfo that the context menu,
		/// selection and status updates read. All system object nodes share one context menu.
		/// </summary>
		private System.Windows.Forms.TreeNode CreateObjectNode (ConfiguratorInterface.IObjectInfo obj) {
			System.Windows.Forms.TreeNode objNode = new System.Windows.Forms.TreeNode (obj.name);

			objNode.Name = obj.uid;
			objNode.Tag = obj;
			objNode.ImageKey = objNode.SelectedImageKey = manager.GetImageKey (obj.type);
			objNode.ContextMenuStrip = this.objectContextMenu;
			return objNode;
		}

		/// <summary>
		/// Builds a minimal object info from the uid alone: the display name comes from the manager
		/// and the type is parsed from the uid.
		/// </summary>
		private System.Windows.Forms.TreeNode CreateObjectNode (string uid) {
			GuiClient.ObjectInfo oi = new GuiClient.ObjectInfo (manager.GetFriendlyName (uid, false), uid, garvito.ngp.Common.CorbaHelpers.GetObjectTypeFromUID (uid), null, null);
			return CreateObjectNode (oi);
		}

		/// <summary>
		/// Same derivation as CreateObjectNode(string), but the node gets the user-object menu.
		/// </summary>
		private System.Windows.Forms.TreeNode CreateUserObjectNode (string uid) {
			GuiClient.ObjectInfo oi = new GuiClient.ObjectInfo (manager.GetFriendlyName (uid, false), uid, garvito.ngp.Common.CorbaHelpers.GetObjectTypeFromUID (uid), null, null);
			return CreateUserObjectNode (oi);
		}

		/// <summary>
		/// Differs from CreateObjectNode only in the menu, which offers Delete and Disabled instead
		/// of start and stop.
		/// </summary>
		private System.Windows.Forms.TreeNode CreateUserObjectNode (ConfiguratorInterface.IObjectInfo obj) {
			System.Windows.Forms.TreeNode objNode = new System.Windows.Forms.TreeNode (obj.name);

			objNode.Name = obj.uid;
			objNode.Tag = obj;
			objNode.ImageKey = objNode.SelectedImageKey = manager.GetImageKey (obj.type);

			objNode.ContextMenuStrip = this.usrObjectContextMenu;
			return objNode;
		}

		/// <summary>
		/// Tag "role" is what treeUsers_AfterSelect, DeleteRole and treeUsers_KeyDown test for;
		/// Name holds the role name so Find and RemoveByKey can match it.
		/// </summary>
		private System.Windows.Forms.TreeNode CreateRoleNode (string roleName) {
			System.Windows.Forms.TreeNode objNode = new System.Windows.Forms.TreeNode (roleName);

			objNode.Name = roleName;
			objNode.Tag = "role";
			objNode.ImageKey = objNode.SelectedImageKey = "USER";

			objNode.ContextMenuStrip = CreateRoleContextMenu (roleName);
			return objNode;
		}

		/// <summary>
		/// The node is detached from its role parent.
		/// </summary>
		private void RemoveUserObjectNode (System.Windows.Forms.TreeNode node) {
			lock (rolesDomainNode) {
				node.Remove ();
			}
		}

		/// <summary>
		/// Role nodes are direct children of the roles root.
		/// </summary>
		private void RemoveRoleNode (System.Windows.Forms.TreeNode node) {
			lock (rolesDomainNode) {
				rolesDomainNode.Nodes.Remove (node);
			}
		}
		#endregion
		#region	// Вспомогательные функции.
		/// <summary>
		/// Делегат. Получения ветки домена и ее создание, если она еще не существует
		/// в Tree-структуре.
		/// </summary>
		delegate System.Windows.Forms.TreeNode GetDomainDelegate (string domainName);

		/// <summary>
		/// Делегат. Добавление хоста в ветку домена.
		/// </summary>
		delegate void AddHostNodeToDomainDelegate (string domainName, System.Windows.Forms.TreeNode hostNode);

		/// <summary>
		/// Тип источника события.
		/// </summary>
		private enum EventProviderType {
			/// <summary>
			/// Returned for names that match none of the known kinds; no handler has a case for it,
			/// so such events are dropped after a warning.
			/// </summary>
			E_EVENT_UNKNOWN_OBJECT,
			E_EVENT_SYSTEM_OBJECT,
			E_EVENT_USER_OBJECT,
			E_EVENT_ROLE
		}

		/// <summary>
		/// Получения ветки домена и ее создание, если она еще не существует
		/// в Tree-структуре.
		/// </summary>
		/// <param name="domainName"> Имя домена, возвращаемого в виде Tree-ветки.
		/// Если имя области в пустая строка, то возвращается ветка с информацией
		/// о на данный момент неопределенных узлах.
		/// </param>
		/// <returns> Ветка с информацией об области.
		/// </returns>
		private System.Windows.Forms.TreeNode GetDomain(string domainName) {
			// Callable from any thread: off the UI thread it re-runs itself through Invoke and
			// returns that result. The branch is looked up among root nodes by Name and created
			// when absent; the empty name gives the homeless branch.
			if (this.theTreeView.InvokeRequired) {
				return (System.Windows.Forms.TreeNode) (this.theTreeView.Invoke (this.m_getDomainDelegate, domainName));
			}

			System.Windows.Forms.TreeNode domainNode = null;
			lock (this._lockHostsTree) {
				System.Windows.Forms.TreeNode[] domainMatchedNodes = this.theTreeView.Nodes.Find(domainName, false);
				if (domainMatchedNodes.Length > 0) {
					domainNode = domainMatchedNodes[0];
				}
				else {
					domainNode = CreateDomainNode(domainName);
					this.theTreeView.Nodes.Add(domainNode);
				}
			}

			return domainNode;
		}

		/// <summary>
		/// An empty domain name is the only marker of the homeless branch and of hosts outside any
		/// domain.
		/// </summary>
		private bool IsHomelessDomain (string domainName) {
			return domainName.Length == 0;
		}

		/// <summary>
		/// Получение имени домена заданного хоста из HostAgent.
		/// </summary>
		/// <param name="node"> Имя хоста, для которого надо получить имя домена.
		/// </param>
		/// <returns> Строка с именем домена, к которому принадлежит хост.
		/// </returns>
		private string GetDomainName (string node) {
			// Resolves the host agent of the given node and asks it for its domain name. A missing
			// name-service entry is logged and then reported as a general exception; other
			// failures propagate unchanged.
			string domainName = "";

			string posixName = "hosts/" + node + "/HostAgent/HostAgent";

			garvito.ru.InfraServer.HostAgent hostAgent = null;
			try {
				hostAgent = (garvito.ru.InfraServer.HostAgent) this.manager.ResolveObject (posixName);
			}
			catch (omg.org.CosNaming.NamingContext_package.NotFound) {
				garvito.ngp.Common.Logging.Log.Info("Object <{0}> could not find", posixName);
			}
				
			if (hostAgent != null) {
				garvito.ngp.Common.Logging.Log.Info("Request domain name");
				domainName = hostAgent.GetDomain ().GetName ();
				garvito.ngp.Common.Logging.Log.Info("Received domain name <{0}>", domainName);
			}
			else {
				throw (new Exception ("Could not get host agent"));
			}
			
			return domainName;
		}

		
		/// <summary>
		/// Проверка, является ли событие, пришедшее с хоста hostName, более новым, чем
		/// известное. 
		/// Базируется на том, что у каждого хоста события могут идти 
		///	только последовательно и с возрастанием
		///	времени.
		/// </summary>
		/// <param name="hostName">Имя хоста.</param>
		/// <param name="timeStamp">Временная метка.</param>
		/// <returns></returns>
		private bool IsActualEvent (string hostName, DateTime timeStamp) {
			// Accepts an event unless it is older than the last accepted one for the same host.
			// Example: last 10:00; an event at 09:59 is rejected, one at 10:00 is accepted and
			// stored, as is one at 10:01. The first event from a host is always accepted.
			lock(this.m_lockTimeStamp) {
				if (m_hostEventTimeStamp.ContainsKey (hostName) 
					&& (timeStamp < m_hostEventTimeStamp [hostName])) {
					return false;
				}
				m_hostEventTimeStamp [hostName] = timeStamp;
			}
			return true;
		}

		/// <summary>
		/// Tag "domain" makes treeView_AfterSelect show the domain panel; the homeless branch gets
		/// no menu, so no hosts can be added through it.
		/// </summary>
		private System.Windows.Forms.TreeNode CreateDomainNode (string domainName) {
			System.Windows.Forms.TreeNode domainNode = new System.Windows.Forms.TreeNode (domainName);
			domainNode.Name = domainName;
			domainNode.Tag = "domain";
			domainNode.ImageKey = "DOMAIN";
			domainNode.SelectedImageKey = "DOMAIN";
			if (!IsHomelessDomain (domainName)) {
				domainNode.ContextMenuStrip = m_domainMenu;
			}
			return domainNode;
		}
		#endregion
		#region Core events
		/// <summary>
		/// Выполнение методов организации запуска и остановки объекта.
		/// </summary>
		/// <param name="withDependencies">Признак того, что связанные объекты
		/// должны быть запущены (остановлены).
		/// </param>
		private void StartService (bool withDependencies) {
			// Acts on the selected node of the hosts tree, whose Name is the object uid, converted
			// to a naming-service name for the call. The status bar shows each stage, and errors
			// are logged and shown rather than thrown.
			System.Windows.Forms.TreeNode selectedNode = this.theTreeView.SelectedNode;
			try {
				toolStripStatusLabel.Text = "Starting " + selectedNode.Name;
				this.manager.ExecutionManager.Start (garvito.ngp.Common.CorbaHelpers.StringToCosName(selectedNode.Name), withDependencies);
				toolStripStatusLabel.Text = "Successfully started " + selectedNode.Name;
			}
			catch (Exception ex) {
				garvito.ngp.Common.Logging.Log.Error(ex);

				string reason = "";
				if (ex is garvito.ru.InfraServer.ExecutionManager_package.OperationFailed) {
					garvito.ru.InfraServer.ExecutionManager_package.OperationFailed oError 
						= ex as garvito.ru.InfraServer.ExecutionManager_package.OperationFailed;

					// Only OperationFailed carries the failing instance and a reason, so only that
					// case adds detail to the message.
					reason = "\nOperation failed at " 
						+ garvito.ngp.Common.CorbaHelpers.CosNameToString(oError.instance) + ": " + oError.reason;
				}

				System.Windows.Forms.MessageBox.Show 
					(this, 
						"Could not start object '" + selectedNode.Text + "'" + reason, 
						"Error", 
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Hand);
				toolStripStatusLabel.Text = "Failed to start " + selectedNode.Name;
			}
		}

		/// <summary>
		/// Unlike StartService, Stop takes the uid string directly, and the error message carries
		/// no reason detail.
		/// </summary>
		private void StopService (bool withDependencies)	{
			System.Windows.Forms.TreeNode selectedNode = this.theTreeView.SelectedNode;
			try {
				toolStripStatusLabel.Text = "Stopping " + selectedNode.Name;
				this.manager.ExecutionManager.Stop(selectedNode.Name, withDependencies);
				toolStripStatusLabel.Text = "Successfully stopped " + selectedNode.Name;
			}
			catch (Exception ex) {
				garvito.ngp.Common.Logging.Log.Error(ex);
				System.Windows.Forms.MessageBox.Show 
					(this, 
					"Could not stop object '" + selectedNode.Text + "'", 
					"Error", 
					System.Windows.Forms.MessageBoxButtons.OK, 
					System.Windows.Forms.MessageBoxIcon.Hand);
				toolStripStatusLabel.Text = "Failed to stop " + selectedNode.Name;
			}
		}

		private void ConfigureObject(Object sender, EventArgs e) {
		}

		/// <summary>
		/// Returns the local node's host agent only if it resolves and answers IsActive; any
		/// failure in either step gives null, which callers take as no active domain agent.
		/// </summary>
		private garvito.ru.InfraServer.HostAgent GetDomainHost () {
			garvito.ru.InfraServer.HostAgent hostAgent = null;
			
			// using parents domain host agent
			string posixName = "hosts/" + _nodeName + "/HostAgent/HostAgent";
			try {
				hostAgent = (garvito.ru.InfraServer.HostAgent) this.manager.ResolveObject (posixName);
				// pings
				hostAgent.IsActive("");
			}
			catch (Exception) {
				hostAgent = null;
			}

			return hostAgent;
		}

		/// <summary>
		/// Asks the domain to add a host by distributing one RT_ADD ticket: the domain name comes
		/// from the local host's agent, endpoints are empty and the timestamp is the current UTC
		/// time. The tree is not touched here; the host node appears when domain events for it
		/// arrive.
		/// </summary>
		private void AddHost(string nodeName) {
			if (nodeName.Length == 0) {
				garvito.ngp.Common.Logging.Log.Info("Invalid node name: {0}", nodeName);
				return;
			}

			// using our domain host agent
			garvito.ru.InfraServer.HostAgent domainHostAgent = GetDomainHost ();

			if (domainHostAgent != null) {
				try {
					// Distribution takes an array, so a single ticket is sent as a one-element array.
					garvito.ru.InfraServer.Ticket[] tickets = new garvito.ru.InfraServer.Ticket[1];
					// should be ours
					tickets[0].Domain = GetDomainName (_nodeName);
					tickets[0].Node = nodeName;
					tickets[0].Endpoints = string.Empty;
					tickets[0].Type = garvito.ru.InfraServer.ETicketType.RT_ADD;
					tickets [0].Timestamp = garvito.ngp.Common.Utils.ToPosixString (DateTime.UtcNow);

					// A Failed exception shows the transaction message; any other exception is
					// shown with its own message.
					domainHostAgent.GetDomain ().DistributeTickets (tickets);
				}
				catch (garvito.ru.InfraServer.Failed foo) {
					System.Windows.Forms.MessageBox.Show 
					(this, 
						"Could not add host, transaction failed: " + foo.Message,
						"Error", 
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Hand);
				}
				catch (Exception ex) {
					System.Windows.Forms.MessageBox.Show 
					(this, 
						"Exception occured during distribute ticket: " + ex.Message,
						"Error", 
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
			else {
				System.Windows.Forms.MessageBox.Show 
				(this, 
					"Could not add host because could not find active host agent in domain", 
					"Error", 
					System.Windows.Forms.MessageBoxButtons.OK, 
					System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// The item text is the homeless host name that domainItem_Opening put there.
		/// </summary>
		private void addHostItem_Click (Object sender, EventArgs e) {
			System.Windows.Forms.ToolStripMenuItem item = (System.Windows.Forms.ToolStripMenuItem) sender;
			AddHost (item.Text);
		}

		/// <summary>
		/// Does nothing when no active domain agent is found.
		/// </summary>
		private void propagateDomainInfoItem_Click (Object sender, EventArgs e) {
			garvito.ru.InfraServer.HostAgent domainHostAgent = GetDomainHost ();
			if (domainHostAgent != null) {
				domainHostAgent.GetDomain ().PropagateDomainInfo ();
			}
		}

		/// <summary>
		/// Reads the started flag that CreateHostNode and the Show methods store in Tag.
		/// </summary>
		private bool IsHostStarted (System.Windows.Forms.TreeNode hostNode) {
			return (bool)hostNode.Tag;
		}

		/// <summary>
		/// Homeless hosts get no menu at all, because the whole opening is cancelled. For other
		/// hosts the Create Object item is found by its Name, the host name, and enabled only for a
		/// started host. Example: a stopped host "h1" opens with Create Object disabled and Remove
		/// enabled.
		/// </summary>
		public void hostContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			string selectedNodeName = ((System.Windows.Forms.ContextMenuStrip) sender).Items[0].Name;
			bool isHomelessHost = IsHomelessHost (selectedNodeName);
			e.Cancel = isHomelessHost;	// Для бездомных хостов никакие подменю недоступны
			if (!isHomelessHost) {
				System.Windows.Forms.ToolStripMenuItem createObjItem 
					= (System.Windows.Forms.ToolStripMenuItem)((System.Windows.Forms.ContextMenuStrip) sender).Items[selectedNodeName];
				if (createObjItem == null) {
					garvito.ngp.Common.Logging.Log.Info("Could not find CreateObjectItem in HostContexMenu");
					return;
				}
				lock (this._lockHostsTree) {
					createObjItem.Enabled = IsHostStarted (FindHostNode (selectedNodeName));
				}
			}
		}

		/// <summary>
		/// Удаление хоста из домена.
		/// </summary>
		/// <param name="sender">
		/// Объект, инициировавший событие <code>Click</code>
		/// </param>
		/// <param name="e"> Параметры события от ToolStripMenuItem
		/// </param>
		private void removeHostItem_Click (Object sender, EventArgs e) {
			// Only an explicit No cancels; the dialog offers only Yes and No.
			if (System.Windows.Forms.MessageBox.Show (this,
				"Do you really want to remove the selected node from domain?", 
				"Remove",
				System.Windows.Forms.MessageBoxButtons.YesNo, 
				System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.No) return;

			System.Windows.Forms.TreeNode hostNode = FindHostNode (((System.Windows.Forms.ToolStripMenuItem) sender).Owner.Items[0].Name);
			string node = hostNode.Text;
			string domainName;
			lock (this._lockHostsTree) {
				// The domain comes from the parent branch text, read under the tree lock because
				// event handlers can move or remove the node.
				domainName = GetDomainNameByHostNode (hostNode);
			}

			// Sends an RT_REMOVE ticket for the menu's host through the local host's agent; when
			// that agent is not active nothing is sent, and the node leaves the tree only through
			// later domain events.
			try {
				garvito.ru.InfraServer.Ticket[] tickets = new garvito.ru.InfraServer.Ticket[1];
				tickets[0].Domain = domainName;
				tickets[0].Node = node;
				tickets[0].Endpoints = string.Empty;
				tickets[0].Type = garvito.ru.InfraServer.ETicketType.RT_REMOVE;
				tickets [0].Timestamp = garvito.ngp.Common.Utils.ToPosixString (DateTime.UtcNow);

				// using our domain host agent
				garvito.ru.InfraServer.HostAgent domainHostAgent = GetDomainHost ();
				if (domainHostAgent != null) {
					domainHostAgent.GetDomain ().DistributeTickets (tickets);
				}
			}
			catch (garvito.ru.InfraServer.Failed foo) {
				System.Windows.Forms.MessageBox.Show 
				(this, 
					"Could not remove host, transaction failed: " + foo.Message,
					"Error", 
					System.Windows.Forms.MessageBoxButtons.OK, 
					System.Windows.Forms.MessageBoxIcon.Hand);
			}
			catch (Exception ex) {
				garvito.ngp.Common.Logging.Log.Error(ex);
				System.Windows.Forms.MessageBox.Show 
				(this, 
					"Could not remove host: " + ex.Message,
					"Error", 
					System.Windows.Forms.MessageBoxButtons.OK, 
					System.Windows.Forms.MessageBoxIcon.Hand);
				// Walks down the inner-exception chain while the inner one is a
				// TargetInvocationException, then logs the first inner exception of another type.
				// Example: A wrapping TargetInvocationException wrapping B logs B's message; an
				// exception with no inner one logs nothing more here.
				while (ex.InnerException != null) {
					// Если исключение из InvokeMember, то потом необходимо рассматривать
					// вложенное исключение.
					if (ex.InnerException.GetType () != typeof (System.Reflection.TargetInvocationException)) {
						garvito.ngp.Common.Logging.Log.Info("Exception occured: {0}", ex.InnerException.Message);
						break;
					}
					ex = ex.InnerException;
				}
			}
		}

		/// <summary>
		/// Создание объекта на определенном узле.
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие <code>Click</code>
		/// </param>
		/// <param name="e">Параметры события от ToolStripMenuItem
		/// </param>
		private void serviceItem_Click (Object sender, EventArgs e) {
			// A service item sits two levels under the Create Object item, so OwnerItem.OwnerItem
			// is that item, and its Name and Tag give the owner and whether it is a host or a
			// role.
			System.Windows.Forms.ToolStripMenuItem item = (System.Windows.Forms.ToolStripMenuItem)sender;
			string ownerItemText = item.OwnerItem.OwnerItem.Name;	// имя владельца сервиса, то есть хоста или роли
			string ownerItemTag = (string) item.OwnerItem.OwnerItem.Tag;
			
			garvito.ru.InfraServer.DictionaryBase_package.ServiceInfo service = (garvito.ru.InfraServer.DictionaryBase_package.ServiceInfo)(item.Tag);
			garvito.ngp.Common.FriendlyNameFormatter formatter = new garvito.ngp.Common.FriendlyNameFormatter();
			// The formatter builds default short and long friendly names from the local node,
			// domain, owner and service.
			formatter.HostName = manager.Node;
			formatter.DomainName = manager.GetDomain ();
			formatter.ObjectParent = ownerItemText;
			formatter.ObjectType = service.sId;
			formatter.AccessPointId = "[can't use]";
			formatter.ObjectHumanReadableName = service.sHumanReadableName;

			// The dialog is placed at the top-left corner of the right panel, converted to screen
			// coordinates.
			CreateObjectDialog dlg = new CreateObjectDialog(splitContainer.Panel2.PointToScreen( new System.Drawing.Point(0, 0)), formatter);
			dlg.Text = service.sHumanReadableName;
			dlg.FriendlyNameShort = formatter.GetDefault (true);
			dlg.FriendlyNameLong = formatter.GetDefault (false);

			if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
				string uid = null;
				System.Windows.Forms.TreeNode hostNode;

				// The uid is prefix, owner, service id and the entered ID. Example: host "h1",
				// service "svc", ID "7" gives "hosts/h1/svc.7"; for role "r1" it gives
				// "roles/r1/svc.7".
				if (ownerItemTag == "host") {
					uid = "hosts/" + ownerItemText + "/" + service.sId + "." + dlg.ID;
				} else {
					uid = "roles/" + ownerItemText + "/" + service.sId + "." + dlg.ID;
				}

				ConfiguratorInterface.IObjectInfo obj = 
					manager.CreateNewConfiguration(uid, null, dlg.StartupType, dlg.FriendlyNameShort, dlg.FriendlyNameLong);
				// A null result means the manager did not create the object, so the tree is left
				// as it is.
				if (obj == null) return;

				// ожидаемые события получим с вновь созданным объектом - отобразимся
				if (ownerItemTag == "host") {
					// The creation event may already have added the node, so it is added only if
					// the host has no direct child with this uid; either way it is selected, which
					// opens its configurator.
					lock (_lockHostsTree) {
						hostNode = FindHostNode (ownerItemText);
						if (hostNode != null) {
							System.Windows.Forms.TreeNode[] matchedNodes = hostNode.Nodes.Find (obj.uid, false);
							if (matchedNodes.Length == 0) {
								System.Windows.Forms.TreeNode objNode = CreateObjectNode(obj);
								hostNode.Nodes.Add(objNode);

								this.theTreeView.SelectedNode = objNode;
							}
							else {
								this.theTreeView.SelectedNode = matchedNodes[0];
							}
						}
					}
				} else {
					// The role branch adds the node only when the role node already exists under
					// the roles root.
					lock (rolesDomainNode) {
						System.Windows.Forms.TreeNode[] matchedNodes = this.rolesDomainNode.Nodes.Find(ownerItemText, false);
						if (matchedNodes.Length > 0) {
							// если нет, добавляем
							System.Windows.Forms.TreeNode[] userObjMatchedNodes = matchedNodes [0].Nodes.Find (obj.uid, false);
							if (userObjMatchedNodes.Length == 0) {
								System.Windows.Forms.TreeNode objNode = CreateUserObjectNode(obj);
								matchedNodes [0].Nodes.Add(objNode);

								this.treeRoles.SelectedNode = objNode;
							}
							else {
								this.treeRoles.SelectedNode = userObjMatchedNodes [0];
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Определяет тип события в зависимости от типа объекта.
		/// </summary>
		/// <param name="name"> Имя источника события
		/// </param>
		/// <returns> Возвращается тип события
		/// </returns>
		private EventProviderType ResolveEventProvider(string name) {
			// Classifies an item name by its parsed kind. Host and package names are system
			// objects; a Game name with an empty ObjectType is a role, and one with a type is a
			// user object. Anything else is logged as a warning and reported as unknown.
			garvito.ngp.Common.ObjectName parsedName = garvito.ngp.Common.ObjectName.Parse(name);
			switch (parsedName.NameType) {
				case garvito.ngp.Common.ENameType.InfraServerHost:
				case garvito.ngp.Common.ENameType.InfraServerPackage:
						return EventProviderType.E_EVENT_SYSTEM_OBJECT;
				case garvito.ngp.Common.ENameType.Game:
					if (parsedName.ObjectType.Length == 0) {
						return EventProviderType.E_EVENT_ROLE;
					}
					else {
						return EventProviderType.E_EVENT_USER_OBJECT;
					}
			}
			garvito.ngp.Common.Logging.Log.Warn("Unknown event type: {0}", name);
			return EventProviderType.E_EVENT_UNKNOWN_OBJECT;
		}

		/// <summary>
		/// Определяет является ли некий хост бездомным.
		/// </summary>
		/// <param name="hostName">Имя хоста.
		/// </param>
		/// <returns> Признак бездомности.
		/// </returns>
		private bool IsHomelessHost (string hostName) {
			// Read under m_lockHosts because the set is rebuilt while hosts move between branches.
			lock (m_lockHosts) {
				return m_homelessHosts.Contains (hostName);
			}
		}

		/// <summary>
		/// Обработка полученного события от системы.
		/// </summary>
		/// <param name="st">Объект с информацией о полученном событии.
		/// </param>
		/// <param name="uid">Идентификатор объекта.
		/// </param>
		private void UpdateSystemObject (garvito.ru.InfraServer.SItemStatus st, string uid) {
			// ObjectParent of the item name is the owning host. ES_CREATED adds a node if absent.
			// ES_DELETED removes the first node with the uid found anywhere in the tree. Running,
			// stopped, failed and crashed find or create the node, store the status and re-icon
			// it. Example: ES_CRASHED for uid X sets the crashed icon and calls
			// manager.StopService(X).
			garvito.ngp.Common.ObjectName objectName = garvito.ngp.Common.ObjectName.Parse (st.ItemName);

			lock (_lockHostsTree) {
				System.Windows.Forms.TreeNode hostNode = FindHostNode (objectName.ObjectParent);
				if (hostNode == null) return;	// event from unknown host
				// события идентифицирующие состояние только для запущенных хостов
				// также мы не работаем с бездомными хостами до их установки в какой-либо домен
				if ((IsHomelessHost (objectName.ObjectParent) || !IsHostStarted (hostNode))) return;
				switch (st.Status) {
					case garvito.ru.InfraServer.EStatus.ES_CREATED : 
						if (hostNode.Nodes.Find (uid, false).Length == 0) {
							System.Windows.Forms.TreeNode objNode = CreateObjectNode (uid);
							hostNode.Nodes.Add (objNode);
						}
						break;
					case garvito.ru.InfraServer.EStatus.ES_DELETED : 
						// Удаляем объект
						System.Windows.Forms.TreeNode [] delNode = this.FindObjects (uid);
						if (delNode.Length > 0) {
							this.RemoveObject (delNode [0]);
						}
						break;
					case garvito.ru.InfraServer.EStatus.ES_RUNNING :
					case garvito.ru.InfraServer.EStatus.ES_STOPPED :
					case garvito.ru.InfraServer.EStatus.ES_FAILED :
					case garvito.ru.InfraServer.EStatus.ES_CRASHED :
						System.Windows.Forms.TreeNode objNode2 = null;
						System.Windows.Forms.TreeNode [] objNodes = hostNode.Nodes.Find (uid, false);
						if (objNodes.Length > 0) {
							objNode2 = objNodes[0];
						}
						else {	// Если узел не найден, создаем.
							objNode2 = CreateObjectNode (uid);
							hostNode.Nodes.Add (objNode2);
						}
						// Меняем иконку для хоста
						ConfiguratorInterface.IObjectInfo obj = objNode2.Tag as ConfiguratorInterface.IObjectInfo;
						// The stored status is what objectContextMenu_Opening reads to enable
						// start or stop.
						obj.status = st.Status;
						objNode2.ImageKey = objNode2.SelectedImageKey = manager.GetImageKey (obj.type, obj.status);
						if (st.Status == garvito.ru.InfraServer.EStatus.ES_RUNNING) {
							this.manager.StartService (uid);
						} else {
							this.manager.StopService (uid);
						}
						break;
				}
			}
		}

		/// <summary>
		/// ES_CREATED finds the role by ObjectParent, creating the role node if needed, and adds
		/// the object under it if absent. ES_DELETED searches the roles tree at all levels and
		/// detaches the first match from its role. Other statuses leave the tree unchanged.
		/// </summary>
		private void UpdateUserObject (garvito.ru.InfraServer.SItemStatus st, string uid) {
			switch (st.Status) {
				case garvito.ru.InfraServer.EStatus.ES_CREATED :
					garvito.ngp.Common.ObjectName objectName = garvito.ngp.Common.ObjectName.Parse (st.ItemName);
					lock (rolesDomainNode) {
						System.Windows.Forms.TreeNode [] userRoleMatchedNodes = rolesDomainNode.Nodes.Find (objectName.ObjectParent, false);
						System.Windows.Forms.TreeNode userRole = null;
						if (userRoleMatchedNodes.Length > 0) {
							userRole = userRoleMatchedNodes [0];
						}
						if (userRole == null) {
							// те кто добавил роль позаботился о регистрации FS
							userRole = CreateRoleNode (objectName.ObjectParent);
							rolesDomainNode.Nodes.Add (userRole);
						}
						if (userRole.Nodes.Find (uid, false).Length == 0) {
							System.Windows.Forms.TreeNode objNode = CreateUserObjectNode (uid);
							userRole.Nodes.Add (objNode);
						}
					}
					break;
				case garvito.ru.InfraServer.EStatus.ES_DELETED :
					lock (rolesDomainNode) {
						System.Windows.Forms.TreeNode [] nodes = rolesDomainNode.Nodes.Find (uid, true);
						if (nodes.Length > 0) {
							nodes [0].Remove ();
						}
					}
					break;
			}
		}

		/// <summary>
		/// The role name is the ObjectParent of the item name. Creation adds the role once;
		/// deletion removes the first direct child with that Name, and a missing role changes
		/// nothing.
		/// </summary>
		private void UpdateRole (garvito.ru.InfraServer.SItemStatus st) {
			string roleName = garvito.ngp.Common.ObjectName.Parse (st.ItemName).ObjectParent;
			switch (st.Status) {
				case garvito.ru.InfraServer.EStatus.ES_CREATED :
					lock (rolesDomainNode) {
						if (rolesDomainNode.Nodes.Find (roleName, false).Length == 0) {
							System.Windows.Forms.TreeNode newRole = CreateRoleNode (roleName);
							rolesDomainNode.Nodes.Add (newRole);
						}
					}
					break;
				case garvito.ru.InfraServer.EStatus.ES_DELETED :
					lock (rolesDomainNode) {
						rolesDomainNode.Nodes.RemoveByKey (roleName);
					}
					break;
			}
		}
		#endregion
		#region	// Обработка событий контекстных меню.
		/// <summary>
		/// Enables start or stop from the status stored in the node's object info. Example:
		/// ES_STOPPED enables both start items and disables both stop items; ES_RUNNING does the
		/// opposite. Any status not listed leaves the items as they were.
		/// </summary>
		private void objectContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			ConfiguratorInterface.IObjectInfo selInfo = (theTreeView.SelectedNode == null) ? null : theTreeView.SelectedNode.Tag as ConfiguratorInterface.IObjectInfo;
			if (selInfo == null) { e.Cancel = true; return; }
			garvito.ru.InfraServer.EStatus stat = selInfo.status;
			switch (stat) {
				case garvito.ru.InfraServer.EStatus.ES_RUNNING:
				case garvito.ru.InfraServer.EStatus.ES_DELETED:
					this.startMenuItem.Enabled = this.startWithDepItem.Enabled = false;
					this.stopMenuItem.Enabled = this.stopWithDepItem.Enabled = true;
				break;
				case garvito.ru.InfraServer.EStatus.ES_CREATED:
				case garvito.ru.InfraServer.EStatus.ES_STOPPED:
				case garvito.ru.InfraServer.EStatus.ES_FAILED:
				case garvito.ru.InfraServer.EStatus.ES_CRASHED:
					this.startMenuItem.Enabled = this.startWithDepItem.Enabled = true;
					this.stopMenuItem.Enabled = this.stopWithDepItem.Enabled = false;
				break;
			}
		}

		private void userObjectContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			object treeNodeTag = treeRoles.SelectedNode.Tag;
		}

		/// <summary>
		/// Обработка события выбора узла Tree-структуры.
		/// </summary>
		/// <param name="sender"> Объект теребующий получения управления компонентом.
		/// </param>
		/// <param name="e"> Параметры события от дочернего компонента.
		/// </param>
		private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
			// Chooses the right-panel content by the node's Tag: object info shows the manager's
			// configurator, true (a started host) shows a host panel, and "domain" shows a name
			// panel. A stopped host's false Tag shows nothing. The panel was already cleared by
			// treeView_BeforSelect.
			System.Windows.Forms.TreeNode curSel = this.theTreeView.SelectedNode;

			if (curSel.Tag is ConfiguratorInterface.IObjectInfo) {
				try {
					this.configurator = manager.CreateConfiguratorControl(curSel.Name);
					this.splitContainer.Panel2.Controls.Add(configurator);
					configurator.Dock = System.Windows.Forms.DockStyle.Fill;
				}
				catch (Exception ex) {
					System.Windows.Forms.MessageBox.Show (this, "Could not create configurator for object '" + curSel.Text + "'",
						"Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					garvito.ngp.Common.Logging.Log.Error(ex);
				}
			}
			else if (curSel.Tag is bool && (bool) curSel.Tag) {
				HostViewPanel cntrl = new HostViewPanel (curSel.Name, manager);
				splitContainer.Panel2.Controls.Add (cntrl);
				cntrl.Dock = System.Windows.Forms.DockStyle.Fill;
			}
			else if (curSel.Tag is string && (string) curSel.Tag == "domain") {
				System.Windows.Forms.FlowLayoutPanel flowPanel = new System.Windows.Forms.FlowLayoutPanel();
				flowPanel.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;

				System.Windows.Forms.Label lblDomainName = new System.Windows.Forms.Label ();
				lblDomainName.Text = "Domain Name:";
				lblDomainName.AutoSize = true;
				lblDomainName.Anchor = System.Windows.Forms.AnchorStyles.Left;

				System.Windows.Forms.TextBox tbDomainName = new System.Windows.Forms.TextBox ();
				tbDomainName.Width = 200;
				tbDomainName.Text = DomainName;
				tbDomainName.Anchor = System.Windows.Forms.AnchorStyles.Left;

				System.Windows.Forms.Button btnRename = new System.Windows.Forms.Button ();
				btnRename.Text = "Rename";
				btnRename.AutoSize = true;
				btnRename.Click += delegate(object senderThis, EventArgs argsThis) {
					if ((tbDomainName.Text.Length > 0) && (tbDomainName.Text != DomainName)) {
						try {
							MessageBox.Show ("No more rename domain! Support it!");
							tbDomainName.Text = DomainName;
						}
						catch (Exception foo) {
							garvito.ngp.Common.Logging.Log.Error(foo);
						}
					}
				};
				btnRename.Anchor = System.Windows.Forms.AnchorStyles.Left;

				flowPanel.Controls.Add (lblDomainName);
				flowPanel.Controls.Add (tbDomainName);
				flowPanel.Controls.Add (btnRename);
				splitContainer.Panel2.Controls.Add (flowPanel);
				flowPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			}
		}

		/// <summary>
		/// Frees the previous configurator before the selection changes: first the manager's state,
		/// then the control, then the panel, so AfterSelect fills an empty panel.
		/// </summary>
		private void treeView_BeforSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e) {
			manager.DisposeConfigurator ();

			if (configurator != null && !configurator.IsDisposed)
				this.configurator.Dispose();
			while (this.splitContainer.Panel2.Controls.Count > 0)
				this.splitContainer.Panel2.Controls[0].Dispose();
			this.splitContainer.Panel2.Controls.Clear();
		}

		/// <summary>
		/// Object nodes get the manager's configurator and role nodes a role control; a failure to
		/// build the role control is only logged.
		/// </summary>
		private void treeUsers_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
			System.Windows.Forms.TreeNode curSel = this.treeRoles.SelectedNode;

			if (curSel.Tag is ConfiguratorInterface.IObjectInfo) {
				try {
					this.user_configurator = manager.CreateConfiguratorControl(curSel.Name);
					this.splitContainerUsers.Panel2.Controls.Add(user_configurator);
					user_configurator.Dock = System.Windows.Forms.DockStyle.Fill;
				}
				catch (Exception ex) {
					System.Windows.Forms.MessageBox.Show (this, "Could not create configurator for object '" + curSel.Text + "'",
						"Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					garvito.ngp.Common.Logging.Log.Error(ex);
				}
			}
			else if ((curSel.Tag as string) == "role") {
				try {
					this.user_configurator = new GuiClient.RoleControl(curSel.Name, manager);
					this.splitContainerUsers.Panel2.Controls.Add(user_configurator);
					user_configurator.Dock = System.Windows.Forms.DockStyle.Fill;
				}
				catch (Exception ex) {
					garvito.ngp.Common.Logging.Log.Error(ex);
				}
			}
		}

		/// <summary>
		/// The panel is not cleared here; disposing a control removes it from its parent's
		/// controls.
		/// </summary>
		private void treeUsers_BeforSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e) {
			if (this.user_configurator != null && !user_configurator.IsDisposed)
				this.user_configurator.Dispose ();
		}

		/// <summary>
		/// Функция устанавливает у выбранного объекта (Manual, Automatic, Disable).
		/// </summary>
		/// <param name="sender"> Объект, инициировавший событие <code>Click</code>
		/// </param>
		/// <param name="e"> Параметры события от ToolStripMenuItem
		/// </param>
		private void SetAutomaticStartup (System.Object sender, System.EventArgs e) {
			// Passes the selected node's Name, the uid, with the startup type as a string.
			System.Windows.Forms.TreeNode selectedNode = this.theTreeView.SelectedNode;
			this.manager.SetObjectStartupType (selectedNode.Name, "Automatic");
		}
		
		private void SetManualStartup
			(System.Object sender, System.EventArgs e) {
			System.Windows.Forms.TreeNode selectedNode = this.theTreeView.SelectedNode;
			this.manager.SetObjectStartupType (selectedNode.Name, "Manual");
		}

		/// <summary>
		/// Stops the object without dependants before marking it Disabled; if Stop throws, the
		/// startup type is not changed.
		/// </summary>
		private void SetDisabledStartup (System.Object sender, System.EventArgs e) {
			System.Windows.Forms.TreeNode selectedNode = this.theTreeView.SelectedNode;
			this.manager.ExecutionManager.Stop (selectedNode.Name, false);
			this.manager.SetObjectStartupType (selectedNode.Name, "Disabled");
		}

		/// <summary>
		/// Only the Delete key is handled, and it goes through the same confirmation as the menu.
		/// </summary>
		private void TreeView_KeyDown (System.Object sender, System.Windows.Forms.KeyEventArgs e) {
			System.Windows.Forms.Keys keyPressed = e.KeyCode;

			switch (keyPressed) {
				case System.Windows.Forms.Keys.Delete:
					System.Windows.Forms.TreeNode tn = this.theTreeView.SelectedNode;
					DeleteObject (tn);
					break;
			}
		}

		/// <summary>
		/// Функция удаляет выбранный объект.
		/// </summary>
		/// <param name="sender"> Объект, инициировавший событие <code>Click</code>
		/// </param>
		/// <param name="e"> Параметры события от ToolStripMenuItem
		/// </param>
		private void DeleteObject (System.Object sender, System.EventArgs e) {
			// Menu entry point; works on the selected hosts-tree node.
			System.Windows.Forms.TreeNode tn = this.theTreeView.SelectedNode;
			DeleteObject (tn);
		}

		/// <summary>
		/// Only object nodes can be deleted; hosts and domains fail the Tag test and nothing
		/// happens.
		/// </summary>
		private void DeleteObject (System.Windows.Forms.TreeNode tn) {
			if (tn.Tag is ConfiguratorInterface.IObjectInfo
				&& System.Windows.Forms.MessageBox.Show 
				(this, "Object '" + tn.Text + "' would be deleted", 
				"Warning", 
				System.Windows.Forms.MessageBoxButtons.OKCancel, 
				System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.OK) {
				try {
					// Так как дерево заполняется по мере генерации событий от менеджера конфигурации, то
					// нам не надо делать обратный вызов...
					manager.DeleteObject (tn.Name);
				}
				catch (Exception ex) {
					garvito.ngp.Common.Logging.Log.Error(ex);
					System.Windows.Forms.MessageBox.Show 
						(this, 
						"Could not delete object '" + tn.Text + "'", 
						"Error", 
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Menu entry point; works on the selected roles-tree node.
		/// </summary>
		private void DeleteRole (System.Object sender, System.EventArgs e) {
			System.Windows.Forms.TreeNode tn = this.treeRoles.SelectedNode;
			DeleteRole(tn);
		}

		/// <summary>
		/// The node is removed right after the manager call succeeds, so the later deletion event
		/// finds no node to remove.
		/// </summary>
		private void DeleteRole (System.Windows.Forms.TreeNode tn) {
			if ((tn.Tag as string) == "role" 
				&& System.Windows.Forms.MessageBox.Show 
				(this, "Role '" + tn.Text + "' would be deleted", 
				"Warning", 
				System.Windows.Forms.MessageBoxButtons.OKCancel,
				System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.OK) {
				try {
					manager.DeleteRole (tn.Name);
					RemoveRoleNode (tn);
				}
				catch (Exception ex) {
					garvito.ngp.Common.Logging.Log.Error(ex);
					System.Windows.Forms.MessageBox.Show 
						(this, 
							"Could not delete role '" + tn.Text + "'",
							"Error",
							System.Windows.Forms.MessageBoxButtons.OK,
							System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Unlike system objects, the node is removed at once when the manager call succeeds.
		/// </summary>
		private void DeleteUserObject (System.Windows.Forms.TreeNode tn) {
			if (tn.Tag is ConfiguratorInterface.IObjectInfo
				&& System.Windows.Forms.MessageBox.Show (this, "Object '" + tn.Text + "' would be deleted",
				"Warning", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.OK) {
				try {
					manager.DeleteObject (tn.Name);
					RemoveUserObjectNode (tn);
				}
				catch (Exception ex) {
					garvito.ngp.Common.Logging.Log.Error(ex);
					System.Windows.Forms.MessageBox.Show 
						(this, 
							"Could not delete role '" + tn.Text + "'",
							"Error",
							System.Windows.Forms.MessageBoxButtons.OK,
							System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Delete removes a role or a user object, chosen by the node's Tag; the roles root matches
		/// neither and is left alone.
		/// </summary>
		private void treeUsers_KeyDown (System.Object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode == System.Windows.Forms.Keys.Delete) {
				System.Windows.Forms.TreeNode tn = this.treeRoles.SelectedNode;
				if ((tn.Tag as string) == "role") {
					DeleteRole (tn);
				}
				else if (tn.Tag is ConfiguratorInterface.IObjectInfo) {
					DeleteUserObject (tn);
				}
			}
		}

		/// <summary>
		/// The node is added under treeRoles.Nodes[0], the roles root set by UpdateRoles; a later
		/// role-created event finds the name and adds nothing.
		/// </summary>
		private void CreateRole (System.Object sender, System.EventArgs e) {
			CreateRoleDialog dlg = new CreateRoleDialog (splitContainerUsers.Panel2.PointToScreen( new System.Drawing.Point(0, 0)));

			if (dlg.ShowDialog (this) == System.Windows.Forms.DialogResult.OK) {
				try {
					manager.CreateRole (dlg.RoleName);
					System.Windows.Forms.TreeNode roleNode = CreateRoleNode(dlg.RoleName);
					this.treeRoles.Nodes[0].Nodes.Add (roleNode);
					this.treeRoles.SelectedNode = roleNode;
				}
				catch (Exception ex) {
					garvito.ngp.Common.Logging.Log.Error(ex);
					System.Windows.Forms.MessageBox.Show 
						(this, 
							"Could not create role '" + dlg.RoleName + "'",
							"Error",
							System.Windows.Forms.MessageBoxButtons.OK,
							System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}

		private void DeleteUserObject (System.Object sender, System.EventArgs e) {
			System.Windows.Forms.TreeNode tn = this.treeRoles.SelectedNode;
			DeleteUserObject (tn);
		}

		/// <summary>
		/// CheckOnClick flips Checked before Click is raised, so Checked is already the new state:
		/// checked sets Disabled, unchecked sets Automatic.
		/// </summary>
		private void DisableUserObject (System.Object sender, System.EventArgs e) {
			System.Windows.Forms.ToolStripMenuItem disableItem = sender as System.Windows.Forms.ToolStripMenuItem;
			System.Windows.Forms.TreeNode tn = this.treeRoles.SelectedNode;
			if (disableItem.Checked == true) {
				manager.SetObjectStartupType (tn.Name, "Disabled");
			}
			else {
				manager.SetObjectStartupType (tn.Name, "Automatic");
			}
		}
		#endregion
		#region Auto-generated code of form components
		/// <summary>
		/// Closing is never cancelled.
		/// </summary>
		private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
			e.Cancel = false;
		}
		
		/// <summary>
		/// Start without dependencies; the next handler passes true to include them.
		/// </summary>
		private void startMenuItem_Click(object sender, System.EventArgs e) {
			StartService (false);
		}

		private void startWithDepItem_Click(object sender, System.EventArgs e) {
			StartService (true);
		}

		/// <summary>
		/// Stop without dependants; the next handler passes true to include them.
		/// </summary>
		private void stopMenuItem_Click(object sender, System.EventArgs e) {
			StopService (false);
		}

		private void stopWithDepItem_Click(object sender, System.EventArgs e) {
			StopService (true);
		}

		/// <summary>
		/// Clones the selected object: its uid is parsed, the service with the same type is looked
		/// up among the host's packages, the dialog asks for a new ID, and the manager creates a
		/// configuration named by the uid with the ID replaced, passing the source uid as the
		/// second argument.
		/// </summary>
		private void cloneToolStripMenuItem_Click(object sender, System.EventArgs e) {
			System.Windows.Forms.TreeNode curSel = this.theTreeView.SelectedNode;
			garvito.ngp.Common.ObjectName objectName = garvito.ngp.Common.ObjectName.Parse (curSel.Name);

			garvito.ru.InfraServer.DictionaryBase_package.ServiceInfo? service = null;
			garvito.ru.InfraServer.DictionaryBase_package.PackageInfo [] packages = manager.GetPackagesForHost (objectName.ObjectParent);
			// The inner break leaves only the inner loop, so when several packages list the same
			// type, the last one wins.
			for (int i = 0; i < packages.Length; i++) {
				garvito.ru.InfraServer.DictionaryBase_package.ServiceInfo [] services = packages [i].theServices;
				foreach (garvito.ru.InfraServer.DictionaryBase_package.ServiceInfo t_service in services) {
					if (t_service.sId == objectName.ObjectType) {
						service = t_service;
						break;
					}
				}
			}
			// No matching service means the type is not offered on this host, and the clone is
			// dropped.
			if (service == null) return;
			garvito.ngp.Common.FriendlyNameFormatter formatter = new garvito.ngp.Common.FriendlyNameFormatter();
			formatter.HostName = manager.Node;
			formatter.DomainName = manager.GetDomain ();
			formatter.ObjectParent = objectName.ObjectParent;
			formatter.ObjectType = objectName.ObjectType;
			formatter.AccessPointId = "[can't use]";
			formatter.ObjectHumanReadableName = service.Value.sHumanReadableName;

			CreateObjectDialog dlg = new CreateObjectDialog(splitContainer.Panel2.PointToScreen( new System.Drawing.Point(0, 0)), formatter);
			dlg.Text = service.Value.sHumanReadableName;
			dlg.FriendlyNameShort = formatter.GetDefault (true);
			dlg.FriendlyNameLong = formatter.GetDefault (false);

			if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
				garvito.ngp.Common.ObjectName newName = objectName.ReplaceObjectId (dlg.ID);

				ConfiguratorInterface.IObjectInfo obj = 
					manager.CreateNewConfiguration(newName.ToString(), curSel.Name, dlg.StartupType, dlg.FriendlyNameShort, dlg.FriendlyNameLong);
				if (obj == null) return;

				// Same insertion rule as creation: the node is added only if no event has added it
				// yet, and it is then selected.
				lock (_lockHostsTree) {
					System.Windows.Forms.TreeNode hostNode = FindHostNode (objectName.ObjectParent);
					if (hostNode != null) {
						System.Windows.Forms.TreeNode[] matchedNodes = hostNode.Nodes.Find (obj.uid, false);
						if (matchedNodes.Length == 0) {
							System.Windows.Forms.TreeNode objNode = CreateObjectNode(obj);
							hostNode.Nodes.Add(objNode);

							this.theTreeView.SelectedNode = objNode;
						}
						else {
							this.theTreeView.SelectedNode = matchedNodes[0];
						}
					}
				}
			}
		}

		/// <summary>
		/// Освобождение занятых ресурсов.
		/// </summary>
		/// <param name="disposing">true, если управляемый ресурс должен быть освобожден,
		/// иначе false.
		/// </param>
		protected override void Dispose(bool disposing) {
			// The components container owns the designer menus and every menu created at run time
			// with it, so all of them are disposed here.
			if( disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Owner of the context menus, including the domain menu created at run time.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Shared by all system object nodes; its Opening handler reads the selected node's status.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip objectContextMenu;
		private System.Windows.Forms.ToolStripMenuItem startMenuItem;
		private System.Windows.Forms.ToolStripMenuItem stopMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
		private System.Windows.Forms.ToolStripMenuItem deleteMenuItem;
		/// <summary>
		/// Attached to the roles root by UpdateRoles; holds only Create Role.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip roleDomainContextMenu;
		private System.Windows.Forms.ToolStripMenuItem addRoleItem;
		private System.Windows.Forms.ToolStripMenuItem deleteUserObjectMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		/// <summary>
		/// Shared by all user object nodes in the roles tree.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip usrObjectContextMenu;
		private System.Windows.Forms.ToolStripMenuItem disabledUserObjectMenuItem;
		private System.Windows.Forms.ToolStripMenuItem startWithDepItem;
		private System.Windows.Forms.ToolStripMenuItem stopWithDepItem;
		private System.Windows.Forms.ToolStripMenuItem cloneToolStripMenuItem;
		private System.Windows.Forms.TabPage tabUser;
		private System.Windows.Forms.SplitContainer splitContainerUsers;
		/// <summary>
		/// Tree with a single root for the current domain, whose children are roles and their
		/// objects.
		/// </summary>
		private System.Windows.Forms.TreeView treeRoles;
		private System.Windows.Forms.TabPage tabSystem;
		private System.Windows.Forms.SplitContainer splitContainer;
		/// <summary>
		/// Tree whose roots are domain branches, holding host nodes, which hold object nodes.
		/// </summary>
		private System.Windows.Forms.TreeView theTreeView;
		private System.Windows.Forms.TabControl tabMain;
		private System.Windows.Forms.StatusStrip statusStrip1;
		/// <summary>
		/// Shows the progress of start and stop and the end of initialization.
		/// </summary>
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
		private System.Windows.Forms.Panel panel1;

		/// <summary>
		/// Начальная загрузка формы.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.objectContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.startMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startWithDepItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopWithDepItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cloneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.roleDomainContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addRoleItem = new System.Windows.Forms.ToolStripMenuItem();
			this.usrObjectContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.deleteUserObjectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.disabledUserObjectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tabUser = new System.Windows.Forms.TabPage();
			this.splitContainerUsers = new System.Windows.Forms.SplitContainer();
			this.treeRoles = new System.Windows.Forms.TreeView();
			this.tabSystem = new System.Windows.Forms.TabPage();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.theTreeView = new System.Windows.Forms.TreeView();
			this.tabMain = new System.Windows.Forms.TabControl();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.panel1 = new System.Windows.Forms.Panel();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.objectContextMenu.SuspendLayout();
			this.roleDomainContextMenu.SuspendLayout();
			this.usrObjectContextMenu.SuspendLayout();
			this.tabUser.SuspendLayout();
			this.splitContainerUsers.Panel1.SuspendLayout();
			this.splitContainerUsers.SuspendLayout();
			this.tabSystem.SuspendLayout();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.tabMain.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// objectContextMenu
			// 
			this.objectContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startMenuItem,
            this.startWithDepItem,
            this.stopMenuItem,
            this.stopWithDepItem,
            this.toolStripSeparator,
            this.deleteMenuItem,
            this.cloneToolStripMenuItem});
			this.objectContextMenu.Name = "objectContextMenu";
			this.objectContextMenu.Size = new System.Drawing.Size(201, 142);
			this.objectContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.objectContextMenu_Opening);
			// 
			// startMenuItem
			// 
			this.startMenuItem.Image = global::ManagementConsole.Properties.Resources.START;
			this.startMenuItem.Name = "startMenuItem";
			this.startMenuItem.Size = new System.Drawing.Size(200, 22);
			this.startMenuItem.Text = "&Start";
			this.startMenuItem.Click += new System.EventHandler(this.startMenuItem_Click);
			// 
			// startWithDepItem
			// 
			this.startWithDepItem.Image = global::ManagementConsole.Properties.Resources.START_WITH_DEPS;
			this.startWithDepItem.Name = "startWithDepItem";
			this.startWithDepItem.Size = new System.Drawing.Size(200, 22);
			this.startWithDepItem.Text = "Start with dependencies";
			this.startWithDepItem.Click += new System.EventHandler(this.startWithDepItem_Click);
			// 
			// stopMenuItem
			// 
			this.stopMenuItem.Image = global::ManagementConsole.Properties.Resources.STOP;
			this.stopMenuItem.Name = "stopMenuItem";
			this.stopMenuItem.Size = new System.Drawing.Size(200, 22);
			this.stopMenuItem.Text = "S&top";
			this.stopMenuItem.Click += new System.EventHandler(this.stopMenuItem_Click);
			// 
			// stopWithDepItem
			// 
			this.stopWithDepItem.Image = global::ManagementConsole.Properties.Resources.STOP_WITH_DEPS;
			this.stopWithDepItem.Name = "stopWithDepItem";
			this.stopWithDepItem.Size = new System.Drawing.Size(200, 22);
			this.stopWithDepItem.Text = "Stop with dependants";
			this.stopWithDepItem.Click += new System.EventHandler(this.stopWithDepItem_Click);
			// 
			// toolStripSeparator
			// 
			this.toolStripSeparator.Name = "toolStripSeparator";
			this.toolStripSeparator.Size = new System.Drawing.Size(197, 6);
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Image = global::ManagementConsole.Properties.Resources.DELETE;
			this.deleteMenuItem.Name = "deleteMenuItem";
			this.deleteMenuItem.Size = new System.Drawing.Size(200, 22);
			this.deleteMenuItem.Text = "&Delete";
			this.deleteMenuItem.Click += new System.EventHandler(this.DeleteObject);
			// 
			// cloneToolStripMenuItem
			// 
			this.cloneToolStripMenuItem.Name = "cloneToolStripMenuItem";
			this.cloneToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
			this.cloneToolStripMenuItem.Text = "&Clone";
			this.cloneToolStripMenuItem.Click += new System.EventHandler(this.cloneToolStripMenuItem_Click);
			// 
			// roleDomainContextMenu
			// 
			this.roleDomainContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addRoleItem});
			this.roleDomainContextMenu.Name = "roleDomainContextMenu";
			this.roleDomainContextMenu.Size = new System.Drawing.Size(135, 26);
			// 
			// addRoleItem
			// 
			this.addRoleItem.Name = "addRoleItem";
			this.addRoleItem.Size = new System.Drawing.Size(134, 22);
			this.addRoleItem.Text = "Create Role";
			this.addRoleItem.Click += new System.EventHandler(this.CreateRole);
			// 
			// usrObjectContextMenu
			// 
			this.usrObjectContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteUserObjectMenuItem,
            this.toolStripSeparator1,
            this.disabledUserObjectMenuItem});
			this.usrObjectContextMenu.Name = "usrObjectContextMenu";
			this.usrObjectContextMenu.Size = new System.Drawing.Size(120, 54);
			this.usrObjectContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.userObjectContextMenu_Opening);
			// 
			// deleteUserObjectMenuItem
			// 
			this.deleteUserObjectMenuItem.Image = global::ManagementConsole.Properties.Resources.DELETE;
			this.deleteUserObjectMenuItem.Name = "deleteUserObjectMenuItem";
			this.deleteUserObjectMenuItem.Size = new System.Drawing.Size(119, 22);
			this.deleteUserObjectMenuItem.Text = "Delete";
			this.deleteUserObjectMenuItem.Click += new System.EventHandler(this.DeleteUserObject);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(116, 6);
			// 
			// disabledUserObjectMenuItem
			// 
			this.disabledUserObjectMenuItem.CheckOnClick = true;
			this.disabledUserObjectMenuItem.Name = "disabledUserObjectMenuItem";
			this.disabledUserObjectMenuItem.Size = new System.Drawing.Size(119, 22);
			this.disabledUserObjectMenuItem.Text = "Disabled";
			this.disabledUserObjectMenuItem.Click += new System.EventHandler(this.DisableUserObject);
			// 
			// tabUser
			// 
			this.tabUser.Controls.Add(this.splitContainerUsers);
			this.tabUser.Location = new System.Drawing.Point(4, 22);
			this.tabUser.Name = "tabUser";
			this.tabUser.Padding = new System.Windows.Forms.Padding(3);
			this.tabUser.Size = new System.Drawing.Size(784, 547);
			this.tabUser.TabIndex = 1;
			this.tabUser.Text = "Roles";
			this.tabUser.UseVisualStyleBackColor = true;
			// 
			// splitContainerUsers
			// 
			this.splitContainerUsers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerUsers.Location = new System.Drawing.Point(3, 3);
			this.splitContainerUsers.Name = "splitContainerUsers";
			// 
			// splitContainerUsers.Panel1
			// 
			this.splitContainerUsers.Panel1.Controls.Add(this.treeRoles);
			this.splitContainerUsers.Size = new System.Drawing.Size(778, 541);
			this.splitContainerUsers.SplitterDistance = 247;
			this.splitContainerUsers.TabIndex = 0;
			// 
			// treeRoles
			// 
			this.treeRoles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeRoles.Location = new System.Drawing.Point(0, 0);
			this.treeRoles.Name = "treeRoles";
			this.treeRoles.Size = new System.Drawing.Size(247, 541);
			this.treeRoles.TabIndex = 0;
			this.treeRoles.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeUsers_AfterSelect);
			this.treeRoles.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeUsers_BeforSelect);
			this.treeRoles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeUsers_KeyDown);
			// 
			// tabSystem
			// 
			this.tabSystem.Controls.Add(this.splitContainer);
			this.tabSystem.Location = new System.Drawing.Point(4, 22);
			this.tabSystem.Name = "tabSystem";
			this.tabSystem.Padding = new System.Windows.Forms.Padding(3);
			this.tabSystem.Size = new System.Drawing.Size(784, 525);
			this.tabSystem.TabIndex = 0;
			this.tabSystem.Text = "System";
			this.tabSystem.UseVisualStyleBackColor = true;
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(3, 3);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.theTreeView);
			this.splitContainer.Panel2.AutoScroll = true;
			this.splitContainer.Size = new System.Drawing.Size(778, 519);
			this.splitContainer.SplitterDistance = 247;
			this.splitContainer.TabIndex = 1;
			// 
			// theTreeView
			// 
			this.theTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.theTreeView.HideSelection = false;
			this.theTreeView.Location = new System.Drawing.Point(0, 0);
			this.theTreeView.Name = "theTreeView";
			this.theTreeView.ShowNodeToolTips = true;
			this.theTreeView.Size = new System.Drawing.Size(247, 519);
			this.theTreeView.TabIndex = 0;
			this.theTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			this.theTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforSelect);
			this.theTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TreeView_KeyDown);
			// 
			// tabMain
			// 
			this.tabMain.Controls.Add(this.tabSystem);
			this.tabMain.Controls.Add(this.tabUser);
			this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabMain.Location = new System.Drawing.Point(0, 0);
			this.tabMain.Name = "tabMain";
			this.tabMain.SelectedIndex = 0;
			this.tabMain.Size = new System.Drawing.Size(792, 551);
			this.tabMain.TabIndex = 2;
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
			this.statusStrip1.Location = new System.Drawing.Point(0, 551);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(792, 22);
			this.statusStrip1.TabIndex = 3;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tabMain);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(792, 551);
			this.panel1.TabIndex = 4;
			// 
			// toolStripStatusLabel
			// 
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			this.toolStripStatusLabel.Size = new System.Drawing.Size(48, 17);
			this.toolStripStatusLabel.Text = "READY?";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 573);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusStrip1);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Management Console";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.objectContextMenu.ResumeLayout(false);
			this.roleDomainContextMenu.ResumeLayout(false);
			this.usrObjectContextMenu.ResumeLayout(false);
			this.tabUser.ResumeLayout(false);
			this.splitContainerUsers.Panel1.ResumeLayout(false);
			this.splitContainerUsers.ResumeLayout(false);
			this.tabSystem.ResumeLayout(false);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.tabMain.ResumeLayout(false);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion
	}


	/// <summary>
	/// Modal dialog that asks for one host name; AddHostByName reads HostName after anything but
	/// Cancel.
	/// </summary>
	class HostNameDialog : Form
	{
		private TextBox hostName;

		/// <summary>
		/// Returns the text as typed, possibly empty; AddHost ignores an empty name.
		/// </summary>
		public string HostName {
			get {
				return hostName.Text;
			}
		}

		/// <summary>
		/// The OK button closes the dialog with OK and is the accept button, so Enter confirms. The
		/// Cancel button closes with Cancel. The controls are stacked top-down in the order added.
		/// </summary>
		public HostNameDialog()
		{
			Label label = new Label();
			label.Text="Please, enter host name:";
			
			hostName = new TextBox();
			
			Button btnOk = new Button ();
 			btnOk.DialogResult = DialogResult.OK;
 			btnOk.Visible = true;
 			btnOk.Text = "Ok";
 			this.AcceptButton = btnOk;

			Button btnCancel = new Button ();
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Visible = true;
			btnCancel.Text = "Cancel";

			FlowLayoutPanel panel = new FlowLayoutPanel();
			panel.Dock = DockStyle.Fill;
			panel.FlowDirection = FlowDirection.TopDown;
			panel.Controls.Add (label);
			panel.Controls.Add (hostName);
			panel.Controls.Add (btnOk);
			panel.Controls.Add (btnCancel);
			
			this.Controls.Add(panel);

			// Fixed size large enough for the four stacked controls.
			this.Width = 350;
			this.Height = 150;
		}
	}
}
