/*
 * A WinForms combo box that lists the nodes reported by a NodeDetector, showing either one entry
 * per node or one entry per domain. The detector's callback is moved onto the UI thread and
 * updates a map from domain to live node names. It then adds or removes list entries through
 * AddIndicator and RemoveIndicator, which use FindIndicator to locate entries for the current
 * mode. Changing SelectionMode rebuilds the list and carries the selection across, mapping a node
 * to its domain or a domain to a random node. In domain mode the random pick is cached, so
 * SelectedNode keeps returning the same node until that node dies or a different domain is read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GuiClient;

namespace ManagementConsole
{
   /// <summary>
   /// A node selector combo box offer 2 selection mode
   ///  - Node : the node is selected from the list and when a domain is selected a random node is selection from the list
   ///  - Domain : the domain is selected from the domain list and the node is selected randomly when called using SelectedNode property
   /// </summary>
   public class NodeSelectorComboBox : ComboBox
   {
      public enum ESelectionMode
      {
         E_NONE,        //undefined
         E_BY_NODE,     //selecttion by node mode
         E_BY_DOMAIN    //selection by domain
      }

      //selection by
      private ESelectionMode              m_selectionMode   = ESelectionMode.E_BY_NODE;
      /// <summary>
      /// Maps each domain name to the names of its live nodes. A domain key is never removed, so
      /// its list can be empty once all of its nodes have died.
      /// </summary>
      private Dictionary<string, List<string>> m_nodes       = new Dictionary<string, List<string>>();
      /// <summary>
      /// Together with m_nodeSelected this caches the last random pick made by
      /// SelectNodeFromDomain. A null value means there is no cached pick.
      /// </summary>
      private string                      m_domainSelected  = null;
      private string                      m_nodeSelected    = null;
      private NodeDetector                m_nodeDetector;

      /// <summary>
      /// Guards Items in FindIndicator, AddIndicator and RemoveIndicator. Monitor locks are
      /// reentrant, so AddIndicator can hold this lock while calling FindIndicator.
      /// </summary>
      private object m_lockThis = new object();

      public NodeSelectorComboBox()
      {
         // The detector reports node changes through OnNodeEvent and is disposed in Dispose(bool).
         m_nodeDetector          = new NodeDetector(OnNodeEvent);
         DrawItem               += new DrawItemEventHandler(DrawItemHandler);
         TextUpdate             += new EventHandler(SelectorTextUpdate);
         // Owner drawing is required, otherwise DrawItemHandler is never called.
         DrawMode                = DrawMode.OwnerDrawFixed;
      }

      public ESelectionMode SelectionMode
      {
         get { return m_selectionMode; }
         set
         {
            // Returning early skips rebuilding the list when the mode is unchanged.
            if (m_selectionMode == value)
               return;

            m_selectionMode = value;
            switch (value)
            {
               case ESelectionMode.E_BY_NODE:
               {
                  // Text still holds a domain name from domain mode at this point, so the node is
                  // resolved from it before the style and items change.
                  string selectedNode = SelectNodeFromDomain(Text);                
                  DropDownStyle = ComboBoxStyle.DropDown;
                  Text = selectedNode;
                  RenewIndication();
               }  break;
               case ESelectionMode.E_BY_DOMAIN:
               {
                  // Text holds a node name here. If that node is in no domain, the result is ""
                  // and no item matches, so nothing is selected.
                  string selectedDomainName = SelectDomainFromNode(Text);
                  DropDownStyle = ComboBoxStyle.DropDownList;
                  RenewIndication();
                  // After RenewIndication in domain mode every item is a DomainIndicator, so this
                  // loop's cast holds.
                  foreach (DomainIndicator itemt in Items)
                  {
                     if (itemt.DomainName == selectedDomainName)
                     {
                        SelectedItem = itemt;
                        break;
                     }
                  }
               }  break;
            }
         }
      }

      /// <summary>
      /// SelectedNode
      ///    - Property value: if mode is set to E_BY_NODE the selected node is the selected node in the combo box 
      ///                      in mode E_BY_DOMAIN the property return the randomly selected node,
      ///                      otherwise an empty string.
      ///    
      ///    - Set property: The selected node is set by seting the property.
      /// </summary>
      public string SelectedNode
      {
         get 
         {
            switch (m_selectionMode)
            {
               case ESelectionMode.E_BY_NODE:
                  return Text;
               case ESelectionMode.E_BY_DOMAIN:
                  // Each read goes through the cache, so repeated reads return the same node until
                  // the cache is cleared.
                  return SelectNodeFromDomain(Text);
            }
            // Reached only in E_NONE.
            return "";
         }
         set 
         {
            switch (m_selectionMode)
            {
               case ESelectionMode.E_BY_NODE:
                  Text = value;
                  break;
               case ESelectionMode.E_BY_DOMAIN:
                  // Text shows the node's domain, and the cache is primed with the given node. For
                  // example, setting "N1" when N1 is in domain D shows "D", and a later get
                  // returns "N1" rather than a random node of D.
                  Text = SelectDomainFromNode(value);
                  m_domainSelected = SelectDomainFromNode(value);
                  m_nodeSelected = value;
                  break;
            }
         }
      }

      /// <summary>
      /// Looks the node up in the detector's table and returns null when it is unknown.
      /// </summary>
      public NodeDetector.Node GetNodeProperties(string node)
      {
         NodeDetector.Node nodeProp;
         if (!m_nodeDetector.Nodes.TryGetValue(node, out nodeProp))
            return null;

         return nodeProp;
      }

      #region overrides

      override public int SelectedIndex
      {
         // With an empty list the getter reports -1 and the setter is ignored.
         get { return  Items.Count > 0 ? base.SelectedIndex : -1; }
         set { if (Items.Count > 0) base.SelectedIndex = value; }
      }
      #endregion

      #region private APIs
      /// <summary>
      /// In domain mode, a dead node only removes its domain entry once the domain has no live
      /// nodes left. For example, if D has nodes A and B and B dies, the count is 1, so
      /// AddIndicator(D, B) finds the existing D entry and changes nothing. When A dies later, the
      /// count is 0 and D is removed. In node mode, a dead node's entry is always removed.
      /// </summary>
      private void OnNodeEvent(NodeDetector.Node node, bool dead)
      {
         // The detector may call from another thread. Invoke re-enters this method synchronously
         // on the UI thread.
         if (this.InvokeRequired)
         {
            this.Invoke(new NodeDetector.NodeEventHandler(OnNodeEvent), new object[] { node, dead });
            return;
         }

         // update node list
         lock (m_nodes)
         {
            if (!m_nodes.ContainsKey(node.Domain))
            {
               m_nodes.Add(node.Domain, new List<string>());
            }

            // Removing before adding keeps a node that is reported alive twice from being listed
            // twice. A dead report only removes it.
            m_nodes[node.Domain].Remove(node.Name);
            if (!dead)
               m_nodes[node.Domain].Add(node.Name);
         }

         // When the cached random node dies, the cache is dropped so the next SelectedNode read
         // picks another node.
         if (dead && node.Domain == m_domainSelected && node.Name == m_nodeSelected)
            m_domainSelected = null;

         //update ui
         if (dead && (m_selectionMode != ESelectionMode.E_BY_DOMAIN || m_nodes[node.Domain].Count == 0))
            RemoveIndicator(node.Domain, node.Name);
         else
            AddIndicator(node.Domain, node.Name);
      }

      /// <summary>
      /// Update list according to the new selection mode
      /// </summary>
      private void RenewIndication()
      {
         // The list is rebuilt from m_nodes, so entries from the previous mode are discarded.
         Items.Clear();

         foreach (string domain in m_nodes.Keys)
         {
            switch (m_selectionMode)
            {
               case ESelectionMode.E_BY_NODE:
               {
                  foreach (string node in m_nodes[domain])
                     AddIndicator(domain, node);
               }  break;
               case ESelectionMode.E_BY_DOMAIN:
               {
                  // Domain entries ignore the node name, so an empty one is passed.
                  AddIndicator(domain, "");
               }  break;
               default:
               {
                  // In E_NONE the list is left empty.
                  garvito.ngp.Common.Logging.Log.Warn("Selection mode not supported: ", m_selectionMode.ToString());
                  return;
               }
            }
         }
      }
      //-----------------------------------------------------------------------------

      /// <summary>
      /// Find indicator based on selection mode.
      /// If not found insertion index will point at the start of the items list
      /// </summary>
      /// <returns>true if indicator found, false otherwise</returns>
      private bool FindIndicator(string domainName, string node, ref int insertionIndex)
      {
         insertionIndex = -1;

         lock (m_lockThis)
         {
            // This is a linear scan. Items of the other indicator type fail the as-cast and are
            // skipped.
            for (int i = 0; i < Items.Count; ++i)
            {
               switch (m_selectionMode)
               {
                  case ESelectionMode.E_BY_NODE:
                  {
                     NodeIndicator nodeIndicator = Items[i] as NodeIndicator;
                     if (nodeIndicator != null && domainName == nodeIndicator.DomainName && node == nodeIndicator.NodeName)
                     {
                        insertionIndex = i;
                        return true;
                     }
                  }  break;
                  case ESelectionMode.E_BY_DOMAIN:
                  {
                     DomainIndicator domainIndicator = Items[i] as DomainIndicator;
                     if (domainIndicator != null && domainName == domainIndicator.DomainName )
                     {
                        insertionIndex = i;
                        return true;
                     }
                  }  break;
               }
            }
         }
         // When nothing is found, insertionIndex goes from -1 to 0, so new entries are inserted at
         // the top of the list.
         insertionIndex = insertionIndex + 1;
         return false;
      }
      //-----------------------------------------------------------------------------
      private void AddIndicator(string domainName, string nodeName)
      {
         int i = -1;
         lock (m_lockThis)
         {
            if (!FindIndicator(domainName, nodeName, ref i))
            {
               object indicator = null;
               switch (m_selectionMode)
               {
                  case ESelectionMode.E_BY_NODE:
                     indicator = new NodeIndicator(domainName, nodeName);
                     break;
                  case ESelectionMode.E_BY_DOMAIN:
                     indicator = new DomainIndicator(domainName);
                     break;
               }

               // Entries are not sorted. The newest one appears first.
               Items.Insert(i, indicator);
            }
         }
      }
      //-----------------------------------------------------------------------------
      private void RemoveIndicator(string domainName, string nodeName)
      {
         int i = -1;
         lock (m_lockThis)
         {
            if (FindIndicator(domainName, nodeName, ref i))
            {
               Items.RemoveAt(i);
            }
         }
      }
      //-----------------------------------------------------------------------------

      /// <summary>
      /// In charge of displaying the combobox list different then the text area:
      ///    Text Area                       List
      ///    ---------                       -----
      /// - Node                            MySel   <DomainName>
      /// - Domain                          MyDom
      /// </summary>
      private void DrawItemHandler(object sender, DrawItemEventArgs e)
      {
         // The index is -1 when there is no item to draw.
         if (-1 == e.Index)
            return;
         object item = Items[e.Index];
         e.DrawBackground();
         switch (m_selectionMode)
         {
            case ESelectionMode.E_BY_NODE:
            {
               NodeIndicator nodeIndicator = item as NodeIndicator;
               if (nodeIndicator == null)
                  return;

               string domainStr = "<" + nodeIndicator.DomainName + ">";
               Size strSize = TextRenderer.MeasureText(domainStr, e.Font);
               Rectangle domainRc = new Rectangle();
               domainRc = e.Bounds;
               // Right-aligns the gray domain label. For example, with bounds 200 wide and a label
               // 60 wide, X becomes 140.
               domainRc.X = domainRc.Width - strSize.Width;

               using (SolidBrush foreBrush = new SolidBrush(e.ForeColor))
                  e.Graphics.DrawString(item.ToString(), e.Font, foreBrush, e.Bounds);
               e.Graphics.DrawString(domainStr, e.Font, Brushes.Gray, domainRc);
            } break;
            case ESelectionMode.E_BY_DOMAIN:
            {
               // In domain mode the domain name is shown in angle brackets.
               string str = "<" + item.ToString() + ">";
               using (SolidBrush foreBrush = new SolidBrush(e.ForeColor))
                  e.Graphics.DrawString(str, e.Font, foreBrush, e.Bounds);
            } break;
         }
         e.DrawFocusRectangle();
      }
      //-----------------------------------------------------------------------------

      /// <summary>
      /// Reutrns a random node from the domain speicfied
      /// </summary>
      /// <param name="domainName"></param>
      /// <returns></returns>
      private string SelectNodeFromDomain(string domainName)
      {
         // A cache hit returns the earlier pick, which keeps SelectedNode stable across reads.
         if (m_domainSelected != null && m_domainSelected == domainName)
            return m_nodeSelected;

         // Returns "" for an unknown domain or a domain without live nodes, and leaves the cache
         // untouched.
         if (!m_nodes.ContainsKey(domainName))
            return "";

         List<string> nodeList = m_nodes[domainName];
         if (nodeList.Count == 0)
            return "";
         Random r = new Random();
         m_domainSelected = domainName;
         // Next(count) yields 0 to count-1. With 3 nodes, the index is 0, 1 or 2.
         m_nodeSelected = nodeList[r.Next(nodeList.Count)];
         return m_nodeSelected;
      }
      //-----------------------------------------------------------------------------

      /// <summary>
      /// Find the node in all the domains and return it's domain, if the node wans't found 
      /// it will return an empty string
      /// </summary>
      /// <param name="nodeName"></param>
      /// <returns></returns>
      private string SelectDomainFromNode(string nodeName)
      {
         // Returns the first domain found in dictionary enumeration whose list contains the name.
         foreach (KeyValuePair<string, List<string>> kv in m_nodes)
         {
            if (kv.Value.Contains(nodeName))
            {
               return kv.Key;
            }
         }
         return "";
      }
      //-----------------------------------------------------------------------------
      private void SelectorTextUpdate(object sender, EventArgs e)
      {
         // Assigning Text moves the caret, so its position is saved and restored around the
         // upper-casing.
         int i = SelectionStart; // save current location
         Text = Text.ToUpper();
         SelectionStart = i; //restore current location
      }
      //----------------------------------------------------------------------------

      #endregion
      public new void Dispose()
      {
         // Base Dispose() goes through Dispose(bool), which also releases the detector.
         base.Dispose();
      }

      protected override void Dispose(bool disposing)
      {
         // The detector is released only on explicit disposal, not from a finalizer.
         if (disposing)
            m_nodeDetector.Dispose();
         base.Dispose(disposing);
      }
   }

   internal class NodeIndicator
   {
      /// <summary>
      /// A node-mode list item. ToString returns the node name, which the combo box uses as the
      /// entry's text.
      /// </summary>
      public NodeIndicator(string domainName, string nodeName)
      {
         m_domainName   = domainName;
         m_nodeName     = nodeName;
      }
      public override string ToString()
      {
         return m_nodeName;
      }

      #region Properties

      public string NodeName
      {
         get { return m_nodeName; }
      }
      public string DomainName
      {
         get { return m_domainName; }
      }
      #endregion

      #region memebers
      private string m_domainName;
      private string m_nodeName;
      #endregion
   }
   //--------------------------------------------------
   internal class DomainIndicator
   {
      /// <summary>
      /// A domain-mode list item. ToString gives the domain name, and DomainName is what the
      /// SelectionMode setter matches against.
      /// </summary>
      public DomainIndicator(string domainName)
      {
         m_domainName = domainName;
      }
      public override string ToString()
      {
         return m_domainName;
      }
      #region Properties
      public string DomainName
      {
         get { return m_domainName; }
      }
      #endregion

      #region memebers
      private string m_domainName;
      #endregion
   }
}
