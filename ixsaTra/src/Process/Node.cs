/*
 * Represents the nodes of a device, each with an ID, a name, a numeric address and a component
 * list, serialized as attributes plus a component_list element. Present and Selected are runtime
 * flags kept out of the XML. Clearing either one cascades to the node's components, while setting
 * it to true leaves the components unchanged. NodeList extends List<Node> with lookups that return
 * the first match or null, with selection and presence helpers, and with counts over the nodes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using GlobalDefinitions;

namespace ixsaTra.Process
{
    [Serializable]
    public class Node
    {
        private String fID;
        private String fName;
        private Int32 fAddress;

        private Boolean fPresent;           // node present in the system
        private Boolean fSelected;          // node selected

        private CompList fComponents;           // list of components

        [XmlAttribute(XmlDefinitions.NodeID)]
        public String ID
        {
            get
            {
                return fID;
            }
            set
            {
                fID = value;
            }
        }

        [XmlAttribute(XmlDefinitions.NodeName)]
        public String Name
        {
            get
            {
                return fName;
            }
            set
            {
                fName = value;
            }
        }

        [XmlAttribute(XmlDefinitions.NodeAddress)]
        public Int32 Address
        {
            get
            {
                return fAddress;
            }
            set
            {
                fAddress = value;
            }
        }

        [XmlElement(XmlDefinitions.NodeCompList, typeof(CompList), IsNullable = false)]
        public CompList Components
        {
            get
            {
                return fComponents;
            }
            set
            {
                fComponents = value;
            }
        }

        [XmlIgnore]
        public Boolean Present
        {
            get
            {
                return fPresent;
            }
            set
            {
                fPresent = value;
                // Only a false value cascades; marking a node present does not mark any of its
                // components present.
                if (!fPresent)
                {
                    fComponents.SetComponentsPresence(false);
                }
            }
        }

        [XmlIgnore]
        public Boolean Selected
        {
            get
            {
                return fSelected;
            }
            set
            {
                fSelected = value;
                if (!fSelected)                  // Node deselected
                {
                    fComponents.UnSelectAll();
                }
            }
        }

        public Node()
        {
            fComponents = new CompList();
            fID = String.Empty;
            fName = String.Empty;
            fAddress = 0x00000000;
            fPresent = false;
            fSelected = false;
        }

        /// <summary>
        /// Flags are copied through the setters while the new node still has its own empty
        /// component list, so the false-value cascades touch only that list.
        /// </summary>
        public Node Clone()
        {
            Node node = new Node();
            node.ID = ID;
            node.Name = Name;
            node.Address = Address;
            node.Present = Present;
            node.Selected = Selected;

            // Assigned last, and to the field, so the cloned components keep the original's
            // presence and selection. Moving this before the flag assignments would clear them
            // whenever the source node is absent or unselected.
            node.fComponents = fComponents.Clone();

            return node;
        }
    }

    public class NodeList : List<Node>
    {
        public NodeList()
            : base()
        {
        }

        /// <summary>
        /// Deep copy: every node and its component list are cloned, so selecting in the copy leaves
        /// the original untouched.
        /// </summary>
        public NodeList Clone()
        {
            NodeList nodeList = new NodeList();
            foreach (Node node in this)
            {
                nodeList.Add(node.Clone());
            }
            return nodeList;
        }

        /// <summary>
        /// Uses an ordinal, case-sensitive comparison; with duplicate IDs, only the first node in
        /// list order is ever returned.
        /// </summary>
        public Node GetNodeById(String id)
        {
            foreach (Node node in this)
            {
                if (node.ID == id)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Searches every node in list order, whatever its presence or selection, and returns the
        /// first component found, or null.
        /// </summary>
        public Comp GetComponentById(String id)
        {
            foreach (Node node in this)
            {
                Comp comp = node.Components.GetComponentById(id);
                if (comp != null)
                    return comp;
            }
            return null;
        }

        public Node GetNodeByAddress(Int32 addr)
        {
            foreach (Node node in this)
            {
                if (node.Address == addr)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Returns the first selected node even when several are selected; GetNbSelectedNode gives
        /// the count.
        /// </summary>
        public Node GetSelectedNode()
        {
            foreach (Node node in this)
            {
                if (node.Selected)
                    return node;
            }
            return null;
        }

        public void ClearSelectedNode()
        {
            foreach (Node node in this)
            {
                node.Selected = false;
            }
        }

        public void SelectAllNodes()
        {
            foreach (Node node in this)
            {
                node.Selected = true;
            }
        }

        public void AddNodeToSelection(String nodeId)
        {
            Node node = GetNodeById(nodeId);
            if (node != null)
            {
                node.Selected = true;
            }
        }

        /// <summary>
        /// Clearing first also unselects every component of every node; an unknown ID then leaves
        /// nothing selected.
        /// </summary>
        public void SelectOneNode(String nodeId)
        {
            this.ClearSelectedNode();
            this.AddNodeToSelection(nodeId);
        }

        public void UnSelectNode(String nodeId)
        {
            Node node = GetNodeById(nodeId);
            if (node != null)
            {
                node.Selected = false;
            }
        }

        public Int32 GetNbSelectedNode()
        {
            Int32 number = 0;
            foreach (Node node in this)
            {
                if (node.Selected)
                    number++;
            }
            return number;
        }

        /// <summary>
        /// Nodes that are not selected are skipped, so the call does nothing when no node is
        /// selected.
        /// </summary>
        public void SelectComponent(String compId)
        {
            foreach (Node node in this)
            {
                if (node.Selected)
                    node.Components.SelectComponentById(compId);
            }
        }

        /// <summary>
        /// Setting false also clears the presence of each node's components; setting true changes
        /// only the node flags.
        /// </summary>
        public void SetNodesPresence(Boolean value)
        {
            foreach (Node node in this)
            {
                node.Present = value;
            }
        }

        public void SetComponentsPresence(Boolean value)
        {
            foreach (Node node in this)
            {
                node.Components.SetComponentsPresence(value);
            }
        }

        public Int32 GetNbPresentNode()
        {
            Int32 number = 0;
            foreach (Node node in this)
            {
                if (node.Present)
                    number++;
            }
            return number;
        }

        /// <summary>
        /// Counts components only in present nodes. With a present node whose list reports 3 and an
        /// absent node whose list reports 2, the result is 3.
        /// </summary>
        public Int32 GetNbPresentComponent()
        {
            Int32 number = 0;
            foreach (Node node in this)
            {
                if (node.Present)
                    number += node.Components.GetNbPresentComponent();
            }
            return number;
        }
    }

}
