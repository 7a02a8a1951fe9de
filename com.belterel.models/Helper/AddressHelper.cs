/*
 * Builds a one-line summary of an Address from company, salutation and name, then postal code and
 * city, leaving out empty parts; a null Address yields an empty string.
 */
namespace com.belterel.models.Helper
{
    public class AddressHelper
    {
        public static string GetAdressDetailsString(Address ad)
        {
            // Every part after the company is appended with a leading ", ", and the final Trim
            // strips any separator left at either end; for example, only Name X and City Y build
            // ", X, Y" and return "X, Y".
            string adressDetails = "";
            if (ad != null)
            {
                #region Company
                if (!string.IsNullOrEmpty(ad.Company))
                {
                    adressDetails += ad.Company.Replace("\r\n", " ");
                }
                #endregion
                #region Salutation
                if (!string.IsNullOrEmpty(ad.Salutation))
                {
                    adressDetails += $", {ad.Salutation}";
                }
                #endregion
                #region Name
                if (!string.IsNullOrEmpty(ad.Name))
                {
                    // A salutation already brought its comma, so Salutation S and Name X join as
                    // ", S X".
                    if (!string.IsNullOrEmpty(ad.Salutation))
                    {
                        adressDetails += " ";
                    }
                    else
                    {
                        adressDetails += ", ";
                    }
                    // Line breaks in the name become " / ", while those in the company become a
                    // single space.
                    adressDetails += ad.Name.Replace("\r\n", " / ");
                }
                #endregion
                #region CountryPostalCode
                if (!string.IsNullOrEmpty(ad.CountryPostalCode))
                {
                    adressDetails += $", {ad.CountryPostalCode}";
                }
                #endregion
                #region City
                if (!string.IsNullOrEmpty(ad.City))
                {
                    if (!string.IsNullOrEmpty(ad.CountryPostalCode))
                    {
                        adressDetails += " ";
                    }
                    else
                    {
                        adressDetails += ", ";
                    }
                    adressDetails += ad.City;
                }
                #endregion
                if (adressDetails.Length > 0)
                {
                    adressDetails = adressDetails.Trim(' ', ',');
                }
            }
            return adressDetails;
        }


    }
}
