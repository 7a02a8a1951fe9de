/*
 * Extends Settings with a list of field mappings, a key mapping and an optional input-help name.
 * CheckMap checks each mapping against a source DataTable and against the target through Dal, and
 * appends a result text for every check. For each target it finds, it fills that entry's runtime
 * Target* values. MapKey is not checked here.
 */
using com.belterel.dal;
using com.belterel.models.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace com.belterel.utils.Settings
{
    public class SettingsWithFieldMapping : Settings
    {
        private string _targetEMSK = "";
        private MappingFields _map = new MappingFields();
        private MappingField _mapKey = new MappingField();

        public SettingsWithFieldMapping(IDal dal) :base(dal)
        {
        }

        [CategoryAttribute("Mapping"),
        DisplayName("Quellfelder zu BelteRel-Feldern zuordnen")]
        public MappingFields Map { get => _map; set => _map = value; }
        [CategoryAttribute("Mapping"),
        DisplayName("Primäre Quellfelder zu primären BelteRel-Feldern zuordnen (Primary-Key-Definition)")]
        public MappingField MapKey { get => _mapKey; set => _mapKey = value; }
        [CategoryAttribute("Mapping"),
        Description("Eingabehilfe aus BelteRel, aus der die Rechte für die Felder ausgelesen werden."),
        TypeConverter(typeof(GetFFEMSK))]
        public string TargetEMSK { get => _targetEMSK; set => _targetEMSK = value; }

        /// <summary>
        /// Keeps checking after a failure, so one call reports every problem. It returns true only
        /// if no check set checkIsOk to false.
        /// </summary>
        public bool CheckMap(DataTable dtSource, ref string ResultMessages)
        {
            bool checkIsOk = true;
            ResultMessages += "Prüfung der Einstellungen";
            List<models.PropertyAssist> EMSK = null;
            // With no name set, EMSK stays null, so the ACL lookup below is skipped for every
            // field.
            if (!String.IsNullOrEmpty(_targetEMSK))
            {
                EMSK = Dal.PropertyAssist.GetByColumnValue("NAME", _targetEMSK);
                if (EMSK == null)
                {
                    ResultMessages += "FEHLER: Eingabehilfe [" + _targetEMSK.ToString() + "] in Ziel nicht vorhanden";
                    checkIsOk = false;
                }
                else
                {
                    ResultMessages += "OK: Eingabehilfe [" + _targetEMSK.ToString() + "] in Ziel vorhanden";
                }
            }
            else
            {
                ResultMessages += "OK: Eingabehilfe wurde nicht festgelegt, deshalb keine Prüfung notwendig. Felder erhalten dadurch keine Berechtigungen (ACL bleibt leer).";
            }

            foreach (var fields in _map)
            {
                // The source check only reports a result and does not affect the target lookup
                // that follows.
                if (dtSource.Columns.Contains(fields.Source.ToString()))
                {
                    ResultMessages += "OK: Feld [" + fields.Source.ToString() + "] in Quelle vorhanden";
                }
                else
                {
                    ResultMessages += "FEHLER: Feld [" + fields.Source.ToString() + "] in Quelle nicht vorhanden";
                    checkIsOk = false;
                }
                // Looks up the target by its "Kürzel" column, and the number of rows found decides
                // the branch.
                var BelteRelFields = Dal.FieldType.GetByColumnValue("Kürzel", fields.Target.ToString());
                if (BelteRelFields == null)
                {
                    ResultMessages += "FEHLER: BelteRel-Feld [" + fields.Target.ToString() + "] in Ziel nicht vorhanden";
                    checkIsOk = false;
                }
                else if (BelteRelFields.Count == 1)
                {
                    ResultMessages += "OK: BelteRel-Feld [" + fields.Target.ToString() + "] in Ziel vorhanden";
                    fields.TargetDSN = BelteRelFields[0].DSN.ToString("B");
                    fields.TargetFormat = BelteRelFields[0].Format;
                    fields.TargetType = BelteRelFields[0].Type;
                    if (EMSK != null)
                    {
                        // Uses the first input-help entry together with the field's DSN. If
                        // nothing is found, TargetACL keeps whatever value it held before.
                        var fieldACL = Dal.PropertyAssistDet.GetByFieldAndDsn(EMSK[0].DSN, BelteRelFields[0].DSN);
                        if (fieldACL != null) fields.TargetACL = fieldACL[0].DefaultAccessRights.ToString();
                    }
                }
                else
                {
                    ResultMessages += "FEHLER: BelteRel Feld [" + fields.Target.ToString() + "] in Ziel " + BelteRelFields.Count.ToString() + " mal  vorhanden";
                    checkIsOk = false;
                }
            }
            return checkIsOk;
        }
    }
}
