using System;

namespace DataLogger
{
    /// <summary>
    /// A parameter carried in a broadcast telegram (type 7) at a byte offset, in the form that its
    /// TypeCode gives.
    /// </summary>
    public class BCastParameter : Parameter, ICloneable
    {
        private int offset;
        private TypeCode typeCode;

        public BCastParameter(int id, int objNo, string name)
            : base(id, objNo, name)
        {
        }

        public int Offset
        {
            get { return offset; }
        }

        public TypeCode TypeCode
        {
            get { return typeCode; }
        }

        public void SetBroadcastParameter(int offset, TypeCode typeCode)
        {
            this.offset = offset;
            this.typeCode = typeCode;
        }

        /// <summary>
        /// Shares the units with this parameter, as they belong to the setup's unit groups.
        /// </summary>
        object ICloneable.Clone()
        {
            BCastParameter p = new BCastParameter(Id, ObjNo, Name);
            p.SetBroadcastParameter(offset, typeCode);
            p.fixedUnit = fixedUnit;
            p.unitList = unitList;
            return p;
        }
    }
}
