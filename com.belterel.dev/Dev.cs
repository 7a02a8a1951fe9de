/*
 * Holds process-wide static state for a Belterel session: a data-access object, an optional
 * application interop object, the install path and an app name. One of three Init overloads must
 * run before any property is read, and the properties throw "Not initialized." until then.
 * ApiBaseUrl and Logger build their values on first use and keep them. ContextDal hands out
 * per-user data-access objects cloned from the main one and cached by user. The attribute classes
 * and ControlTranslator turn keys and control texts into translations through the application's
 * language pack, and the attributes append keys that came back unchanged to a shared string.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.belterel.Interop;
using com.belterel.models;
using com.belterel.utils.MSSQL.Models;
using System.Data;
using com.belterel.utils;
using com.belterel.dal.Caching;
using Microsoft.Win32;
using com.belterel.dev.Interop.Impl;
using com.belterel.utils.Logging;
using Enums = com.belterel.models.Enums;

namespace com.belterel
{
    public static class Dev
    {
        #region Variable



        private static IDal _dal = null;
        private static IBelterelApplication _application = null;
        private static string _ffPath = string.Empty;
        public static LanguagePack LanguagePack = null;
        private static string _appName = "BelteRel .Net Application";
        /// <summary>
        /// Only the ByUserConfig overload of Init sets this flag, and it uses the flag to reuse the
        /// application it already created.
        /// </summary>
        private static bool IsInitialized = false;




        /// <summary>
        /// Created by the first call to Logger and reused afterwards; no Init overload resets it.
        /// </summary>
        internal static FFLogger fflogger = null;


        #endregion

        #region Properties



        /// <summary>
        /// Kept after the first non-blank read; a blank preference value means the lookup repeats
        /// on every access.
        /// </summary>
        private static string _apiBaseUrl;
        public static string ApiBaseUrl
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_apiBaseUrl))
                {
                    // Reads through Dal, so this throws "Not initialized." when no Init has run.
                    _apiBaseUrl = Dal.Ini.GetPreferenceValue(Enums.IniType.Dsn, "NETAPI.URL.INTERNAL", Guid.Empty);
                }
                return _apiBaseUrl;
            }
        }

        public static IDal Dal
        {
            get
            {
                if (_dal == null)
                {
                    throw (new Exception("Not initialized."));
                }
                return _dal;
            }
        }

        public static IBelterelApplication Application
        {
            get
            {
                if (_application == null)
                {
                    throw new Exception("Not initialized.");
                }
                return _application;
            }
        }

        public static string BelterelPath
        {
            get
            {
                // Only the ByPathConfig and ByUserConfig overloads set the path; after the
                // database overload of Init it keeps whatever value it had.
                if (_application == null && _dal == null)
                {
                    throw new Exception("Not initialized.");
                }
                return _ffPath;
            }
        }

        public static string Username
        {
            get
            {
                if (_application == null && _dal == null)
                {
                    throw new Exception("Not initialized.");
                }
                return _dal.CurrentUserName;
            }
        }

        public static Guid UserDsn
        {
            get
            {
                if (_application == null && _dal == null)
                {
                    throw new Exception("Not initialized.");
                }
                return _dal.CurrentUserDsn;
            }
        }

        #endregion 

        #region Methods



        public static FFLogger Logger()
        {
            // Builds the logger once from the install path, the app name and the current user and
            // company settings of the main data-access object; later calls return that same
            // instance even if Init runs again.
            return fflogger ?? (fflogger = FFLogger.Load(BelterelPath, _appName, _dal.CurrentUser, _dal.CompanySettings));
        }

        /// <summary>
        /// Connects directly to the database using the server credentials in the model; this
        /// overload sets neither the install path nor the application object.
        /// </summary>
        public static void Init(DataBaseModel database, string appName, string apiUserLoginName = "")
        {
            _dal = new Dal(database.Server.ServerName, database.Server.User, database.Server.Password ,database.Name, appName);
                          
            if (!string.IsNullOrEmpty(appName))
            {
                _appName = appName;
            }

            // Runs after the app name is applied; the login name defaults to empty.
            _dal.Init(apiUserLoginName);
        }

        public static void Init(ByPathConfig config)
        {
            // Example: "C:\Belterel" becomes "C:\Belterel\" on Windows, and a null path becomes
            // just the separator.
            _ffPath = SanitizeBelterelPath(config.BelteRelPath);
            _dal = new Dal(_ffPath, config.AppName);

            if (!string.IsNullOrEmpty(config.AppName))
            {
                _appName = config.AppName;
            }

            _dal.Init(config.LoginName);
        }

        /// <summary>
        /// Starts or reuses the desktop application through interop, then takes the install path
        /// and the login user from it.
        /// </summary>
        public static IBelterelApplication Init(ByUserConfig config)
        {
            if (IsInitialized)
            {
                // If reading the application's folder throws, the flag is cleared and a new
                // application is created below; an empty folder also falls through to create a new
                // one.
                try
                {
                    if (!String.IsNullOrEmpty(_application.BelteRelApplication.Folder))
                    {
                        return _application;
                    }
                }
                catch
                {
                    IsInitialized = false;
                }
            }

            _application = com.belterel.Interop.InteropFactory.CreateApplication(null);
            // The path and, further down, the username are read from the concrete implementation
            // type, not from the interface.
            _ffPath = (_application as com.belterel.Interop.Impl.BelterelApplication).BelterelPath;
            _dal = new Dal(_ffPath, config.AppName, config.AclOff);

           
            if (!string.IsNullOrEmpty(config.AppName))
            {
                _appName = config.AppName;
            }

            _dal.Init((_application as com.belterel.Interop.Impl.BelterelApplication).Username);

            // Set only after the data-access Init returns, so a failure during setup makes the
            // next call start over.
            IsInitialized = true;

            return _application;
        }
        
        /// <summary>
        /// Checks the cache by login name first. On a miss it resolves the user through the main
        /// data-access object and hands off to the User overload, which creates the entry and
        /// caches it.
        /// </summary>
        public static IDal ContextDal(string loginName)
        {
            var userDal = UserDalCaching.Get(loginName);
            if (userDal != null)
            {
                return userDal;
            }

            // If the lookup yields null, the overload below throws.
            return ContextDal(_dal.Users.GetByLoginName(loginName));
        }

        public static IDal ContextDal(User user)
        {
            if (user == null)
            {
                throw new Exception("user cant be null");
            }
           
           var userDal = UserDalCaching.Get(user);
           if (userDal != null)
           {
              return userDal;
           }
          
           // The new object copies the main object's settings.
           userDal = _dal.CreateNewDalWithSameSettings(false);

           // Initialized for this user's login before it is cached, so every cached entry is ready
           // to use.
           userDal.Init(user.LoginName);

           UserDalCaching.Add(user, userDal);

           return userDal;
        }

        #endregion

        /// <summary>
        /// Guarantees the path ends with the platform's directory separator; a null path is treated
        /// as empty.
        /// </summary>
        private static string SanitizeBelterelPath(string path)
        {
            path = path ?? string.Empty;
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                path += Path.DirectorySeparatorChar;
            }
            return path;
        }
    }

    /// <summary>
    /// Settings for the path-based Init overload: the install folder, the app name, and the login
    /// used to initialize the data-access object.
    /// </summary>
    public struct ByPathConfig
    {
        public string BelteRelPath { get; set; }
        public string AppName { get; set; }
        public string LoginName { get; set; }
    }

    /// <summary>
    /// Settings for the interop Init overload; AclOff is passed straight to the data-access
    /// constructor.
    /// </summary>
    public struct ByUserConfig
    {
        public string AppName { get; set; }
        public bool AclOff { get; set; }
    }


    public static class LangpackExtension
    {
        /// <summary>
        /// Returns the input unchanged when it is null or empty, or when Dev.LanguagePack is null.
        /// This reads Dev.LanguagePack, not Application.LanguagePack as the attributes below do.
        /// </summary>
        public static string TranslateString(this string value)
        {
            if (!String.IsNullOrEmpty(value) && com.belterel.Dev.LanguagePack != null)
            {
                return com.belterel.Dev.LanguagePack.TranslateStringUnicode(value);
            }
            return value;
        }
    }



    public static class Caching
    {
        /// <summary>
        /// Newline-separated list of keys whose translation equalled the key, appended to by the
        /// translated attributes below.
        /// </summary>
        public static String Nottranslated = "";
    }


    [AttributeUsage(AttributeTargets.All)]
    public class TranslatedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Runs when the attribute is constructed, which happens when reflection reads it, so
        /// Dev.Application must be initialized by then.
        /// </summary>
        private static String Localize(String key)
        {
            String loc = Dev.Application.LanguagePack.TranslateStringUnicode(key);
            // A key is recorded once, using a substring search on the text gathered so far.
            // Example: "Name" translating to "Name" is appended; a later "Name" is skipped.
            if (!String.IsNullOrEmpty(loc) && loc == key && !Caching.Nottranslated.Contains(key))
            {
                Caching.Nottranslated += key + Environment.NewLine;
            }
            return loc;
        }
        //Constructor
        public TranslatedDescriptionAttribute(string key)
            : base(Localize(key))
        {

        }
    }


    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public class TranslatedDisplayNameAttribute : DisplayNameAttribute
    {
        private static String Localize(String key)
        {
            String loc = Dev.Application.LanguagePack.TranslateStringUnicode(key);
            // Unlike the description attribute, this checks for no earlier entry, so each repeat
            // of the same key is appended again.
            if (!String.IsNullOrEmpty(loc) && loc == key)
            {
                Caching.Nottranslated += loc + Environment.NewLine;
            }
            return loc;
        }
        //Constructor
        public TranslatedDisplayNameAttribute(string key)
            : base(Localize(key))
        {

        }
    }



    [AttributeUsage(AttributeTargets.All)]
    public class TranslatedCategoryAttribute : CategoryAttribute
    {
        public TranslatedCategoryAttribute(string key)
            : base(key)
        {
        }

        /// <summary>
        /// CategoryAttribute calls this when Category is first read, so the translation happens
        /// then rather than at construction.
        /// </summary>
        protected override string GetLocalizedString(string key)
        {

            String loc = Dev.Application.LanguagePack.TranslateStringUnicode(key);
            if (!String.IsNullOrEmpty(loc) && loc == key)
            {
                Caching.Nottranslated += loc + Environment.NewLine;
            }
            return loc;
        }
    }

    /// <summary>
    /// Control nesnelerini otomatik olarak çevirmek için bir sınıftır.
    /// İçiçe kontrol ağacının tamamını tarar ve çevirmeye çalışır.
    /// </summary>
    public class ControlTranslator
    {

        /// <summary>
        /// Bir kontrol nesnesinin ve altındaki tüm kontrol nesnelerinin ‘Text’ özellliğini çevirir.
        /// </summary>
        public static void TranslateControl(Control ctrl)
        {
            // Each call swallows its own errors, so a failure inside a child's recursive call is
            // caught there and its siblings are still translated.
            try
            {
                // Text is read and written through reflection rather than through Control.Text.
                PropertyInfo prp = ctrl.GetType().GetProperty("Text");
                if (prp != null)
                {
                    string message = (string)prp.GetValue(ctrl, null);
                    if (!string.IsNullOrEmpty(message))
                    {
                        prp.SetValue(ctrl, Dev.Application.LanguagePack.TranslateStringUnicode(message), null);
                        string translatedMessage = (string)prp.GetValue(ctrl, null);
                    }
                }
                // Depth-first recursion over the whole tree of child controls.
                if (ctrl.Controls.Count > 0)
                {
                    foreach (Control subCtrl in ctrl.Controls)
                    {
                        TranslateControl(subCtrl);
                    }
                }
            }
            catch { }
        }

        public static void TranslateMenu(MenuStrip ctrl)
        {
            try
            {
                PropertyInfo prp = ctrl.GetType().GetProperty("Text");
                if (prp != null)
                {
                    string message = (string)prp.GetValue(ctrl, null);
                    if (!string.IsNullOrEmpty(message))
                    {
                        prp.SetValue(ctrl, Dev.Application.LanguagePack.TranslateStringUnicode(message), null);
                        string translatedMessage = (string)prp.GetValue(ctrl, null);
                    }
                }
                // Only ToolStripMenuItem entries are visited; separators and other item types are
                // skipped.
                foreach (var item in ctrl.Items.OfType<ToolStripMenuItem>())
                {
                    TranslateMenu(item);
                }

            }
            catch { }
        }

        /// <summary>
        /// Translates the item and then one level of its drop-down entries; deeper submenus are not
        /// visited.
        /// </summary>
        private static void TranslateMenu(ToolStripMenuItem ctrl)
        {
            try
            {
                Type ctl = ctrl.GetType();
                PropertyInfo prp = ctl.GetProperty("Text");
                if (prp != null)
                {
                    string message = (string)prp.GetValue(ctrl, null);
                    if (!string.IsNullOrEmpty(message))
                    {
                        prp.SetValue(ctrl, Dev.Application.LanguagePack.TranslateStringUnicode(message), null);
                        string translatedMessage = (string)prp.GetValue(ctrl, null);

                        // Drop-down entries are visited only when the parent item's text is
                        // non-empty.
                        foreach (var item in ctrl.DropDownItems)
                        {
                            // The property is looked up on the parent item's type and then applied
                            // to each drop-down entry.
                            PropertyInfo prp1 = ctl.GetProperty("Text");
                            if (prp1 != null)
                            {
                                string message1 = (string)prp1.GetValue(item, null);
                                if (!string.IsNullOrEmpty(message1))
                                {
                                    prp1.SetValue(item, Dev.Application.LanguagePack.TranslateStringUnicode(message1), null);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }



    }
}
