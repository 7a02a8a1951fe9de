namespace com.belterel.interop
{
    /// <summary>
    /// Wrapper around the control of the activity pane (F_AKT)
    /// </summary>
    public class ctlAKT : ctlBase
    {
        public ctlAKT(object control) : base(control)
        {
        }
    }
}
