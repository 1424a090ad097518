using System;
using System.Windows.Forms;
using ConfiguratorInterface;
using garvito.ngp.Common.Logging;

namespace GuiClient
{
    /// <summary>
    /// The console's right panel for a role (Roles tab): the role's name and the objects its
    /// configuration repository holds (ManagerImpl.FindObjectsForRole), one a line.
    /// </summary>
    public class RoleControl : UserControl
    {
        public RoleControl(string roleName, ManagerImpl manager)
        {
            var objects = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
            objects.Columns.Add("Object", 250);
            objects.Columns.Add("Name", 250);
            var title = new Label { Text = "Role: " + roleName, Dock = DockStyle.Top, Height = 24 };

            try
            {
                foreach (IObjectInfo info in manager.FindObjectsForRole(roleName))
                {
                    objects.Items.Add(new ListViewItem(new[] { info.name, info.uid }));
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            Controls.Add(objects);
            Controls.Add(title);
        }
    }
}
