using System;
using com.belterel.models.Base;

namespace com.belterel.models.attributes
{
    /// <summary>
    /// Generates the BELTEREL ID (Kennung) of a new entry
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class GenerateBelteRelIDAttribute : Attribute
    {
        public object Do(MainBaseModel model, BasicSetting companySettings, Func<string> seekNextBelteRelId)
        {
            if (!string.IsNullOrWhiteSpace(model.BelteRelID))
                return model.BelteRelID;

            return seekNextBelteRelId();
        }
    }
}
