namespace com.belterel.interop
{
    /// <summary>
    /// Wrapper around the control of the address pane (F_AD)
    /// </summary>
    public class ctlAD : ctlBase
    {
        public ctlAD(object control) : base(control)
        {
        }
    }
}
