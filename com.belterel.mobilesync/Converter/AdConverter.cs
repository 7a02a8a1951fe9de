/*
 * Converts contacts both ways between the application's Address entities and vCards read through a
 * CardDAV client. ConvertToLeftItem builds an Address from a card, starting from the stored
 * address when one is linked, and for a linked address returns null unless a relevant field
 * changed. ConvertToRightItem builds a new vCard from the linked Address, compares it with the
 * card currently on the server, and returns null when they match. Private helpers map delivery
 * addresses, phone numbers and the contact picture. Both directions key on the Address DSN, which
 * becomes the card's UniqueId and the link of the picture blob.
 */
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.models;
using System.Collections.Generic;
using CardDav;
using Thought.vCards;
using com.belterel.mobilesync.artifacts;
using System;
using System.Linq;
using System.Diagnostics.Contracts;
using com.belterel.models.Helper;
using com.belterel.mobilesync.artifacts.Models.Base;
using System.Drawing;
using com.belterel.mobilesync.elnevik;
using NLog;

namespace com.belterel.mobilesync.Converter
{
    /// <summary>
    /// Class to convert ff addresses to vCards and vice-versa.
    /// </summary>
    public class AdConverter : BaseConverter<Address>
    {
        /// <summary>
        /// Written to only when fetching the server card in ConvertToRightItem throws.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Converts an AddressSyncModel to a ff address
        /// </summary>
        /// <param name="model">The AddressSyncModel</param>
        /// <param name="davClient">DavClient for vcf-reading.</param>
        /// <param name="elneVik">ElneVik to ff database.</param>
        /// <param name="card"></param>
        /// <returns>The mapped ff address</returns>
        public Address ConvertToLeftItem(AddressSyncModel model, Client davClient, ElneVik elneVik, vCard card = null)
        {


            // The new entity is seeded from the stored address when one is found and then
            // overwritten with card values, so fields the card does not carry keep their stored
            // values.
            Address ad = elneVik.Dal.Address.NewEntity();
            Address oldAddress = model.LeftEntity.Value as Address;

            if (oldAddress == null)
            {
                // Fallback when the sync model has no loaded left entity: the link is found by the
                // server item id, and the model's LeftItemId is pointed at the DSN of the address
                // found.
                var oSyncModel = elneVik.MobileSyncDao.Address.GetByRightItemId(model.RightItemId);
                if (oSyncModel?.LeftEntity.Value != null)
                {
                    oldAddress = oSyncModel.LeftEntity.Value as Address;
                    model.LeftItemId = oldAddress.DSN;
                }
            }
            if (oldAddress != null)
            {
                // Seeds ad from the stored address through the base class helper; oldAddress
                // itself is kept unchanged so it can be compared with ad further down.
                CopyObject(oldAddress, ad, elneVik.Dal, null, new string[0]);
            }
            else
            {
                // Only addresses created by sync get this keyword, stamped with local time.
                ad.Keyword2 = "Sync: " + DateTime.Now;
            }

            if (card == null)
            {
                // The card is fetched only when the caller did not pass one, which saves a second
                // request for callers that already hold it.
                card = davClient.GetThoughtVCard(model.DavElement.DavName);
            }
            // The server's modification time is stored as local time; for an existing address it
            // is copied over only when a change is detected.
            ad.Modified = model.DavElement.Modified.ToLocalTime();
            string Notes = string.Empty;
            // Notes are trimmed and concatenated with no separator, so notes "a " and " b" give
            // "ab".
            foreach (vCardNote note in card.Notes)
            {
                Notes += note.Text.Trim();
            }
            ad.Note = Notes.ReplaceToFF();
            SetSyncItemAddress(card.DeliveryAddresses, ad);

            // CRLF is first collapsed to LF so existing CRLF pairs are not doubled, then every LF
            // is expanded: "A\r\nB\nC" becomes "A\nB\nC" and then "A\r\nB\r\nC". An empty
            // organization leaves the seeded company as it was.
            string company = card.Organization.Replace("\r\n", "\n").Replace("\n", "\r\n");
            if (!string.IsNullOrEmpty(company))
            {
                ad.Company = company;
            }


            // Gender fills the salutation only when none was seeded: Female gives "Frau", Male
            // gives "Herr", anything else leaves it empty. ConvertToRightItem maps the same two
            // strings back.
            if (string.IsNullOrEmpty(ad.Salutation))
            {
                switch (card.Gender)
                {
                    case vCardGender.Female:
                        ad.Salutation = "Frau";
                        break;
                    case vCardGender.Male:
                        ad.Salutation = "Herr";
                        break;
                    default:
                        break;
                }
            }
            if (ad.Titel == null)
            {
                ad.Titel = new List<string>();
            }

            // The title list is rebuilt from the card on every call, so titles removed on the
            // server also disappear here.
            ad.Titel.Clear();
            string fullTitle = card.Title.GetStringValue();
            var namePrefix = card.NamePrefix.GetStringValue();
            // The card title is kept as a title only if its upper-case form contains none of HERR,
            // FRAU, SEHR or LIEBER. With prefix "Dr. Prof." and title "Dr.", the words become
            // ["Dr.", "Prof."] and "Dr." is not added twice; a title "Herr Dr." is dropped
            // entirely.
            if (!string.IsNullOrEmpty(fullTitle))
            {
                if (string.IsNullOrEmpty(namePrefix))
                {
                    if (!(fullTitle.ToUpper().Contains("HERR") || fullTitle.ToUpper().Contains("FRAU")
                      || fullTitle.ToUpper().Contains("SEHR") || fullTitle.ToUpper().Contains("LIEBER")))
                    {
                        ad.Titel.Add(fullTitle);
                    }
                }
                else
                {
                    // The prefix is split on spaces with empty entries removed, which undoes the
                    // space-joining of titles done in ConvertToRightItem.
                    foreach (var namePrefixElement in namePrefix.Split(new[] { ' ' },
                        StringSplitOptions.RemoveEmptyEntries))
                    {
                        ad.Titel.Add(namePrefixElement);
                    }

                    if (!(fullTitle.ToUpper().Contains("HERR") || fullTitle.ToUpper().Contains("FRAU")
                       || fullTitle.ToUpper().Contains("SEHR") || fullTitle.ToUpper().Contains("LIEBER"))
                       && !ad.Titel.Contains(fullTitle))
                    {
                        ad.Titel.Add(fullTitle);
                    }
                }


            }
            else if (!string.IsNullOrEmpty(namePrefix))
            {
                foreach (var namePrefixElement in namePrefix.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    ad.Titel.Add(namePrefixElement);
                }
            }
            // Given names are refilled from AdditionalNames as one unsplit entry, so "Anna Maria"
            // stays a single element.
            ad.Givennames.Clear();
            // FirstName is only replaced when the card has a given name; otherwise the seeded
            // value stays.
            if (!string.IsNullOrEmpty(card.GivenName)) ad.FirstName =
                  card.GivenName.GetStringValue();
            if (!string.IsNullOrEmpty(card.AdditionalNames))
                ad.Givennames.Add(card.AdditionalNames.GetStringValue());

            // Unlike FirstName, the surname is taken from the card unconditionally.
            ad.Surname = card.FamilyName.GetStringValue();
            // Falls Zusatz Felder vorhanden sind z.B: "von der Sonne"

            foreach (vCardWebsite web in card.Websites)
            {
                // When the card has several websites, the last one wins.
                ad.Website = web.Url;
            }
            // Starts as a copy of the stored additional addresses; if the card has no email
            // addresses, this list and the primary Email are left unchanged.
            var tempMails = ad.AdditionalEmail.Cast<string>().ToList();
            if (card.EmailAddresses.Count > 0)
            {
                // Email is reset so that the first non-empty card address becomes primary; if
                // every card address is empty, Email stays empty.
                ad.Email = "";
                //the card carries the first four additional addresses: those left out of it were removed, the later ones stay behind the card's
                var laterMails = tempMails.Skip(4).ToList();
                tempMails.Clear();
                foreach (vCardEmailAddress emailaddr in card.EmailAddresses)
                {
                    if (!string.IsNullOrEmpty(emailaddr.Address))
                    {
                        if (string.IsNullOrEmpty(ad.Email))
                        {
                            ad.Email = emailaddr.Address;
                        }
                        else
                        {
                            if (!tempMails.Contains(emailaddr.Address))
                            {
                                tempMails.Add(emailaddr.Address);
                            }
                        }
                    }
                }
                // Example: stored additional [a,b,c,d,e], card addresses p, b, x gives Email p,
                // the loop yields [b,x], and the kept later address e is appended to give [b,x,e].
                tempMails.AddRange(laterMails.Where(m => !tempMails.Contains(m)));
            }
            ad.AdditionalEmail = tempMails;
            // SetSyncItemPhoneNumber reuses oldAddress phone entries whose digits did not change,
            // so their descriptions survive.
            var Phone_IsEqual = true;
            SetSyncItemPhoneNumber(ref Phone_IsEqual, card.Phones, ad, oldAddress);
            // Replaces the picture with the card's first photo, or clears it when the card has
            // none.
            SetSyncItemAttachment(card, ad, elneVik.Dal);
            if (oldAddress != null)
            {
                // Properties handed to the base class comparison; titles, given names and picture
                // bytes are compared separately in the condition below.
                var attributeNames = new[]
                    {
                        "Note","Street","City","CountryPostalCode","District","Country",
                        "Company","Salutation","Surname", "Website", "Email", "AdditionalEmail","PhoneNumbers", "FaxNumber"
                    };
                //Check for updated modified datetime and set modified if one of the address relevanten properties has changed.
                if (CompareAndCopyWhenChanged(ad, oldAddress, elneVik.Dal, attributeNames)
                    || string.Join(" ", ad.Titel.Concat(ad.Givennames)) != string.Join(" ", oldAddress.Titel.Concat(oldAddress.Givennames))
                    || !(ad.ContactPicture.Value?.FileData.Value ?? new byte[0]).SequenceEqual(oldAddress.ContactPicture.Value?.FileData.Value ?? new byte[0]))
                {
                    // On a change, the stored entity is updated and returned instead of ad, so the
                    // caller keeps working with the existing record. A missing picture compares as
                    // an empty byte array, so null and empty count as equal.
                    elneVik.Dal.Address.GetTitelList().SetTitlesAndGivenNames(oldAddress, ad.Name);
                    oldAddress.Givennames = ad.Givennames;
                    oldAddress.Titel = ad.Titel;
                    oldAddress.Birthday = ad.Birthday;
                    oldAddress.Modified = ad.Modified;
                    oldAddress.ContactPicture.Value = ad.ContactPicture.Value;
                    return oldAddress;
                }
                // Null tells the caller that a linked address had no relevant change; new
                // addresses are always returned.
                return null;
            }

            return ad;

        }

