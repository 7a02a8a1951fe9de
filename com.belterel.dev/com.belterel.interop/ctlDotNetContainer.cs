namespace com.belterel.interop
{
    /// <summary>
    /// Wrapper around the control of a pane that hosts .NET controls
    /// </summary>
    public class ctlDotNetContainer : ctlBase
    {
        public ctlDotNetContainer(object control) : base(control)
        {
        }
    }
}
