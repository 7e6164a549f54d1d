using System;
using System.Collections.Generic;

namespace DataLogger
{
    /// <summary>
    /// One unit group read from the setup file; GroupId comes from the id attribute with its first
    /// character dropped.
    /// </summary>
    public class UnitList : List<Unit>
    {
        int groupId;
        string name;
        /// <summary>
        /// Points to one of the units in this list, or null when the selectedUnit idref matches no
        /// unit.
        /// </summary>
        Unit selectedUnit;

        public UnitList(int groupId, string unitGroupName)
        {
            GroupId = groupId;
            Name = unitGroupName;
        }

        public int GroupId
        {
            get
            {
                return groupId;
            }
            set
            {
                groupId = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public Unit SelectedUnit
        {
            get
            {
                return selectedUnit;
            }
            set
            {
                selectedUnit = value;
            }
        }

        // return the unit object in the unit group based in its id, if found (assumes unit ids are unique within unit group)
        public Unit GetUnitById(int id)
        {
            // Find returns null when nothing matches, so the catch is not needed for the not-found
            // case.
            try
            {
                return this.Find(delegate(Unit u) { return u.Id == id; });
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        // return the unit object in the unit group based in its name, if found (assumes unit names are unique within unit group)
        public Unit GetUnitByName(String name)
        {
            try
            {
                return this.Find(delegate(Unit u) { return u.Name == name; });
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        // return the position of unit in the unit group based in its id, if found (assumes unit ids are unique within unit group)
        public int IndexOfId(int id)
        {
            // Returns the first match, or -1 when no unit has that id; with duplicate ids only the
            // earliest one is found.
            int index = 0;
            foreach (Unit unit in this)
            {
                if (unit.Id == id)
                {
                    return index;
                }
                index++;
            }

            return -1;
        }
    }
}
