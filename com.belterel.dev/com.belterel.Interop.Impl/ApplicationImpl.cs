/*
 * Wraps a host application reached over COM and gives it typed members. The constructor calls
 * Refresh, which creates the COM object from its ProgID, reads the install folder and the current
 * user's login and DSN, and sets the shared Dev.LanguagePack. Pane<T> and ReminderPane create each
 * pane once, bind it to the COM object current at that moment and then return the cached instance.
 * Most other members forward straight to late-bound calls on the dynamic object, and the
 * active-pane operations first check the host version through Dev.Application.
 */
using com.belterel.dev.Interop.Impl;
using com.belterel.dev.Interop.Impl.Helper.Selection;
using com.belterel.interop;
using com.belterel.models;
using com.belterel.models.Base;
using ADODB;
using System;

namespace com.belterel.Interop.Impl
{
    internal class BelterelApplication : IBelterelApplication
    {
        #region private properties

        /// <summary>
        /// Each pane field stays null until the first request for its type. Refresh does not reset
        /// these fields, so a cached pane keeps the COM object it was created with.
        /// </summary>
        private FFPane<Address> _addressPane;
        private FFPane<OutlookMail> _outlookMail;
        private FFPane<Activity> _activityPane;
        /// <summary>
        /// The reminder pane is kept apart from _activityPane because it comes from
        /// CreateReminderPane. Activity therefore has two separate cached panes.
        /// </summary>
        private dev.Interop.Impl.FFPane<Activity> _reminderPane;
        private FFPane<Estate> _estatePane;
        private FFPane<Project> _projectPane;
        private FFPane<Inquiry> _inquiryPane;
        private FFPane<Details> _detailsPane;
        private FFPane<Document> _documentPane;
        private FFPane<Contract> _contractPane;
        private FFPane<Selection> _selectionPane;
        #endregion

        #region constructor(s)

        /// <summary>
        /// Building an instance contacts COM at once. An unregistered ProgID makes
        /// GetTypeFromProgID return null, and CreateInstance then throws here.
        /// </summary>
        public BelterelApplication()
        {
            this.Refresh();
        }

        #endregion

        #region internal methods
        public event BelteRelWillCloseHandler BelteRelWillClose;

        /// <summary>
        /// Handlers run synchronously before the process exits with code 0. With no subscribers the
        /// exit still happens, but a handler that throws stops the exit from being reached.
        /// </summary>
        public void RaiseBelteRelWillClose()
        {
            this.BelteRelWillClose?.Invoke();
            Environment.Exit(0);
        }
        #endregion

        #region properties

        internal string BelterelPath { get; private set; }

        internal string Username { get; private set; }

        internal string UserDsn { get; private set; }

        public dynamic BelteRelApplication { get; private set; }

        #endregion

