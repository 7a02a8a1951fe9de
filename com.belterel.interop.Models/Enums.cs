using System.Collections.Generic;

namespace com.belterel.interop.Models
{
    #region public enum SelectionType
    /// <summary>
    /// Gibt den Typ der Selection an
    /// </summary>
    /// <remarks>
    /// SelectionEstate (Objektselection)
    /// SelectionInquiry (Suchauftragsselection)
    /// SelectionInquiryWithoutAd (Suchauftrag ohne Vorschlag aus Exceleistenansicht)
    /// SelectionContactWithoutInq (Adreseselection)
    /// SelectionCompleteComparison (Objekt und Suchauftrag für Listenansicht Suchauftragsdetail)
    /// </remarks>
    public enum SelectionType : int
    {
        /// <summary>
        /// None is 0, so it is the value of an uninitialized SelectionType field.
        /// </summary>
        None = 0,
        SelectionEstate = 1,
        SelectionInquiry = 2,
        SelectionInquiryWithoutAd = 3,
        SelectionContactWithoutInq = 4,
        SelectionCompleteComparison = 5
    }
    #endregion
    #region public enum Ability
    /// <summary>
    /// Abiltity repräsentiert die Fähigkeit des Users
    /// </summary>
    public enum Ability : int
    {
        /// <summary>
        /// NotApplicable is 0 and thus the default. The rated levels run from 1 to 5.
        /// </summary>
        NotApplicable = 0,
        Despaired = 1,
        Possibly = 2,
        Ok = 3,
        Well = 4,
        Brilliant = 5
    }
    #endregion
    #region public enum CurrentView
    /// <summary>
    /// Definiert den aktuellen Ansichtsmodus
    /// </summary>
    public enum CurrentView : int
    {
        List = 0,
        Detail = 1,
        Mosaic = 2,
        Map = 3
    }
    #endregion
    #region public enum InquiryTradeType
    /// <summary>
    /// Definiert den aktuellen Suchangebotstype
    /// </summary>
    public enum InquiryTradeType : int
    {
        Kauf = 0,
        Miete = 1,
        KaufMiete = 2
    }
    #endregion
    #region public enum DocumentType
    /// <summary>
    /// Definiert den DocumentType
    /// </summary>
    public enum DocumentType : int
    {
        /// <summary>
        /// These members have no explicit values, so they number from 0 in declaration order
        /// (Nothing is 0, Insertion4 is 6). Inserting or reordering a member shifts every later
        /// value.
        /// </summary>
        Nothing,
        Langexposé,
        Kurzexposé,
        Insertion1,
        Insertion2,
        Insertion3,
        Insertion4
    }
    #endregion
}
