/*
 * Holds node components as XML-serializable records, plus a list type that copies, finds, selects
 * and counts them. Comp's ID, name, group and number are written by XmlSerializer as attributes
 * named from XmlDefinitions. Present and Selected are runtime flags, usually set in bulk through
 * CompList. CompList lookups compare IDs and stop at the first match, so when IDs repeat only the
 * first such component is ever found or selected.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GlobalDefinitions;

namespace ixsaTra.Process
{
    /// <summary>
    /// A component of a node: its ID, name, group and number. Presence and selection are runtime
    /// state and are not serialized.
    /// </summary>
    [Serializable]
    public class Comp
    {
        private String fID;
        private String fName;
        private String fGroup;
        private Int32 fNumber;

        private Boolean fPresent;
        private Boolean fSelected;

        [XmlAttribute(XmlDefinitions.ComponentID)]
        public String ID
        {
            get { return fID; }
            set { fID = value; }
        }

        [XmlAttribute(XmlDefinitions.ComponentName)]
        public String Name
        {
            get { return fName; }
            set { fName = value; }
        }

        [XmlAttribute(XmlDefinitions.ComponentGroupName)]
        public String Group
        {
            get { return fGroup; }
            set { fGroup = value; }
        }

        [XmlAttribute(XmlDefinitions.ComponentNum)]
        public Int32 Number
        {
            get { return fNumber; }
            set { fNumber = value; }
        }

        [XmlIgnore]
        public Boolean Present
        {
            get { return fPresent; }
            set { fPresent = value; }
        }

        [XmlIgnore]
        public Boolean Selected
        {
            get { return fSelected; }
            set { fSelected = value; }
        }

        public Comp()
        {
            // Strings start empty rather than null, so a fresh component compared by ID or read by
            // name never yields null.
            fID = String.Empty;
            fName = String.Empty;
            fGroup = String.Empty;
            fNumber = 0;
            fPresent = false;
            fSelected = false;
        }

        public Comp Clone()
        {
            // A shallow copy is enough here because every field is a string, an Int32 or a
            // Boolean, so changing the copy's flags or values leaves the source unchanged.
            return (Comp)MemberwiseClone();
        }
    }

    /// <summary>
    /// Lookups return the first match, or null when nothing matches.
    /// </summary>
    public class CompList : List<Comp>
    {
        public CompList()
            : base()
        {
        }

        public CompList Clone()
        {
            // Each element is cloned as well, so presence or selection set on the copy does not
            // reach the components of this list.
            CompList compList = new CompList();
            foreach (Comp comp in this)
            {
                compList.Add(comp.Clone());
            }
            return compList;
        }

        public Comp GetComponentById(String id)
        {
            foreach (Comp comp in this)
            {
                // String == is an ordinal, case-sensitive comparison, so "A1" does not find "a1";
                // a null id matches a component whose ID was set to null.
                if (comp.ID == id)
                    return comp;
            }
            return null;
        }

        public void SelectComponentById(String id)
        {
            // An unknown id does nothing, and other components keep their selection, so call
            // UnSelectAll first when only one should stay selected.
            Comp comp = GetComponentById(id);
            if (comp != null)
            {
                comp.Selected = true;
            }
        }

        public void UnSelectAll()
        {
            foreach (Comp comp in this)
            {
                comp.Selected = false;
            }
        }

        public void SetComponentsPresence(Boolean value)
        {
            foreach (Comp comp in this)
            {
                comp.Present = value;
            }
        }

        public Int32 GetNbPresentComponent()
        {
            // Counts only the Present flag, which SetComponentsPresence or outside code sets;
            // Selected plays no part.
            Int32 number = 0;
            foreach (Comp comp in this)
            {
                if (comp.Present)
                    number++;
            }
            return number;
        }
    }
}
