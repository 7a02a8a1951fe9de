using com.belterel.dev.Interop.Impl.FFInjection;
using System;

namespace com.belterel.dev.Interop.Impl.FFInjection
{
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.Guid("E13D3FE5-053F-4B85-9368-C99D50FADC27")]
  [System.Runtime.InteropServices.ComDefaultInterface(typeof(IEvents))]
  public class FFEvents : IEvents
  {
    public event EventCalled OnEventCalled;

    public void Callback_NewAppointment(ref Object rsAKT, Object blnCancel)
    {
      object[] i = new object[] { rsAKT, blnCancel };
      CallEvent("Callback_NewAppointment", i);
      return;
    }

    public void Callback_DeleteAppointment(Object strAktDSN, Object blnCancel)
    {
      object[] i = new object[] { strAktDSN, blnCancel };
      CallEvent("Callback_DeleteAppointment", i);
      return;
    }

    public void Callback_AppointmentMove(Object strAktDSN, Object strNewDateStart, Object strNewDateEnd, Object blnConfirmChanges, Object blnCancel)
    {
      object[] i = new object[] { strAktDSN, strNewDateStart, strNewDateEnd, blnConfirmChanges, blnCancel };
      CallEvent("Callback_AppointmentMove", i);
      return;
    }

    public void Callback_BeforePhoneCall(Object strAdDSN, Object lngRow, Object blnCancel)
    {
      object[] i = new object[] { strAdDSN, lngRow, blnCancel };
      CallEvent("Callback_BeforePhoneCall", i);
      return;
    }

    public void Callback_BeforeCharacteristicChanged(Object strPane, Object strMKMDSN, Object blnMKMAdded, Object blnCancel)
    {
      object[] i = new object[] { strPane, strMKMDSN, blnMKMAdded, blnCancel };
      CallEvent("Callback_BeforeCharacteristicChanged", i);
      return;
    }

    public void Callback_AfterCharacteristicChanged(Object strPane, Object strMKMDSN, Object blnMKMAdded)
    {
      object[] i = new object[] { strPane, strMKMDSN, blnMKMAdded };
      CallEvent("Callback_AfterCharacteristicChanged", i);
      return;
    }

    public void DetailPopupBefore(Object strName, Object strZeile, Object strFeldart, Object strBeschriftung)
    {
      object[] i = new object[] { strName, strZeile, strFeldart, strBeschriftung };
      CallEvent("DetailPopupBefore", i);
    }

    public void DetailPopupClick(Object strBefehl)
    {
      object[] i = new object[] { strBefehl };
      CallEvent("DetailPopupClick", i);
      return;
    }

    public void PaneRSChanged(object strTabellenName, object rsDatensatz, object lngStatus)
    {
      
    }

    public void BeforePaneRSChanged(object strTabellenName, ref object rs, object lngStatus)
    {
      object[] i = new object[] { strTabellenName, rs, lngStatus };
      CallEvent("BeforePaneRSChanged", i);
      return;
    }

    public void DetailChanged(Object strDetTabellenName, ref Object rsDetails)
    {
      object[] i = new object[] { strDetTabellenName, rsDetails };
      CallEvent("DetailChanged", i);
      return;
    }

    public void AfterDetailChanged(Object strTabellenName, ref Object rsDatensatz)
    {
      object[] i = new object[] { strTabellenName, rsDatensatz };
      CallEvent("AfterDetailChanged", i);
      return;
    }

    public void Afterexecutecommand(object strPane, object strCommand)
    {
      object [] i = new object [] {strPane, strCommand};
      CallEvent("Afterexecutecommand", i);
      return;
    }

    public void BeforeExecuteCommand(object strPane, object strCommand, ref object blnCancel)
    {
      object[] i = new object [] {strPane, strCommand, blnCancel};
      CallEvent("BeforeExecuteCommand", i);
      blnCancel = i[2];
      return;
    }

    public void Fill(object strTabelle, object ePut, object rsDatensatz)
    {
      
    }

    public void Callback_AfterBelteRelStart()
    {
      object [] i = new object [] {};
      CallEvent("Callback_AfterBelteRelStart", i);
      return;
    }

    public void PaneActivate(object strPane)
    {
      object [] i = new object [] {strPane};
      CallEvent("PaneActivate", i);
      return;
    }

    public void PaneDeActivate(object strPane)
    {
      object [] i = new object [] {strPane};
      CallEvent("PaneDeActivate", i);
      return;
    }

    public void PaneInitialize(object strPane)
    {
      object [] i = new object [] {strPane};
      CallEvent("PaneInitialize", i);
      return;
    }

    public string X_MergeFieldGet(Object strMergefield, ref object rsDatensatz, object blnSuccess)
    {
      object [] i = new object [] {strMergefield, rsDatensatz, blnSuccess};
      return CallEvent("X_MergeFieldGet", i);
    }

    public void X_MergeFieldFillList(Object list)
    {
      object [] i = new object [] {list};
      CallEvent("X_MergeFieldFillList", i);
      return;
    }

    public void Callback_BeforeTransfer(Object rsboersen, Object strTempPath, Object vCancel)
    {
      object [] i = new object [] {rsboersen, strTempPath, vCancel};
      CallEvent("Callback_BeforeTransfer", i);
      return;
    }

    public void Callback_BeforeTransfer(Object rsboersen, Object blnIsFtp, Object strPath, Object strFileName, Object varFileFilter)
    {
      object [] i = new object [] {rsboersen, blnIsFtp, strPath, strFileName, varFileFilter};
      CallEvent("Callback_BeforeTransfer", i);
      return;
    }

    public void Callback_AfterTransfer(ref Object rsboersen, Object strList)
    {
      object [] i = new object [] {rsboersen, strList};
      CallEvent("Callback_AfterTransfer", i);
      return;
    }

    public void Callback_AfterTransfer(ref Object rsboersen, Object blnIsFtp, Object blnTransferOk)
    {
      object [] i = new object [] {rsboersen, blnIsFtp, blnTransferOk};
      CallEvent("Callback_AfterTransfer", i);
      return;
    }

    public void EventBeforeStartDoc(Object strFilename, Object strExt)
    {
      object [] i = new object [] {strFilename, strExt};
      CallEvent("EventBeforeStartDoc", i);
      return;
    }

    public void BeforeDetailDeleted(Object strDetailsTable, Object strDetailsDsn)
    {
      object [] i = new object [] {strDetailsTable, strDetailsDsn};
      CallEvent("BeforeDetailDeleted", i);
      return;
    }

    public void EventAfterDetailsFilled(Object strTablename)
    {
      object [] i = new object [] {strTablename};
      CallEvent("EventAfterDetailsFilled", i);
      return;
    }
    

    public void Callback_StartDetailEdit(Object strFldartDsn, Object strPaneName, Object blnCancel)
    {
      object [] i = new object [] {strFldartDsn, strPaneName, blnCancel};
      CallEvent("Callback_StartDetailEdit", i);
      return;
    }

    public void Callback_BeforeFillCell(Object strFldartDsn, Object strPaneName, Object blnCancel)
    {
      object [] i = new object [] {strFldartDsn, strPaneName, blnCancel};
      CallEvent("Callback_BeforeFillCell", i);
      return;
    }

    public void EventGetStandardPermission(Object strTableName, Object lngIndex)
    {
      object [] i = new object [] {strTableName, lngIndex};
      CallEvent("EventGetStandardPermission", i);
      return;
    }

    public void Callback_BeforeXmlSave(Object rsBoerse, Object oXmlDoc, Object strPath, Object strFilename)
    {
      object [] i = new object [] {rsBoerse, oXmlDoc, strPath, strFilename};
      CallEvent("Callback_BeforeXmlSave", i);
      return;
    }

    public void MessageReceived(Object rsAkt, Object rsAccount, Object val, Object blnCancel)
    {
      object [] i = new object [] {rsAkt, rsAccount, val, blnCancel};
      CallEvent("MessageReceived", i);
      return;
    }

    public void MessageProcessed(Object msg, Object rsAccount, Object rsAkt, Object AktMkm, Object blnCancel)
    {
      object [] i = new object [] {msg, rsAccount, rsAkt, AktMkm, blnCancel};
      CallEvent("MessageProcessed", i);
      return;
    }

    public void MessageSend(Object strSmtpServer, Object msg, Object rs, Object rsBen, Object blnCancel)
    {
      object [] i = new object [] {strSmtpServer, msg, rs, rsBen, blnCancel};
      CallEvent("MessageSend", i);
      return;
    }

    public void MessageSendError(Object strSmtpServer, Object msg, Object rs, Object rsBen, Object errNumber, Object strErrMsg, Object rsErrAkt, Object blnCancel)
    {
      object [] i = new object [] {strSmtpServer, msg, rs, rsBen, errNumber, strErrMsg, rsErrAkt, blnCancel};
      CallEvent("MessageSendError", i);
      return;
    }

    public void Callback_OpenImmoPicInit(Object rsBoersen, Object rsObj, Object vMMDateiKurz, Object vMMDateiLang, Object vMaxCounter, Object vCancel, Object vText)
    {
      object [] i = new object [] {rsBoersen, rsObj, vMMDateiKurz, vMMDateiLang, vMaxCounter, vCancel, vText};
      CallEvent("Callback_OpenImmoPicInit", i);
      return;
    }

    public void Callback_OpenImmoPicGet(Object rsBoersen, Object rsObj, Object lngNr, Object vPathAndFileName, Object vTitel, Object vCancel, Object vText)
    {
      object [] i = new object [] {rsBoersen, rsObj, lngNr, vPathAndFileName, vTitel, vCancel, vText};
      CallEvent("Callback_OpenImmoPicGet", i);
      return;
    }

    public void Callback_OpenImmoPicCopy(object rsBoersen, object rsObj, object vFileName1, object vFileName2, object vGroesse, object vBreite, object vCopyRight, object vCancel, object vText)
    {
      object [] i = new object [] {rsBoersen, rsObj, vFileName1, vFileName2, vGroesse, vBreite, vCopyRight, vCancel, vText};
      CallEvent("Callback_OpenImmoPicCopy", i);
      return;
    }

    public void Callback_GetGeolocation(Object strStrasse, Object strLand, Object strPLZ, Object strOrt, Object strLG, Object strBG)
    {
      object [] i = new object [] {strStrasse, strLand, strPLZ, strOrt, strLG, strBG};
      CallEvent("Callback_GetGeolocation", i);
      return;
    }

    public void ExecuteCommand(string pCommand)
    {
      object[] i = new object[] { pCommand };
      CallEvent("ExecuteCommand", i);
    }

    public void ExecuteCommandWithParam(string pCommand, string pParam)
    {
      object[] i = new object[] { pCommand, pParam };
      CallEvent("ExecuteCommandWithParam", i);
    }

    public string ExecuteCommandWithResult(string pCommand, string pParam)
    {
      object[] i = new object[] { pCommand, pParam };
      return CallEvent("ExecuteCommandWithResult", i);
    }

    public string CallEvent(string eventName, object[] param) {
      try {
        System.Console.WriteLine("EVENT CALLED: " + eventName);
        if (OnEventCalled != null) {
          return OnEventCalled(eventName, param);
        }
      } catch (Exception ex) {
        System.Console.WriteLine("EVENT CALL ERROR: " + ex.Message);
      }
      return "";
    }
  }
}
