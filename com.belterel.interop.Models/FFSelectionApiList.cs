/*
 * Wraps a selection object that is only known at runtime and exposes its members as typed .NET
 * properties and methods. Every member forwards to NewLateBinding.LateGet on the stored object,
 * names the target member by string, and converts the returned value with the Visual Basic
 * Conversions helpers or by casting to the enums in this namespace. Guid arguments are sent as
 * strings, and Guid results come back as text that is then parsed. The lookup methods wrap the
 * returned element in a FFSelectionApiListItem, or return null when the target returns null, and
 * they rethrow failures with a German message.
 */
using System;


using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace com.belterel.interop.Models
{
    public class FFSelectionApiList
    {
        /// <summary>
        /// Public and set only by the constructor here. Every member name used below is resolved
        /// against this object at call time, so a misspelt name or a missing member only shows up
        /// as a runtime exception from LateGet.
        /// </summary>
        public object m_oFFSelectionApiList;

        /// <summary>
        /// Stores the object as given, with no type or null check.
        /// </summary>
        public FFSelectionApiList(object oFFSelectionApiList)
        {
            m_oFFSelectionApiList = oFFSelectionApiList;
        }

        public int Count
        {
            get
            {
                // The empty argument array makes this a parameterless property read.
                // Conversions.ToInteger accepts numeric or numeric-string results, so a
                // non-numeric value throws here.
                return Conversions.ToInteger(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "Count", new object[]
                {

                }, null, null, null));
            }
        }
        public SelectionType SelectionType
        {
            get
            {
                // The integer is cast straight to SelectionType with no range check. A returned 3
                // gives SelectionInquiryWithoutAd, while a returned 9 yields an unnamed enum value
                // rather than an error.
                return (SelectionType)Conversions.ToInteger(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "SelectionType", new object[]
                {

                }, null, null, null));
            }
        }

        /// <summary>
        /// Returned as a plain int rather than as the CurrentView enum. Callers can cast it
        /// themselves, where 0 maps to List and 3 maps to Map.
        /// </summary>
        public int CurrentView
        {
            get
            {
                return Conversions.ToInteger(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "CurrentView", new object[]
                {

                }, null, null, null));
            }
        }

        public bool BookActOnShortOffer
        {
            get
            {
                // Conversions.ToBoolean follows Visual Basic rules, so any non-zero numeric result
                // counts as true.
                return Conversions.ToBoolean(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "BookActOnShortOffer", new object[]
                {

                }, null, null, null));
            }
        }

        public Guid CurrentEstateDsn
        {
            get
            {
                Guid result;

                // The target member is read twice, once for this string comparison and again for
                // parsing, so each access makes two independent late-bound calls. When the text
                // matches, Guid.Empty is returned without parsing.
                if (NewLateBinding.LateGet(m_oFFSelectionApiList, null, "CurrentEstateDsn", new object[]
                    {
                    
                }, null, null, null).ToString().Equals("00000000-0000-0000-0000-000000000000"))
                {
                    result = Guid.Empty;
                }
                else
                {
                    // The Guid constructor parses the returned text and throws FormatException if
                    // it is not a recognised Guid format.
                    result = new Guid(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "CurrentEstateDsn", new object[]
                            {

                            }, null, null, null).ToString());
                }

                return result;
            }
        }

        public Guid CurrentInquiryDsn
        {
            get
            {
                Guid result;

                // Uses the same two-read pattern as CurrentEstateDsn, applied to the inquiry
                // member.
                if (NewLateBinding.LateGet(m_oFFSelectionApiList, null, "CurrentInquiryDsn", new object[]
                    {

                }, null, null, null).ToString().Equals("00000000-0000-0000-0000-000000000000"))
                {
                    result = Guid.Empty;
                }
                else
                {
                    result = new Guid(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "CurrentInquiryDsn", new object[]
                            {

                            }, null, null, null).ToString());
                }

                return result;
            }
        }

        public Guid CurrentAddressDsn
        {
            get
            {
                Guid result;

                // Uses the same two-read pattern, applied to the address member.
                if (NewLateBinding.LateGet(m_oFFSelectionApiList, null, "CurrentAddressDsn", new object[]
                    {

                }, null, null, null).ToString().Equals("00000000-0000-0000-0000-000000000000"))
                {
                    result = Guid.Empty;
                }
                else
                {
                    result = new Guid(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "CurrentAddressDsn", new object[]
                            {

                            }, null, null, null).ToString());
                }

                return result;
            }
        }

        public FFSelectionApiListItem GetListItemByIndex(int index)
        {
            try
            {
                // The bool array turns on copy-back for the single argument, so if the target
                // takes the index by reference, a changed value is written back into the argument
                // array, not into the caller's index variable. The result is wrapped without a
                // null check.
                return new FFSelectionApiListItem(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "GetListItemByIndex", new object[]
                {
                    index
                }, null, null, new bool[]
                {
                    true
                }));
            }
            catch (Exception ex)
            {
                // Records the exception for the Visual Basic Err object before rethrowing.
                ProjectData.SetProjectError(ex);
                // The new exception keeps the original as InnerException and appends its message
                // to the German text.
                throw new Exception(string.Format("Es ist ein Fehler beim Zugriff auf ein Element der Selection aufgetreten. Ursache: {0}", ex.Message), ex);
            }
        }

        public FFSelectionApiListItem GetListItemByDSN(Guid dsn)
        {
            try
            {
                // The Guid is sent in its default hyphenated string form. The lookup runs once to
                // test for null and again to build the wrapper, so each hit costs two late-bound
                // calls.
                if (NewLateBinding.LateGet(m_oFFSelectionApiList, null, "GetListItemByDSN", new object[]
                    {
                    dsn.ToString()
                }, null, null, null) != null)
                {
                    return new FFSelectionApiListItem(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "GetListItemByDSN", new object[]
                            {
                        dsn.ToString()
                            }, null, null, null));
                }
                else
                {
                    // A miss is reported as null, not as an exception.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any failure from either lookup call, including the null test, is wrapped the
                // same way as in GetListItemByIndex.
                ProjectData.SetProjectError(ex);
                throw new Exception(string.Format("Es ist ein Fehler beim Zugriff auf ein Element der Selection aufgetreten. Ursache: {0}", ex.Message), ex);
            }
        }

        public FFSelectionApiListItem GetListItemByAddressDSN(Guid dsn)
        {
            try
            {
                // Uses the same test-then-repeat lookup as GetListItemByDSN, against the address
                // lookup member.
                if (NewLateBinding.LateGet(m_oFFSelectionApiList, null, "GetListItemByAddressDSN", new object[]
                    {
                    dsn.ToString()
                }, null, null, null) != null)
                {
                    return new FFSelectionApiListItem(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "GetListItemByAddressDSN", new object[]
                            {
                        dsn.ToString()
                            }, null, null, null));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                throw new Exception(string.Format("Es ist ein Fehler beim Zugriff auf ein Element der Selection aufgetreten. Ursache: {0}", ex.Message), ex);
            }
        }

        public FFSelectionApiListItem GetListItemByEstateDSN(Guid dsn)
        {
            try
            {
                // Uses the same test-then-repeat lookup, against the estate lookup member.
                if (NewLateBinding.LateGet(m_oFFSelectionApiList, null, "GetListItemByEstateDSN", new object[]
                    {
                    dsn.ToString()
                }, null, null, null) != null)
                {
                    return new FFSelectionApiListItem(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "GetListItemByEstateDSN", new object[]
                            {
                        dsn.ToString()
                            }, null, null, null));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                throw new Exception(string.Format("Es ist ein Fehler beim Zugriff auf ein Element der Selection aufgetreten. Ursache: {0}", ex.Message), ex);
            }
        }

        public FFSelectionApiListItem GetListItemByInquiryDSN(Guid dsn)
        {
            try
            {
                // Uses the same test-then-repeat lookup, against the inquiry lookup member.
                if (NewLateBinding.LateGet(m_oFFSelectionApiList, null, "GetListItemByInquiryDSN", new object[]
                    {
                    dsn.ToString()
                }, null, null, null) != null)
                {
                    return new FFSelectionApiListItem(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "GetListItemByInquiryDSN", new object[]
                            {
                        dsn.ToString()
                            }, null, null, null));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                throw new Exception(string.Format("Es ist ein Fehler beim Zugriff auf ein Element der Selection aufgetreten. Ursache: {0}", ex.Message), ex);
            }
        }

        public bool ContainsByDSN(Guid dsn)
        {
            // Unlike the GetListItemBy methods, the Contains methods have no try block, so errors
            // from the target propagate without the German wrapper.
            return Conversions.ToBoolean(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "ContainsByDSN", new object[]
            {
                dsn.ToString()
            }, null, null, null));
        }

        public bool ContainsByAddressDSN(Guid dsn)
        {
            return Conversions.ToBoolean(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "ContainsByAddressDSN", new object[]
            {
                dsn.ToString()
            }, null, null, null));
        }

        public bool ContainsByEstateDSN(Guid dsn)
        {
            return Conversions.ToBoolean(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "ContainsByEstateDSN", new object[]
            {
                dsn.ToString()
            }, null, null, null));
        }

        public bool ContainsByInquiryDSN(Guid dsn)
        {
            return Conversions.ToBoolean(NewLateBinding.LateGet(m_oFFSelectionApiList, null, "ContainsByInquiryDSN", new object[]
            {
                dsn.ToString()
            }, null, null, null));
        }
    }
}
