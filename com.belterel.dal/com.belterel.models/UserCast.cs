/*
 * Fills the parts of a User that need more than a plain column copy from its DataRow: the
 * password, the window create rights and the right templates. TryMapFields runs these three steps
 * in order on the same object and returns it. Each step rethrows any failure as a new Exception
 * that carries an E-USER code and the user DSN. Once one step fails, the later steps do not run.
 */
using System;
using com.belterel.models.Base;
using com.belterel.models.Enums;
using System.Data;
using com.belterel.crypt;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using Newtonsoft.Json;
using System.Linq;
using com.belterel.dal.BelteRelDAL;

namespace com.belterel.models
{
    using Extensions;

    public static class UserCast
    {
        public static User TryMapFields(this DataRow row, User dataObject)
        {
            TryDecryptPassword(row, dataObject);
            TryReadWindowPermissions(row, dataObject);
            TryReadRightTemplates(row, dataObject);

            return dataObject;
        }

        private static void TryReadRightTemplates(DataRow row, User dataObject)
        {
            try
            {
                // The column holds CRLF-separated lines. Every line is kept in AclTemplateLines,
                // even when there are fewer than six.
                string rechteschablonen = row["RECHTESCHABLONEN"].ToString();

                string[] rechteschablonenArray = rechteschablonen.Split(new[] { "\r\n" }, StringSplitOptions.None);
                dataObject.AclTemplateLines = rechteschablonenArray.ToList();


                if (rechteschablonenArray.Length >= 6)
                {
                    dataObject.ACLTemplates.Clear();

                    string[] outerArr;

                    outerArr = rechteschablonenArray[4].Split('|');
                    if(outerArr.Length > 1)
                        dataObject.ACLTemplates.Add(outerArr[1]);

                    outerArr = rechteschablonenArray[2].Split('|');
                    if (outerArr.Length > 1)
                        dataObject.ACLTemplates.Add(outerArr[1]);

                    outerArr = rechteschablonenArray[0].Split('|');
                    if (outerArr.Length > 1)
                        dataObject.ACLTemplates.Add(outerArr[1]);

                    outerArr = rechteschablonenArray[1].Split('|');
                    if (outerArr.Length > 1)
                        dataObject.ACLTemplates.Add(outerArr[1]);

                    outerArr = rechteschablonenArray[5].Split('|');
                    if (outerArr.Length > 1)
                        dataObject.ACLTemplates.Add(outerArr[1]);

                    outerArr = rechteschablonenArray[3].Split('|');
                    if (outerArr.Length > 1)
                        dataObject.DefaultACL = outerArr[1];
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"ERROR E-USER 1006: DSN: {dataObject.DSN} " + ex.Message);
            }
        }

        private static void TryReadWindowPermissions(DataRow row, User dataObject)
        {
            try
            {
                string RECHTEFENSTER = row["RECHTE_FENSTER"].ToString();
                // Needs at least nine CRLF-separated lines, one for each create flag in the order
                // below. With fewer lines, all flags keep their values.
                string[] permissionLines = RECHTEFENSTER.Split(new[] { "\r\n" }, StringSplitOptions.None);
                if (permissionLines.Length >= 9)
                {
                    // A flag is true when its line starts with "0". For example, "0" gives true,
                    // while "1" or an empty line gives false.
                    dataObject.ExtendedUserPermissions.CreateAddress = permissionLines[0].StartsWith("0");
                    dataObject.ExtendedUserPermissions.CreateDetail = permissionLines[1].StartsWith("0");
                    dataObject.ExtendedUserPermissions.CreateActivity = permissionLines[2].StartsWith("0");
                    dataObject.ExtendedUserPermissions.CreateProject = permissionLines[3].StartsWith("0");
                    dataObject.ExtendedUserPermissions.CreateConnex = permissionLines[4].StartsWith("0");
                    dataObject.ExtendedUserPermissions.CreateDocument = permissionLines[5].StartsWith("0");
                    dataObject.ExtendedUserPermissions.CreateInquiry = permissionLines[6].StartsWith("0");
                    dataObject.ExtendedUserPermissions.CreateEstate = permissionLines[7].StartsWith("0");
                    dataObject.ExtendedUserPermissions.CreateContract = permissionLines[8].StartsWith("0");
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"ERROR E-USER 1005: DSN: {dataObject.DSN} " + ex.Message);
            }
        }

        private static void TryDecryptPassword(DataRow row, User dataObject)
        {
            try
            {
                // A stored "C" or an empty value means no password: PasswordEncrypted becomes "C"
                // and PasswordDecrypted becomes empty.
                if (DataMapper.MapToString(row["PAßWORT"]) == "C" || string.IsNullOrEmpty(DataMapper.MapToString(row["PAßWORT"])))
                {
                    dataObject.PasswordEncrypted = "C";
                    dataObject.PasswordDecrypted = "";
                }
                else
                {
                    dataObject.PasswordEncrypted = DataMapper.MapToString(row["PAßWORT"]);
                    // For system users (IsSystemUser "1"), the stored value is used as is, so
                    // decrypted equals encrypted.
                    if (DataMapper.MapToString(row["IsSystemUser"]) == "1")
                        dataObject.PasswordDecrypted = dataObject.PasswordEncrypted;
                    else
                    {
                        // When FFCryptConverter yields null or empty, the stored value is
                        // decrypted again with CodingStringBelteRel.
                        dataObject.PasswordDecrypted = FFCryptConverter.DeCryptUserPassword(DataMapper.MapToString(row["PAßWORT"]));
                        if (string.IsNullOrEmpty(dataObject.PasswordDecrypted)) //old method
                            dataObject.PasswordDecrypted = CodingStringBelteRel.DeCryptString(DataMapper.MapToString(row["PAßWORT"]));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"ERROR E-USER 1002: DSN: {dataObject.DSN} " + ex.Message);
            }
        }
    }
}
