/*
 * Base type for a logged parameter, identified by Id, object number and name. Its display unit is
 * either a fixed unit or the selected entry of a unit list. Subclasses must provide their own
 * ICloneable, because ParameterList copies itself by cloning each element.
 */
using System;


namespace DataLogger
{
   public abstract class Parameter : ICloneable,IComparable
   {
       private int id = 0;
       private int objNo = 0;
       private string name = string.Empty;

       protected Unit fixedUnit;
       protected UnitList unitList;

       public Parameter(int id, int objNo, string name)
       {
           this.Id = id;
           this.ObjNo = objNo;
           this.Name = name;
       }

       public int Id
       {
           get { return id; }
           set { id = value; }
       }
       public int ObjNo
       {
           get { return objNo; }
           set { objNo = value; }
       }
       public string Name
       {
           get { return name; }
           set { name = value; }
       }

       public Unit FixedUnit { set { fixedUnit = value; } }
       public UnitList UnitList 
       {
           get { return unitList; }
           set { unitList = value; }
       }

       /// <summary>
       /// A fixed unit takes precedence over the list selection. If neither a fixed unit nor a unit
       /// list is set, this throws NullReferenceException.
       /// </summary>
       public Unit Unit
       {
           get 
           {
               if (fixedUnit != null)
                   return fixedUnit;

               return unitList.SelectedUnit;
           }
       }
       public override string ToString()
       {
           return Name;
       }
       #region ICloneable Members

       /// <summary>
       /// ParameterList's copy constructor calls this through ICloneable. Any subclass that does
       /// not reimplement ICloneable makes copying a list that holds it throw.
       /// </summary>
       object ICloneable.Clone()
       {
           throw new NotImplementedException(
              "Can't clone an abstract base type -- child types must implement ICloneable");
       }
       #endregion ICloneable Members

       #region IComparable Members

       /// <summary>
       /// The argument's name is compared with this one's, so sorting orders names descending. For
       /// example, with this = "A" and obj = "B", "B".CompareTo("A") is positive, so "A" sorts
       /// after "B". A non-Parameter argument throws InvalidCastException.
       /// </summary>
       public int CompareTo(object obj)
       {
           return ((Parameter)obj).Name.CompareTo(this.Name);
       }

       #endregion
   }
}