        /// <summary>
        /// Builds a complete new card from the linked Address and fetches the server's card only
        /// for comparison. It returns null when both agree on the general comparison, on non-blank
        /// phones, on email addresses and on the first note ignoring line breaks. Otherwise it
        /// returns the new card with the stored picture attached and invalid characters removed.
        /// </summary>
        public vCard ConvertToRightItem(AddressSyncModel model, Client davClient, IDal Dal)
        {
            Address adr = model.LeftEntity.Value as Address;
            vCard tmpCardFromRightItemService = new vCard();
            vCard myclone = new vCard();
            // The DSN becomes the card UID and is also put on the fetched card, so the UID cannot
            // make the comparison below differ.
            myclone.UniqueId = adr.DSN.ToString();
            try
            {
                if (model.DavElement != null)
                {
                    // If this call throws, the error is only logged, and the comparison below runs
                    // against the empty card created above.
                    tmpCardFromRightItemService = davClient.GetThoughtVCard(model.DavElement.DavName);
                    tmpCardFromRightItemService.UniqueId = myclone.UniqueId;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            // Years before 1900 are treated as an unset date, and the current UTC time is used
            // instead.
            if (adr.Modified.Year < 1900)
            {
                myclone.RevisionDate = DateTime.UtcNow;
            }
            else
            {
                myclone.RevisionDate = adr.Modified.ToUniversalTime();
            }

            // This writes the empty note back onto the entity itself, not only onto the card.
            if (adr.Note == null) adr.Note = "";


            // CRLF becomes LF and trailing LFs are dropped, so "a\r\nb\r\n" becomes "a\nb".
            var tmpNote = new vCardNote(adr.Note.Replace("\r\n", "\n").TrimEnd('\n')) { };
            myclone.Notes.Add(tmpNote);

            //Address info
            vCardDeliveryAddress add = new vCardDeliveryAddress();
            // Only non-empty parts are set, yet one delivery address is always added, even when
            // every part is empty.
            if (!string.IsNullOrEmpty(adr.Street)) add.Street = adr.Street;
            if (!string.IsNullOrEmpty(adr.City)) add.City = adr.City;
            if (!string.IsNullOrEmpty(adr.District)) add.Region = adr.District;
            if (!string.IsNullOrEmpty(adr.CountryPostalCode)) add.PostalCode = adr.CountryPostalCode;
            if (!string.IsNullOrEmpty(adr.Country)) add.Country = adr.Country;




            //Civil address
            myclone.DeliveryAddresses.Clear();
            myclone.DeliveryAddresses.Add(add);
            myclone.Organization = adr.Company?.RemoveInvalidChars();

            // The reverse of the mapping in ConvertToLeftItem; any other salutation leaves the
            // gender unset.
            if (!string.IsNullOrEmpty(adr.Salutation))
                switch (adr.Salutation)
                {
                    case "Herr":
                        myclone.Gender = vCardGender.Male;
                        break;
                    case "Frau":
                        myclone.Gender = vCardGender.Female;
                        break;
                }
            //Falls TitelListe nicht null ist. 
            if (adr.Titel != null)
            {
                // Titles are joined with single spaces, so ["Dr.", "Prof."] gives "Dr. Prof."; the
                // trailing space is trimmed after the loop.
                foreach (string tit in adr.Titel)
                {
                    if (!string.IsNullOrEmpty(tit))
                    {
                        myclone.NamePrefix = myclone.NamePrefix + tit + " ";
                    }
                }
                myclone.NamePrefix = myclone.NamePrefix.Trim();

            }
            if (!string.IsNullOrEmpty(adr.FirstName)) myclone.GivenName = adr.FirstName.GetStringValue();

            if (adr.Givennames != null)
            {
                // Given names equal to FirstName are skipped so the first name is not repeated
                // among the additional names.
                foreach (string givenname in adr.Givennames)
                {
                    if (!string.IsNullOrEmpty(givenname) && givenname != adr.FirstName)
                    {
                        myclone.AdditionalNames = myclone.AdditionalNames + givenname + " ";
                    }
                }
                myclone.AdditionalNames = myclone.AdditionalNames.Trim();

            }
            if (!string.IsNullOrEmpty(adr.Surname)) myclone.FamilyName = adr.Surname.GetStringValue();


            if (!string.IsNullOrEmpty(adr.FirstName) || !string.IsNullOrEmpty(adr.Surname))
            {
                // Example: prefix "Dr.", first "Anna", no additional names, family "Muster" gives
                // "Dr. Anna Muster"; without a prefix, the leading space is removed by Trim.
                string formatedName = myclone.NamePrefix + " " + adr.FirstName;
                formatedName += string.IsNullOrEmpty(myclone.AdditionalNames) ? myclone.AdditionalNames : " " + myclone.AdditionalNames;
                formatedName += string.IsNullOrEmpty(myclone.FamilyName) ? myclone.FamilyName : " " + myclone.FamilyName;
                myclone.FormattedName = formatedName.Trim();
            }

            //URL
            var franchiseWebsites = myclone.Websites.Where(p => p.WebsiteType == vCardWebsiteTypes.Work).ToList();
            if (franchiseWebsites.Count > 0)
            {
                if (!string.IsNullOrEmpty(adr.Website)) //update Url when available
                {
                    franchiseWebsites[0].Url = adr.Website;
                }
            }
            else
            {
                myclone.Websites.Add(new vCardWebsite(adr.Website, vCardWebsiteTypes.Work));
            }
            var additionalEmailAddresses = new List<vCardEmailAddress>();
            // The primary address is typed Internet and the first four additional ones are typed
            // AttMail, X400, AOL and AOL. Later ones are not written, which is why
            // ConvertToLeftItem keeps entries past the fourth.
            if (!string.IsNullOrEmpty(adr.Email))
            {
                myclone.EmailAddresses.Add(new vCardEmailAddress(adr.Email, vCardEmailAddressType.Internet));
            }
            if (adr.AdditionalEmail.Count > 0)
            {
                myclone.EmailAddresses.Add(new vCardEmailAddress(adr.AdditionalEmail[0], vCardEmailAddressType.AttMail));
            }
            if (adr.AdditionalEmail.Count > 1)
            {
                myclone.EmailAddresses.Add(new vCardEmailAddress(adr.AdditionalEmail[1], vCardEmailAddressType.X400));
            }
            if (adr.AdditionalEmail.Count > 2)
            {
                myclone.EmailAddresses.Add(new vCardEmailAddress(adr.AdditionalEmail[2], vCardEmailAddressType.AOL));
            }
            if (adr.AdditionalEmail.Count > 3)
            {
                myclone.EmailAddresses.Add(new vCardEmailAddress(adr.AdditionalEmail[3], vCardEmailAddressType.AOL));
            }


            if (adr.PhoneNumbers != null)
            {
                // Each phone slot maps to a vCard type that GetPhoneType maps back to the same
                // slot. Unknown keys are written as IPhone, which on the way back lands in the
                // first free slot of the default branch.
                foreach (KeyValuePair<int, PhoneEntry> entry in adr.PhoneNumbers)
                {
                    if (entry.Value != null)
                    {
                        switch (entry.Key)
                        {
                            case (int)models.Enums.PhoneType.Work:
                                myclone.Phones.Add(new vCardPhone(entry.Value.FormatedNumber.Trim(), vCardPhoneTypes.Work));
                                break;
                            case (int)models.Enums.PhoneType.Home:
                                myclone.Phones.Add(new vCardPhone(entry.Value.FormatedNumber.Trim(), vCardPhoneTypes.Home));
                                break;
                            case (int)models.Enums.PhoneType.Mobil:
                                myclone.Phones.Add(new vCardPhone(entry.Value.FormatedNumber.Trim(), vCardPhoneTypes.Cellular));
                                break;
                            case (int)models.Enums.PhoneType.Pager:
                                myclone.Phones.Add(new vCardPhone(entry.Value.FormatedNumber.Trim(), vCardPhoneTypes.MessagingService));
                                break;
                            case (int)models.Enums.PhoneType.Other:
                                myclone.Phones.Add(new vCardPhone(entry.Value.FormatedNumber.Trim(), vCardPhoneTypes.BBS));
                                break;
                            case (int)models.Enums.PhoneType.Other1:
                                myclone.Phones.Add(new vCardPhone(entry.Value.FormatedNumber.Trim(), vCardPhoneTypes.Voice));
                                break;
                            case (int)models.Enums.PhoneType.Other2:
                                myclone.Phones.Add(new vCardPhone(entry.Value.FormatedNumber.Trim(), vCardPhoneTypes.Car));
                                break;
                            case (int)models.Enums.PhoneType.Other3:
                                myclone.Phones.Add(new vCardPhone(entry.Value.FormatedNumber.Trim(), vCardPhoneTypes.Pager));
                                break;
                            default:
                                myclone.Phones.Add(new vCardPhone(entry.Value.FormatedNumber.Trim(), vCardPhoneTypes.IPhone));
                                break;
                        }
                    }
                }
            }
            var FaxEntry = adr.FaxNumber;
            // The fax is added only when its formatted number is non-empty.
            if (FaxEntry != null)
            {
                if (!string.IsNullOrEmpty(FaxEntry.FormatedNumber)) myclone.Phones.Add(new vCardPhone(FaxEntry.FormatedNumber.Trim(), vCardPhoneTypes.Fax));
            }
            if (tmpCardFromRightItemService != null)
            {
                // The birth date is copied across so it never counts as a difference in the
                // comparison.
                tmpCardFromRightItemService.BirthDate = myclone.BirthDate;
                if (Misc.IsEqual(tmpCardFromRightItemService, myclone))
                {
                    // Phones with blank numbers are left out before comparing, so entries built
                    // from empty numbers do not make the lists differ; exceptions while copying
                    // are ignored.
                    vCardPhoneCollection testCard = new vCardPhoneCollection();
                    if (myclone.Phones != null)
                    {
                        try
                        {
                            foreach (var p in myclone.Phones.Where(p => p != null && !string.IsNullOrWhiteSpace(p.FullNumber)).ToList())
                            {
                                testCard.Add(p);
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (Misc.IsEqual(tmpCardFromRightItemService.Phones, testCard)
                        && Misc.IsEqual(tmpCardFromRightItemService.EmailAddresses, myclone.EmailAddresses))
                    {
                        // Only the first note of each card is compared, with CR and LF removed, so
                        // differences in line breaks alone count as equal.
                        var tmpStringLeft = "";
                        var tmpStringRight = "";
                        if (tmpCardFromRightItemService.Notes != null && tmpCardFromRightItemService.Notes.FirstOrDefault() != null)
                        {
                            tmpStringLeft = tmpCardFromRightItemService.Notes.FirstOrDefault().Text.Replace("\n", "").Replace("\r", "").Replace("\r\n", "");
                        }
                        if (myclone.Notes != null && myclone.Notes.FirstOrDefault() != null)
                        {
                            tmpStringRight = myclone.Notes.FirstOrDefault().Text.Replace("\n", "").Replace("\r", "").Replace("\r\n", "");
                        }
                        if (tmpStringLeft == tmpStringRight)
                        {
                            // Null signals that the server card already matches the address.
                            return null;
                        }
                    }
                }
            }


            // The photo is attached only after the comparison, so pictures never affect the
            // equality check.
            SetvCardAttachment(myclone, adr, Dal);

            // Invalid characters are stripped only after the comparison, so the comparison sees
            // the unsanitized values.
            myclone.FamilyName = myclone.FamilyName?.RemoveInvalidChars();
            myclone.GivenName = myclone.GivenName?.RemoveInvalidChars();
            myclone.NamePrefix = myclone.NamePrefix?.RemoveInvalidChars();
            myclone.Notes.ForEach(note =>
            {
                note.Text = note.Text?.RemoveInvalidChars();
            });
            return myclone;

        }

        /// <summary>
        /// Stores the delivery address info in the ff address
        /// </summary>
        /// <param name="addresses">The collection of delivery addresses</param>
        /// <param name="ad">The ff address</param>
        private void SetSyncItemAddress(vCardDeliveryAddressCollection addresses, Address ad)
        {
            // Precedence is home, then work, then any other address; within the same kind, the
            // later address overwrites the earlier one. Example: a work address followed by a home
            // address gives the home address, and so does home followed by work. With no addresses
            // at all, the seeded fields stay as they were.
            bool HomeIsEqual = false;
            bool WorkIsEqual = false;

            foreach (vCardDeliveryAddress tmpAddr in addresses)
            {
                if (tmpAddr.IsHome)
                {
                    ad.Street = tmpAddr.Street.GetStringValue();
                    ad.City = tmpAddr.City.GetStringValue();
                    ad.CountryPostalCode = tmpAddr.PostalCode.GetStringValue();
                    ad.District = tmpAddr.Region.GetStringValue();
                    ad.Country = tmpAddr.Country.GetStringValue();
                    HomeIsEqual = true;
                }
                else if (tmpAddr.IsWork)
                {
                    if (HomeIsEqual == false)
                    {
                        ad.Street = tmpAddr.Street.GetStringValue();
                        ad.City = tmpAddr.City.GetStringValue();
                        ad.CountryPostalCode = tmpAddr.PostalCode.GetStringValue();
                        ad.District = tmpAddr.Region.GetStringValue();
                        ad.Country = tmpAddr.Country.GetStringValue();
                        WorkIsEqual = true;
                    }
                }
                else if (tmpAddr.IsInternational || tmpAddr.IsParcel || tmpAddr.IsPostal || tmpAddr.IsDomestic)
                {
                    if (HomeIsEqual == false && WorkIsEqual == false)
                    {
                        ad.Street = tmpAddr.Street.GetStringValue();
                        ad.City = tmpAddr.City.GetStringValue();
                        ad.CountryPostalCode = tmpAddr.PostalCode.GetStringValue();
                        ad.District = tmpAddr.Region.GetStringValue();
                        ad.Country = tmpAddr.Country.GetStringValue();
                    }
                }
                else if (HomeIsEqual == false && WorkIsEqual == false)
                {
                    ad.Street = tmpAddr.Street.GetStringValue();
                    ad.City = tmpAddr.City.GetStringValue();
                    ad.CountryPostalCode = tmpAddr.PostalCode.GetStringValue();
                    ad.District = tmpAddr.Region.GetStringValue();
                    ad.Country = tmpAddr.Country.GetStringValue();
                }
            }
        }


        /// <summary>
        /// Setup Phonenumbers for new linked address
        /// </summary>
        /// <param name="phoneIsEqual"></param>
        /// <param name="numbers"></param>
        /// <param name="ad"></param>
        /// <param name="oldAdress"></param>
        private void SetSyncItemPhoneNumber(ref bool phoneIsEqual, vCardPhoneCollection numbers, Address ad,
            Address oldAdress)
        {
            // Makes sure the phone containers exist before slots are indexed and assigned below.
            if (ad.PhoneNumbers == null) ad.PhoneNumbers = new FFPhoneNumbers();
            if (ad.FaxNumber == null) ad.FaxNumber = new PhoneEntry();

            foreach (vCardPhone phoneNumber in numbers)
            {
                // Card types are first normalised, so combined or unusual types fall into one of
                // the cases below.
                var curType = GetPhoneType(phoneNumber.PhoneType);
                switch (curType)
                {
                    case vCardPhoneTypes.Home:
                        phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Home);
                        break;
                    case vCardPhoneTypes.Work:
                        phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Work);
                        break;
                    case vCardPhoneTypes.Fax:
                        // Fax numbers are compared by digits only. An unchanged fax reuses the old
                        // entry, and a changed one is rebuilt from the card's full number.
                        var CardNumber = Misc.GetNumbersOnly(phoneNumber.FullNumber);
                        if (oldAdress != null)
                        {
                            if (CardNumber != Misc.GetNumbersOnly(oldAdress.FaxNumber.ToFfDbString()))
                            {
                                ad.FaxNumber = FFPhoneNumbers.BuildPhoneEntry(phoneNumber.FullNumber);
                                phoneIsEqual = false;
                            }
                            else
                            {
                                ad.FaxNumber = oldAdress.FaxNumber;
                            }
                        }
                        else
                        {
                            ad.FaxNumber = FFPhoneNumbers.BuildPhoneEntry(phoneNumber.FullNumber);
                            phoneIsEqual = false;
                        }
                        break;
                    case vCardPhoneTypes.Cellular:
                        phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Mobil);
                        break;
                    case vCardPhoneTypes.BBS:
                        phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Other);
                        break;
                    case vCardPhoneTypes.Car:
                        phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Other2);
                        break;
                    case vCardPhoneTypes.MessagingService:
                        phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Pager);
                        break;
                    case vCardPhoneTypes.Voice:
                        phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Other1);
                        break;
                    case vCardPhoneTypes.Pager:
                        phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Other3);
                        break;
                    default:
                        //Check if Pager is empty
                        if (string.IsNullOrEmpty(ad.PhoneNumbers[(int)models.Enums.PhoneType.Pager].FormatedNumber))
                        {
                            phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Pager);
                        }
                        //Check if Other is empty
                        else if (string.IsNullOrEmpty(ad.PhoneNumbers[(int)models.Enums.PhoneType.Other].FormatedNumber))
                        {
                            phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Other);
                        }
                        //Check if Other1 is empty
                        else if (string.IsNullOrEmpty(ad.PhoneNumbers[(int)models.Enums.PhoneType.Other1].FormatedNumber))
                        {
                            phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Other1);
                        }
                        //Check if Other2 is empty
                        else if (string.IsNullOrEmpty(ad.PhoneNumbers[(int)models.Enums.PhoneType.Other2].FormatedNumber))
                        {
                            phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Other2);
                        }
                        //Check if Other3 is empty
                        else if (string.IsNullOrEmpty(ad.PhoneNumbers[(int)models.Enums.PhoneType.Other3].FormatedNumber))
                        {
                            phoneIsEqual = CheckAndSetPhone(phoneNumber.FullNumber, ad, oldAdress, models.Enums.PhoneType.Other3);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Set photo of the vCard to the ff address
        /// </summary>
        /// <param name="card"></param>
        /// <param name="ad"></param>
        protected void SetSyncItemAttachment(vCard card, Address ad, IDal Dal)
        {
            // A card without photos clears the picture, which counts as a change in
            // ConvertToLeftItem when the stored address had one.
            if (card.Photos.Count == 0)
            {
                ad.ContactPicture.Value = null;
                return;
            }
            // Only the first photo is used. It is encoded to bytes, reloaded with embedded colour
            // management and data validation, then encoded again.
            Bitmap myPics = card.Photos[0].GetBitmap();
            ImageConverter converter1 = new ImageConverter();

            var stream = new System.IO.MemoryStream((byte[])converter1.ConvertTo(myPics, typeof(byte[])));
            var img = Image.FromStream(stream, true, true);

            ImageConverter converter = new ImageConverter();
            var bytes = (byte[])converter.ConvertTo(img, typeof(byte[]));
            // The image is disposed before its stream, because an image loaded with
            // Image.FromStream needs that stream open for as long as the image is in use.
            img.Dispose();
            stream.Dispose();
            myPics.Dispose();
            // A new blob is created on every call and linked to the address through its DSN and
            // the table name "AD".
            var Blob = Dal.Blob.NewEntity();
            Blob.FileType = models.Enums.AttachmentType.ContactPicture;
            Blob.LinkDsn = ad.DSN;
            Blob.LinkTable = "AD";
            Blob.IsMailAttachment = false;
            Blob.FileData.Value = bytes;
            Blob.FileSize = bytes.Length;
            Blob.FileName = "ContactPicture.jpg";
            Blob.FileDate = DateTime.Now;
            ad.ContactPicture.Value = Blob;
        }

        protected void SetvCardAttachment(vCard card, Address ad, IDal Dal)
        {
            // The first blob returned for the DSN is used as the picture; with none, the card is
            // returned without changes.
            var existingBlob = Dal.Blob.GetBlobsByLinkDsn(ad.DSN).FirstOrDefault();
            if (existingBlob == null)
            {
                return;
            }
            if (card.Photos.Count > 0) //Delete existing
            {
                // Only the first existing photo is removed before the stored picture is added.
                card.Photos.RemoveAt(0);
            }


            var bytes = existingBlob.FileData.Value;
            // A blob without data leaves the card with no photo, since the old one was already
            // removed.
            if (bytes == null)
            {
                return;
            }
            var photo = new vCardPhoto(bytes);
            card.Photos.Add(photo);
        }

        /// <summary>
        /// Check and returns correct PhoneType for SyncItem
        /// </summary>
        /// <param name="types"></param>
        /// <returns> Correct Pone Type.</returns>
        private vCardPhoneTypes GetPhoneType(vCardPhoneTypes types)
        {
            // Matching works on the upper-case name string, so a combined type whose string names
            // several types is resolved by check order. Cellular wins over Fax, and Fax wins over
            // Work and Home. A type matching none of the checks, such as IPhone, returns Default.
            var tmpString = types.ToString().ToUpper();
            if (tmpString.Contains("CELL"))
                return vCardPhoneTypes.Cellular;
            if (tmpString.Contains("FAX"))
                return vCardPhoneTypes.Fax;
            if ((tmpString.Contains("WORK") && !tmpString.Contains("FAX") && !tmpString.Contains("CELL") && !tmpString.Contains("HOME")))
                return vCardPhoneTypes.Work;
            if (tmpString.Contains("HOME") && !tmpString.Contains("FAX") && !tmpString.Contains("CELL") && !tmpString.Contains("WORK"))
                return vCardPhoneTypes.Home;
            if (tmpString.Contains("MESSAGINGSERVICE"))
                return vCardPhoneTypes.MessagingService;
            if (tmpString.Contains("BBS") && !tmpString.Contains("FAX") && !tmpString.Contains("CELL") && !tmpString.Contains("WORK"))
                return vCardPhoneTypes.BBS;
            if (tmpString.Contains("CAR"))
                return vCardPhoneTypes.Car;
            if (tmpString.Contains("VOICE"))
                return vCardPhoneTypes.Voice;
            if (tmpString.Contains("PAGER"))
                return vCardPhoneTypes.Pager;
            return vCardPhoneTypes.Default;
        }

        /// <summary>
        /// Set PhoneNumbers of new address.
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <param name="newAddress"></param>
        /// <param name="oldAdress"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool CheckAndSetPhone(string cardNumber, Address newAddress, Address oldAdress, models.Enums.PhoneType type)
        {
            // Only digits are compared, so a card number like "+49 (30) 123" equals a stored entry
            // whose digits are 4930123.
            var CardNumber = Misc.GetNumbersOnly(cardNumber);
            if (oldAdress == null)
            {
                // The stored number is the digits-only form, not the card's original formatting.
                newAddress.PhoneNumbers.AddPhoneNumber(CardNumber, type);
                return false;
            }
            int iType = Convert.ToInt32(type);
            if (CardNumber != Misc.GetNumbersOnly(oldAdress.PhoneNumbers[iType].ToFfDbString()))
            {
                // On a changed number, the old slot's description is carried over to the new
                // entry; the method returns true only when the number is unchanged.
                newAddress.PhoneNumbers.AddPhoneNumber(CardNumber, type);
                if (!string.IsNullOrEmpty(oldAdress.PhoneNumbers[iType].Description))
                {
                    newAddress.PhoneNumbers[iType].Description = oldAdress.PhoneNumbers[iType].Description;
                }
                return false;
            }
            // An unchanged number reuses the old entry, keeping its formatting and description.
            newAddress.PhoneNumbers[iType] = oldAdress.PhoneNumbers[iType];
            return true;
        }


    }
}
