/*
 * Declares the callback contract exposed to COM clients, with one method per notification. Almost
 * every argument is typed object, so values arrive as COM variants and the implementation must
 * cast them itself. Besides the fixed callbacks, one generic event can carry any event name
 * together with its arguments.
 */
using System;
using System.Runtime.InteropServices;    // InAttribute, DispIdAttribute, etc.

namespace com.belterel.dev.Interop.Impl.FFInjection
{
    /// <summary>
    /// Handler shape for OnEventCalled: the event name plus its arguments packed into an object
    /// array, returning a string to whoever raised the event.
    /// </summary>
    public delegate string EventCalled(string eventName, object[] param);


    /// <summary>
    /// A dual interface lets COM clients bind late through IDispatch or early through the vtable.
    /// The fixed Guid keeps the interface identity the same for every client registered against it.
    /// </summary>
    [ComVisible(true)]
    [Guid("E13D3FE5-053F-4B85-9368-C99D50FADC27")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEvents
    {
        event EventCalled OnEventCalled;
        void Callback_DeleteAppointment(object strAktDSN, object blnCancel);

        void Callback_AppointmentMove(object strAktDSN, object strNewDateStart, object strNewDateEnd, object blnConfirmChanges, object blnCancel);

        void Callback_BeforePhoneCall(object strAdDSN, object lngRow, object blnCancel);

        void Callback_BeforeCharacteristicChanged(object strPane, object strMKMDSN, object blnMKMAdded, object blnCancel);

        void Callback_AfterCharacteristicChanged(object strPane, object strMKMDSN, object blnMKMAdded);

        void DetailPopupBefore(object strName, object strZeile, object strFeldart, object strBeschriftung);

        void DetailPopupClick(object strBefehl);

        void Afterexecutecommand(object strPane, object strCommand);

        /// <summary>
        /// Unlike the other cancel arguments, blnCancel is passed by reference here, so a value set
        /// in the implementation is visible to the caller.
        /// </summary>
        void BeforeExecuteCommand(object strPane, object strCommand, ref object blnCancel);


        void Callback_AfterBelteRelStart();

        void PaneActivate(object strPane);

        void PaneDeActivate(object strPane);

        void PaneInitialize(object strPane);

        /// <summary>
        /// Returns the merge field's text as a string. The record argument is passed by reference,
        /// so the implementation may hand a different object back to the caller.
        /// </summary>
        string X_MergeFieldGet(object strMergefield, ref object rsDatensatz, object blnSuccess);

        void X_MergeFieldFillList(object list);


        /// <summary>
        /// The two BeforeTransfer overloads differ only in parameter count, three versus five, and
        /// that count is what selects between them.
        /// </summary>
        void Callback_BeforeTransfer(object rsboersen, object strTempPath, object vCancel);

        void Callback_BeforeTransfer(object rsboersen, object blnIsFtp, object strPath, object strFileName, object varFileFilter);

        /// <summary>
        /// Both AfterTransfer overloads take the first argument by reference and differ in count:
        /// two parameters here, three in the next.
        /// </summary>
        void Callback_AfterTransfer(ref object rsboersen, object strList);
    
        void Callback_AfterTransfer(ref object rsboersen, object blnIsFtp, object blnTransferOk);

        void EventBeforeStartDoc(object strFilename, object strExt) ;

        void BeforeDetailDeleted(object strDetailsTable, object strDetailsDsn) ;
        void EventAfterDetailsFilled(object strTablename);

        void Callback_StartDetailEdit(object strFldartDsn, object strPaneName, object blnCancel);

        void Callback_BeforeFillCell(object strFldartDsn, object strPaneName, object blnCancel);

        void EventGetStandardPermission(object strTableName, object lngIndex);

        void Callback_BeforeXmlSave(object rsBoerse, object oXmlDoc, object strPath, object strFilename);


        /// <summary>
        /// The mail callbacks pair a message object with record objects. MessageSendError takes the
        /// same arguments as MessageSend plus an error number, error text and an extra record.
        /// </summary>
        void MessageReceived(object rsAkt, object rsAccount, object val, object blnCancel);

        void MessageProcessed(object msg, object rsAccount, object rsAkt, object AktMkm, object blnCancel);

        void MessageSend(object strSmtpServer, object msg, object rs, object rsBen, object blnCancel);
        void MessageSendError(object strSmtpServer, object msg, object rs, object rsBen, object errNumber, object strErrMsg, object rsErrAkt, object blnCancel);

        /// <summary>
        /// The three OpenImmo picture callbacks share the leading rsBoersen and rsObj arguments and
        /// all end with vCancel and vText.
        /// </summary>
        void Callback_OpenImmoPicInit(object rsBoersen, object rsObj, object vMMDateiKurz, object vMMDateiLang, object vMaxCounter, object vCancel, object vText);

        void Callback_OpenImmoPicGet(object rsBoersen, object rsObj, object lngNr, object vPathAndFileName, object vTitel, object vCancel, object vText);
        
        void Callback_OpenImmoPicCopy(object rsBoersen, object rsObj, object vFileName1, object vFileName2, object vGroesse, object vBreite, object vCopyRight, object vCancel, object vText);
        
        void Callback_GetGeolocation(object strStrasse, object strLand, object strPLZ, object strOrt, object strLG, object strBG);

        /// <summary>
        /// These command entry points differ only in what they carry: nothing extra, one string
        /// parameter, or a string parameter with a string reply.
        /// </summary>
        void ExecuteCommand(string pCommand);
        void ExecuteCommandWithParam(string pCommand, string pParam);
        string ExecuteCommandWithResult(string pCommand, string pParam);

    }
}
