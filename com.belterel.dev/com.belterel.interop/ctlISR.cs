using com.belterel.interop.Models;

namespace com.belterel.interop
{
    /// <summary>
    /// Wrapper around the control of the selection pane (F_ISR)
    /// </summary>
    public class ctlISR : ctlBase
    {
        public ctlISR(object control) : base(control)
        {
        }

        public FFSelectionApiList FFSelectionApiList => new FFSelectionApiList(m_oControl.FFSelectionApiList);
    }
}
