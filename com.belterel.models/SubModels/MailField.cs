using System.Runtime.Serialization;
namespace com.belterel.models.SubModels
{
    /// <summary>
    /// Derzeit genutzt in FFObjects RecipientList um die verschiedenen Formate von Mail-Adressen zu parsen.
    /// </summary>
    public class MailField
    {
        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Name { get; set; }

        public MailField() { }

        public MailField(string eMail) => CleanupAndConstruct(eMail ?? string.Empty);

        public MailField(string eMail, string name)
        {
            Email = CleanUpEMailAddress(eMail ?? string.Empty);
            Name = CleanUpMailAddressName(name ?? string.Empty);
        }

        private void CleanupAndConstruct(string mailAddress)
        {
            mailAddress = mailAddress.Trim();
            string email = CleanUpEMailAddress(mailAddress);
            string name = null;

            int lastSpace = mailAddress.LastIndexOf(' ');
            if (lastSpace >= 0)
            {
                email = CleanUpEMailAddress(mailAddress.Substring(lastSpace + 1).Trim());
                name = CleanUpMailAddressName(mailAddress.Substring(0, lastSpace));
            }

            Email = email;
            Name = name;
        }

        private string CleanUpEMailAddress(string email)
        {
            string[] invalidChars = { "<", ">"};
            foreach (string invalidChar in invalidChars)
            {
                email = email.Replace(invalidChar, "");
            }

            return email.Trim();
        }

        private string CleanUpMailAddressName(string name)
        {
            // Names also lose square and round brackets and double quotes, while addresses lose
            // only < and >.
            string[] invalidChars = { "<", ">", "[", "]", "(", ")", "\"" };
            foreach (string invalidChar in invalidChars)
            {
                name = name.Replace(invalidChar, "");
            }

            return name.Trim();
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
                return $"\"{Name}\" <{Email}>";

            return Email;
        }
    }
}
