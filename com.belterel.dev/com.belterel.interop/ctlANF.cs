namespace com.belterel.interop
{
    /// <summary>
    /// Wrapper around the control of the inquiry pane (F_ANF)
    /// </summary>
    public class ctlANF : ctlBase
    {
        public ctlANF(object control) : base(control)
        {
        }
    }
}
