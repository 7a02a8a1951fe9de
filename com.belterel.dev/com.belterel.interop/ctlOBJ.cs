namespace com.belterel.interop
{
    /// <summary>
    /// Wrapper around the control of the estate pane (F_OBJ)
    /// </summary>
    public class ctlOBJ : ctlBase
    {
        public ctlOBJ(object control) : base(control)
        {
        }
    }
}
