/*
 * Declares one static method, setOption, taking two Guid arguments.
 */
using System;

namespace com.belterel.models.Helper
{
    public static class FieldTypeOptions
    {
        public static void setOption(Guid fieldTypeDSN, Guid fieldTypeOp)
        {

        }
    }
}
