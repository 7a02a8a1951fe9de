/*
 * Two enumerations give fixed integer codes, starting at one, for content table types and content
 * field names.
 */
using System.Windows.Forms;

namespace com.belterel.dev.Interop.Impl
{
    public enum eContentTableTypes
    {
        TB_FLDART=1,
        TB_FLDARTOP=2
    }

    public enum eContentFieldname
    {
        FN_KÜRZEL=1,
        FN_BEZEXTERN=2,
        FN_BEZKURZEXPOSE=3,
        FN_NAME=4,
        FN_NOTIZ=5
    }

    
}
