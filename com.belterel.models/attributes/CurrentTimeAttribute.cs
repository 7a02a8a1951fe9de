using System;
using System.Reflection;
using com.belterel.models.Base;

namespace com.belterel.models.attributes
{
    /// <summary>
    /// Writes the current time (Touch, Angelegt)
    /// </summary>
    public class CurrentTimeAttribute : HelperAttribute
    {
        public ECurrentTimeValue OnlyWhenValue { get; set; } = ECurrentTimeValue.Always;

        public override object Do(object value, PropertyInfo property, object model)
        {
            switch (OnlyWhenValue)
            {
                case ECurrentTimeValue.MinValue:
                    if (value is DateTime date && date > DateTime.MinValue)
                        return value;
                    break;

                case ECurrentTimeValue.WasNotChanged:
                    if (model is MainBaseModel mainModel && mainModel.ModifiedWasChanged)
                        return value;
                    break;
            }

            return DateTime.Now;
        }
    }
}
