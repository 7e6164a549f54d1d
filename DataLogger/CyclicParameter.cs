using System;

namespace DataLogger
{
    /// <summary>
    /// A parameter sent as a cyclic object telegram (type 6); its value is the telegram's data read
    /// as one signed integer.
    /// </summary>
    public class CyclicParameter : Parameter, ICloneable
    {
        public CyclicParameter(int id, int objNo, string name)
            : base(id, objNo, name)
        {
        }

        /// <summary>
        /// Shares the units with this parameter, as they belong to the setup's unit groups.
        /// </summary>
        object ICloneable.Clone()
        {
            CyclicParameter p = new CyclicParameter(Id, ObjNo, Name);
            p.fixedUnit = fixedUnit;
            p.unitList = unitList;
            return p;
        }
    }
}
