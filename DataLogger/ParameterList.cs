/*
 * A list of parameters with linear-search lookups by Id or object number, a list of display labels
 * and a deep copy. The copy clones each element, so the new list shares no Parameter objects with
 * the source.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DataLogger
{
    public  class ParameterList : List<Parameter>, ICloneable
    {
        public ParameterList() 
        { 
        }

        /// <summary>
        /// Each element is cloned through ICloneable. This depends on every concrete Parameter type
        /// implementing Clone, or the copy throws.
        /// </summary>
        public ParameterList(ParameterList source)
        {
            foreach (Parameter p in source)
            {
                this.Add((Parameter)((ICloneable)p).Clone());
            }
        }

        public Parameter GetParameterById(int id)
        {
            try
            {
                // Find returns null when nothing matches. The catch also turns failures such as a
                // null element in the list into a null result.
                return Find(delegate(Parameter p) { return p.Id == id; });             
            }
            catch (Exception)
            {
                return null;
            }
        }


        public Parameter GetParameterByObjNo(int objNo)
        {
            int index= IndexOfObjNo(objNo);
            if (index < 0)
                return null;

            return this[index];
        }



        /// <summary>
        /// Returns the index of the first match, or -1 if none. Duplicate Ids after the first are
        /// never reached.
        /// </summary>
        public int IndexOfId(int id)
        {
            int i=0;
            foreach (Parameter p in this)
            {
                if (p.Id == id)
                    return i;

                i++;
            }

            return -1;
        }

        /// <summary>
        /// GetParameterByObjNo relies on this returning -1 to produce null, and it returns the
        /// first match when object numbers repeat.
        /// </summary>
        public int IndexOfObjNo(int objNo)
        {
            int i = 0;
            foreach (Parameter p in this)
            {
                if (p.ObjNo == objNo)
                    return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Labels come from ToString, which is the parameter's name, in list order. An empty list
        /// gives an empty array.
        /// </summary>
        public string[] GetParameterLabels()
        {
            ArrayList labels = new ArrayList();
            foreach( Parameter p in this)
            {
                labels.Add(p.ToString());
            }

            return (string[])labels.ToArray(typeof(string));
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public ParameterList Clone()
        {
            return new ParameterList(this);
        }

        #endregion
    }
}
