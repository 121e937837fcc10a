/*
 * Declares the attribute types that tag def fields, and the base class that data files derive
 * from. ConditionalDefField may appear more than once on a field, so one field can carry several
 * conditions, each joined to the others by its appendedBy value.
 */
using System;


using UnityEngine;

namespace CALNEVEL {
[System.Serializable]
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ConditionalDefField : System.Attribute {
    public string variableToCheck { get; set; }
    public string watchValue { get; set; }
    public ConditionComparison underCondition { get; set; }
    public ConditionAppending appendedBy { get; set; }
}
public class ReadonlyAttribute : System.Attribute {}
public class HideAttribute : System.Attribute {}
public class DateTimeAttribute : System.Attribute {}
public class DoNotReflect : System.Attribute {}
public class BitMaskAttribute : PropertyAttribute {}
public class ShowAttribute : System.Attribute {}
public class ResPathAttribute : System.Attribute {}

[System.Serializable]
public class BaseDataFile {
    [ReadonlyAttribute]public int version;
    public void IncreaseVersion() {
        this.version++;
    }
    /// <summary>
    /// Does nothing here; the data files in this code override it to sort their arrays before
    /// editing.
    /// </summary>
    public virtual void ProcessDataForDefEditor() {}
}

}
