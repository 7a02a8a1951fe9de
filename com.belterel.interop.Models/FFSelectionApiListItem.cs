/*
 * Wraps one element of the late-bound selection, as returned by the FFSelectionApiList lookup
 * methods, and exposes its values as read-only typed properties. Each property calls
 * NewLateBinding.LateGet on the stored object by member name on every access, so nothing is
 * cached. The result is converted with the Visual Basic Conversions helpers, an enum cast, or Guid
 * parsing.
 */
using System;


using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace com.belterel.interop.Models
{
    public class FFSelectionApiListItem
    {
        /// <summary>
        /// Set only by the constructor. It can hold whatever GetListItemByIndex received, because
        /// that method wraps its result without a null check.
        /// </summary>
        public object m_oFFSelectionApiListItem;

        public FFSelectionApiListItem(object oFFSelectionApiListItem)
        {
            m_oFFSelectionApiListItem = oFFSelectionApiListItem;
        }

        public String Description
        {
            get
            {
                // Conversions.ToString converts numeric or other values to text by Visual Basic
                // rules rather than by calling ToString directly.
                return Conversions.ToString(NewLateBinding.LateGet(m_oFFSelectionApiListItem, null, "Description", new object[]
                {

                }, null, null, null));
            }
        }

        public InquiryTradeType InquiryTradeType
        {
            get
            {
                // The cast is unchecked: 0 is Kauf, 1 is Miete and 2 is KaufMiete, and any other
                // integer passes through as an unnamed value.
                return (InquiryTradeType)Conversions.ToInteger(NewLateBinding.LateGet(m_oFFSelectionApiListItem, null, "InquiryTradeType", new object[]
                {

                }, null, null, null));
            }
        }

        public DocumentType DocumentType
        {
            get
            {
                // The enum has no explicit numbers, so its members count up from Nothing = 0. A
                // returned 1 becomes Langexposé and a returned 6 becomes Insertion4.
                return (DocumentType)Conversions.ToInteger(NewLateBinding.LateGet(m_oFFSelectionApiListItem, null, "DocumentType", new object[]
                {

                }, null, null, null));
            }
        }

        public string FromCity
        {
            get
            {
                return Conversions.ToString(NewLateBinding.LateGet(m_oFFSelectionApiListItem, null, "FromCity", new object[]
                {

                }, null, null, null));
            }
        }

        public Guid EstateDSN
        {
            get
            {
                Guid result;

                // As in FFSelectionApiList, the member is read twice, once for the comparison and
                // once for parsing. An unparsable value throws FormatException from the Guid
                // constructor.
                if (NewLateBinding.LateGet(m_oFFSelectionApiListItem, null, "EstateDSN", new object[]
                    {

                }, null, null, null).ToString().Equals("00000000-0000-0000-0000-000000000000"))
                {
                    result = Guid.Empty;
                }
                else
                {
                    result = new Guid(NewLateBinding.LateGet(m_oFFSelectionApiListItem, null, "EstateDSN", new object[]
                            {

                            }, null, null, null).ToString());
                }

                return result;
            }
        }

        public Guid InquiryDSN
        {
            get
            {
                Guid result;

                // Uses the same two-read pattern for the inquiry member.
                if (NewLateBinding.LateGet(m_oFFSelectionApiListItem, null, "InquiryDSN", new object[]
                    {

                }, null, null, null).ToString().Equals("00000000-0000-0000-0000-000000000000"))
                {
                    result = Guid.Empty;
                }
                else
                {
                    result = new Guid(NewLateBinding.LateGet(m_oFFSelectionApiListItem, null, "InquiryDSN", new object[]
                            {

                            }, null, null, null).ToString());
                }

                return result;
            }
        }

        public Guid AddressDSN
        {
            get
            {
                Guid result;

                // Uses the same two-read pattern for the address member.
                if (NewLateBinding.LateGet(m_oFFSelectionApiListItem, null, "AddressDSN", new object[]
                    {

                }, null, null, null).ToString().Equals("00000000-0000-0000-0000-000000000000"))
                {
                    result = Guid.Empty;
                }
                else
                {
                    result = new Guid(NewLateBinding.LateGet(m_oFFSelectionApiListItem, null, "AddressDSN", new object[]
                            {

                            }, null, null, null).ToString());
                }

                return result;
            }
        }
    }
}
