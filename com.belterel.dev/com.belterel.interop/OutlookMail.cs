namespace com.belterel.interop
{
    /// <summary>
    /// Wrapper around the control of the Outlook mail pane
    /// </summary>
    public class OutlookMail : ctlBase
    {
        public OutlookMail(object control) : base(control)
        {
        }
    }
}
