/*
 * Holds one measurement unit: an integer id, a display name, a factor and an offset. It can
 * produce a comma-prefixed label and copy itself.
 */
using System;

namespace DataLogger
{
    public class Unit : ICloneable
    {
        int id;
        string name;
        double factor;
        /// <summary>
        /// When the setup file omits an offset, XmlDLSetupRdr sets it to 0.
        /// </summary>
        double offset;

        public Unit(int id, string name, double factor, double offset)
        {
            Id = id;
            Name = name;
            Factor = factor;
            Offset = offset;
        }

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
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

        public double Factor
        {
            get
            {
                return factor;
            }
            set
            {
                factor = value;
            }
        }

        public double Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        /// <summary>
        /// "bar" gives ", bar" and an empty name gives ""; a null name yields ", ", since null
        /// differs from "".
        /// </summary>
        public string GetUnitStringWithComma()
        {
            return this.Name != "" ? ", " + this.Name : "";
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The copy holds the same four values, and later changes to either object do not affect
        /// the other.
        /// </summary>
        public Unit Clone()
        {
            return new Unit(Id, Name, Factor, Offset);
        }

        /// <summary>
        /// Routes the untyped interface call to the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
