namespace com.belterel.interop
{
    /// <summary>
    /// Wrapper around the control of a pane of the BELTEREL desktop application (a COM object, late bound)
    /// </summary>
    public class ctlBase
    {
        protected dynamic m_oControl;

        public ctlBase(object control)
        {
            m_oControl = control;
        }
    }
}
