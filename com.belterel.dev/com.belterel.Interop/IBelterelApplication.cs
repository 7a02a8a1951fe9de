/*
 * Declares what application-side code can reach in the running application: panes, language,
 * helper objects, control registration, version queries and active-pane handling. Closing is
 * announced through BelteRelWillClose, which is raised by calling RaiseBelteRelWillClose. The
 * application object itself is exposed as dynamic, so calls on it are resolved at run time.
 */
using System.Windows.Forms;
using com.belterel.dev.Interop.Impl;
using com.belterel.dev.Interop.Impl.FFInjection;
using FF_Entity = com.belterel.models.Base;
using FF_Activity = com.belterel.models.Activity;
using com.belterel.interop;

namespace com.belterel.Interop
{
    public delegate void BelteRelWillCloseHandler();
    public interface IBelterelApplication
    {
        event BelteRelWillCloseHandler BelteRelWillClose;
        void RaiseBelteRelWillClose();

        dynamic BelteRelApplication { get; }

        void Refresh();
        /// <summary>
        /// Generic pane lookup by entity type, while ReminderPane returns the pane already typed
        /// for activities.
        /// </summary>
        FFPane<T> Pane<T>();
        FFPane<FF_Activity> ReminderPane();
        
        LanguagePack LanguagePack { get; }

        
        
        FFUtil FFUtil { get; }
        FFPlaceholder FFPlaceholder { get; }
        FFComands Commands { get; }

        void CreateRegisteredMail(FF_Activity entitiy, string paneName);
        bool UserIsChef { get; }

        string GetContactPicture(string strAdDsn);


        string ActivePaneName { get; }
        bool UseNewSelection();
        int VersionBuild();
        int VersionMajor();

        /// <summary>
        /// licKey defaults to an empty string, so callers without a licence key can leave it out.
        /// </summary>
        void AddControl(string id, string name, string licKey="");
        void AddUserOcxConsumer(string id, string name);
        ctlDotNetContainer UserOcxConsumer(string name);
        ctlUserOcx GetCom(string pane);


        /// <summary>
        /// Both initialisation flags default to false, so callers give only the DLL, class and pane
        /// unless they ask for initialisation.
        /// </summary>
        void AddDotNetControlLoaderInformations(string DllName,
                                                      string Classname,
                                                      string PaneName,
                                                      bool Initalize = false,
                                                      bool InitalizeAsync = false
                                                      );

        #region Autoswitch
        /// <summary>
        /// Each of these calls takes an optional target pane and record key, and both default to
        /// empty strings.
        /// </summary>
        void RefreshActivePane(string strShouldBePane = "", string strShouldBeDSN = "");
        void SaveActivePane(string strShouldBePane = "", string strShouldBeDSN = "");
        void AbortAndReloadActivePane(string strShouldBePane = "", string strShouldBeDSN = "");
        void AutoSwitchActivePane(string strShouldBePane = "", string strShouldBeDSN = "");

        #endregion
    }


}