        #region public methods
        public void Refresh()
        {
            Type type = Type.GetTypeFromProgID(InteropResources.ProgId_BELTEREL_Application);
            this.BelteRelApplication = Activator.CreateInstance(type);
            this.BelterelPath = BelteRelApplication.Folder;
            // Each Refresh replaces the static language pack, so every user of Dev.LanguagePack
            // sees the one built from the newest COM object.
            Dev.LanguagePack = new dev.Interop.Impl.LanguagePack(BelteRelApplication);

            // Adds a trailing backslash so callers can append file names directly: "C:\App"
            // becomes "C:\App\". A null or empty folder is left unchanged.
            if (!string.IsNullOrEmpty(this.BelterelPath) && !this.BelterelPath.EndsWith(@"\"))
            {
                this.BelterelPath += @"\";
            }

            // Concatenating with "" turns the field value into a string, and a null value becomes
            // an empty string.
            this.Username = BelteRelApplication.CurrentUserRs.Fields["Login_Name"].Value + "";
            this.UserDsn = BelteRelApplication.CurrentUserRs.Fields["DSN"].Value + "";
        }

        /// <summary>
        /// Returns the same cached pane on every call with the same T. The cast goes through object
        /// because the compiler cannot convert FFPane&lt;Address&gt; to FFPane&lt;T&gt; directly.
        /// Any T not listed throws NotImplementedException.
        /// </summary>
        public FFPane<T> Pane<T>()
        {
            if (typeof(T) == typeof(Address))
            {
                this._addressPane = this._addressPane ?? new FFPane<Address>(this.BelteRelApplication);
                return (FFPane<T>)(object)this._addressPane;
            }
            else if (typeof(T) == typeof(OutlookMail))
            {
                this._outlookMail = this._outlookMail ?? new FFPane<OutlookMail>(this.BelteRelApplication);
                return (FFPane<T>)(object)this._outlookMail;
            }
            else if (typeof(T) == typeof(Activity) )
            {
                this._activityPane = this._activityPane ?? new FFPane<Activity>(this.BelteRelApplication);
                return (FFPane<T>)(object)this._activityPane;
            }
            else if (typeof(T) == typeof(Estate))
            {
                this._estatePane = this._estatePane ?? new FFPane<Estate>(this.BelteRelApplication);
                return (FFPane<T>)(object)this._estatePane;
            }
            else if (typeof(T) == typeof(Project))
            {
                this._projectPane = this._projectPane ?? new FFPane<Project>(this.BelteRelApplication);
                return (FFPane<T>)(object)this._projectPane;
            }
            else if (typeof(T) == typeof(Details))
            {
                this._detailsPane = this._detailsPane ?? new FFPane<Details>(this.BelteRelApplication);
                return (FFPane<T>)(object)this._detailsPane;
            }
            else if (typeof(T) == typeof(Inquiry))
            {
                this._inquiryPane = this._inquiryPane ?? new FFPane<Inquiry>(this.BelteRelApplication);
                return (FFPane<T>)(object)this._inquiryPane;
            }
            else if (typeof(T) == typeof(Contract))
            {
                this._contractPane = this._contractPane ?? new FFPane<Contract>(this.BelteRelApplication);
                return (FFPane<T>)(object)this._contractPane;
            }
            else if (typeof(T) == typeof(com.belterel.models.Document))
            {
                this._documentPane = this._documentPane ?? new FFPane<com.belterel.models.Document>(this.BelteRelApplication);
                return (FFPane<T>)(object)this._documentPane;
            }
            else if (typeof(T) == typeof(Selection))
            {
                this._selectionPane = this._selectionPane ?? new FFPane<Selection>(this.BelteRelApplication);
                return (FFPane<T>)(object)this._selectionPane;
            }
            else
            {
                throw new NotImplementedException("There is not Implemantation yet for the expected pane.");
            }
        }
        /// <summary>
        /// Creates the pane through the reminder factory on the first call and returns that same
        /// instance afterwards.
        /// </summary>
        public dev.Interop.Impl.FFPane<Activity> ReminderPane()
        {
            this._reminderPane = this._reminderPane ?? dev.Interop.Impl.FFPane<Activity>.CreateReminderPane(BelteRelApplication);
            return this._reminderPane;
        }
        /// <summary>
        /// Each access to these four properties builds a new wrapper, so nothing is shared between
        /// two reads. LanguagePack here is a separate object from Dev.LanguagePack.
        /// </summary>
        public dev.Interop.Impl.FFUtil FFUtil => new dev.Interop.Impl.FFUtil(BelteRelApplication);
        public dev.Interop.Impl.FFPlaceholder FFPlaceholder => new dev.Interop.Impl.FFPlaceholder();
        public dev.Interop.Impl.LanguagePack LanguagePack => new dev.Interop.Impl.LanguagePack(BelteRelApplication);
        public dev.Interop.Impl.FFComands Commands => new dev.Interop.Impl.FFComands(BelteRelApplication);
        public bool UserIsChef => BelteRelApplication.CurrentUser_IsAdministrator();
        public string ActivePaneName => BelteRelApplication.ActivePaneName();
        public string GetContactPicture(string strAdDsn)
        {
            return BelteRelApplication.GetContactPicture(strAdDsn);
        }

        public bool UseNewSelection()
        {
            return BelteRelApplication.isNewSelectionAvailable();
        }

        /// <summary>
        /// The DSN is upper-cased and wrapped in braces before it goes into the akt query, so a DSN
        /// whose text is abc becomes '{ABC}'. The recordset returned by the host is then handed
        /// back to it along with the pane name.
        /// </summary>
        public void CreateRegisteredMail(Activity entitiy, string paneName)
        {
            var sql = string.Format("Select * from akt where dsn = '{0}'", "{" + entitiy.DSN.ToString().ToUpper() + "}");
            var rs = (Recordset)BelteRelApplication.GetRecordset(sql);
            BelteRelApplication.createRegisteredMail(rs, paneName);
        }
        /// <summary>
        /// Wraps whatever pane object the host returns for that name.
        /// </summary>
        public ctlUserOcx GetCom(string pane)
        {
            return new ctlUserOcx(BelteRelApplication.Panes(pane));
        }

        public int VersionBuild()
        {
            return BelteRelApplication.VersionBuild();
        }
        public int VersionMajor()
        {
            return BelteRelApplication.VersionMajor();
        }
        /// <summary>
        /// The pane is looked up by name after loading, so name must be the same name the host
        /// gives the loaded control's pane.
        /// </summary>
        public void AddControl(string id,string name, string licKey = "")
        {
            BelteRelApplication.loadcontrol(id, name, licKey);
            BelteRelApplication.Show(BelteRelApplication.Panes(name));
        }

        public void AddUserOcxConsumer(string id, string name)
        {
            BelteRelApplication.AddUserOcxConsumer(id, name);
        }
        public ctlDotNetContainer UserOcxConsumer(string name)
        {
            return new ctlDotNetContainer(BelteRelApplication.Panes(name));
        }

        public void AddDotNetControlLoaderInformations(string DllName, string Classname, string PaneName, bool Initalize = false, bool InitalizeAsync = false)
        {
            BelteRelApplication.AddDotNetControlLoaderInformations(DllName, Classname, PaneName, Initalize, InitalizeAsync);
        }

        public void RefreshActivePane(string strShouldBePane = "", string strShouldBeDSN = "")
        {
            // Worked cases for this check: 18.x throws, 19 build 836 throws, 19 build 837 passes,
            // and 20 or higher passes at any build. Versions come from the global Dev.Application
            // and not from this instance.
            if (Dev.Application.VersionMajor() < 19 || (Dev.Application.VersionMajor() < 20 && Dev.Application.VersionBuild() < 837))
            {
                throw new Exception("Diese Funktion wird erst ab 19.0.837 unterstützt");
            }
            BelteRelApplication.RefreshActivePane(strShouldBePane, strShouldBeDSN);
        }

        public void SaveActivePane(string strShouldBePane = "", string strShouldBeDSN = "")
        {
            // Same version gate as RefreshActivePane: requires 19 with build 837 or later, or any
            // major version from 20 up.
            if (Dev.Application.VersionMajor() < 19 || (Dev.Application.VersionMajor() < 20 && Dev.Application.VersionBuild() < 837))
            {
                throw new Exception("Diese Funktion wird erst ab 19.0.837 unterstützt");
            }
            BelteRelApplication.SaveActivePane(strShouldBePane, strShouldBeDSN);
        }

        public void AbortAndReloadActivePane(string strShouldBePane = "", string strShouldBeDSN = "")
        {
            // Same 19 build 837 gate as the other active-pane operations.
            if (Dev.Application.VersionMajor() < 19 || (Dev.Application.VersionMajor() < 20 && Dev.Application.VersionBuild() < 837))
            {
                throw new Exception("Diese Funktion wird erst ab 19.0.837 unterstützt");
            }
            BelteRelApplication.AbortAndReloadActivePane(strShouldBePane, strShouldBeDSN);
        }

        public void AutoSwitchActivePane(string strShouldBePane = "", string strShouldBeDSN = "")
        {
            // This gate uses build 926, so 19 build 925 throws, 19 build 926 passes, and 20 or
            // higher always passes.
            if (Dev.Application.VersionMajor() < 19 || (Dev.Application.VersionMajor() < 20 && Dev.Application.VersionBuild() < 926))
            {
                throw new Exception("Diese Funktion wird erst ab 19.0.927 unterstützt");
            }
            BelteRelApplication.AutoSwitchActivePane(strShouldBePane, strShouldBeDSN);
        }
        #endregion
    }
}
