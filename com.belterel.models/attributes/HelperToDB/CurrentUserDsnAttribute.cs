using com.belterel.models.attributes;
using System;

namespace com.belterel.models.attributes.HelperToDB
{
    /// <summary>
    /// Writes the DSN of the current user (creator, owner, modifier)
    /// </summary>
    public class CurrentUserDsnAttribute : HelperAttribute
    {
        public ChangeModifier OnlyWhen { get; set; } = ChangeModifier.Always;

        public object Do(object value, User currentUser)
        {
            if (currentUser == null)
                return value;

            if (OnlyWhen == ChangeModifier.OnlyWhenEmpty && value is Guid guid && guid != Guid.Empty)
                return value;

            return currentUser.DSN;
        }
    }
}
