namespace com.belterel.interop
{
    /// <summary>
    /// Wrapper around the control of a pane that hosts a user OCX
    /// </summary>
    public class ctlUserOcx : ctlBase
    {
        public ctlUserOcx(object control) : base(control)
        {
        }
    }
}
