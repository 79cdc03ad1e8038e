/*
 * Gives typed, static access to the strings and the icon stored under the
 * Zenrilio.Sync.App.Properties.Resources base name in this assembly. Every property reads its
 * value through one shared ResourceManager, created on first use, and passes the Culture override.
 * That override stays null unless set, so lookups follow the current thread's UI culture by
 * default. Each property name repeats its resource key. A key absent from an otherwise found
 * resource set makes a string property return null rather than throw.
 */
namespace Zenrilio.Sync.App.Properties {
    /// <summary>
    ///   Klasa zasobu wymagająca ściśle określonego typu itp. do wyszukiwania zlokalizowanych ciągów.
    /// </summary>
    // Ta klasa została automatycznie wygenerowana za pomocą narzędzia takiego jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć składową, edytuj plik .ResX, a następnie ponownie uruchom narzędzie ResGen
    // z opcją /str lub ponownie skompiluj swój projekt w programie VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Null until ResourceManager is first read; after that, every lookup reuses this instance.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default, and a null culture passed to GetString or GetObject makes them use the
        /// calling thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// All members are static, so no instance is needed; the attribute silences analysis rule
        /// CA1811 for this uncalled constructor.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // ReferenceEquals bypasses any overloaded equality; the manager is created only
                // when the field is still null.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resources' name in this assembly, or
                    // the first lookup fails with MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Zenrilio.Sync.App.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadkówodwołania do zasobów, korzystających z tej wyodrębnionej klasy zasobów.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // The field is static, so a value set here affects every later lookup through this
            // class in the process; setting null restores the thread's UI culture.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Like every string property here, this one passes a key literal equal to its own name;
        /// renaming an entry in the resources means changing the literal too.
        /// </summary>
        internal static string AdminAuthorizationForm_EmailIsRequired {
            get {
                return ResourceManager.GetString("AdminAuthorizationForm_EmailIsRequired", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read with the shared culture override, so the text follows whatever Culture was last set
        /// to.
        /// </summary>
        internal static string AdminAuthorizationForm_PasswordIsRequired {
            get {
                return ResourceManager.GetString("AdminAuthorizationForm_PasswordIsRequired", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if the resource set lacks this key; callers get no fallback text from this
        /// property.
        /// </summary>
        internal static string AdminAuthorizationForm_WrongAuthenticationData {
            get {
                return ResourceManager.GetString("AdminAuthorizationForm_WrongAuthenticationData", resourceCulture);
            }
        }
        
        /// <summary>
        /// The AdminAuthorizationWebsiteForm keys form a separate set from the
        /// AdminAuthorizationForm keys above, even where the suffixes match.
        /// </summary>
        internal static string AdminAuthorizationWebsiteForm_EmailIsIncorrect {
            get {
                return ResourceManager.GetString("AdminAuthorizationWebsiteForm_EmailIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key differs from AdminAuthorizationForm_EmailIsRequired only in its prefix, and each
        /// key needs its own resource entry.
        /// </summary>
        internal static string AdminAuthorizationWebsiteForm_EmailIsRequired {
            get {
                return ResourceManager.GetString("AdminAuthorizationWebsiteForm_EmailIsRequired", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other website-form keys: a plain string read, with no formatting
        /// applied.
        /// </summary>
        internal static string AdminAuthorizationWebsiteForm_PasswordIsRequired {
            get {
                return ResourceManager.GetString("AdminAuthorizationWebsiteForm_PasswordIsRequired", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Incorrect and Required keys for the website address are separate entries, looked up
        /// independently.
        /// </summary>
        internal static string AdminAuthorizationWebsiteForm_WebsiteAddressIsIncorrect {
            get {
                return ResourceManager.GetString("AdminAuthorizationWebsiteForm_WebsiteAddressIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the stored text unchanged for the current lookup culture.
        /// </summary>
        internal static string AdminAuthorizationWebsiteForm_WebsiteAddressIsRequired {
            get {
                return ResourceManager.GetString("AdminAuthorizationWebsiteForm_WebsiteAddressIsRequired", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key must match the resource entry character for character, including its spelling,
        /// or the lookup returns null.
        /// </summary>
        internal static string AutoUpdateHelper_CurrentUserHasNoRequiredPrivilleges_SpecifyAdminUserPassword {
            get {
                return ResourceManager.GetString("AutoUpdateHelper_CurrentUserHasNoRequiredPrivilleges_SpecifyAdminUserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ConfigurationForm keys below are read the same way; nothing here checks any
        /// password, it only returns text.
        /// </summary>
        internal static string ConfigurationForm_BossPasswordIsIncorrect {
            get {
                return ResourceManager.GetString("ConfigurationForm_BossPasswordIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null when this key is missing from the resources for the current culture chain.
        /// </summary>
        internal static string ConfigurationForm_BossPasswordIsRequired {
            get {
                return ResourceManager.GetString("ConfigurationForm_BossPasswordIsRequired", resourceCulture);
            }
        }
        
        /// <summary>
        /// A plain string with no arguments, returned as stored.
        /// </summary>
        internal static string DownloadForm_DownloadingUpdateInfo {
            get {
                return ResourceManager.GetString("DownloadForm_DownloadingUpdateInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys ending in Format come back raw; any placeholders are filled by the caller, not
        /// here.
        /// </summary>
        internal static string DownloadForm_DownloadProgressInfoFormat {
            get {
                return ResourceManager.GetString("DownloadForm_DownloadProgressInfoFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje lokalizowany zasób typu System.Drawing.Icon podobny do (Kolekcja).
        /// </summary>
        internal static System.Drawing.Icon ZenrilioSyncAppIcon {
            get {
                // GetObject returns the stored object untyped; the cast yields null for a missing
                // entry and throws InvalidCastException if the entry is not an Icon.
                object obj = ResourceManager.GetObject("ZenrilioSyncAppIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// Starts the ZenrilioSyncApplicationContext keys; all of them use the same shared manager
        /// and culture.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_AttachToExistingWebsiteSucceeded {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_AttachToExistingWebsiteSucceeded", resourceCulture);
            }
        }
        
        internal static string ZenrilioSyncApplicationContext_AttachToExistingWebsiteSucceeded_RefreshServiceAndRestartSyncApp {
            get {
                // The two literals join into one constant key equal to the property name, so the
                // split has no effect on the lookup.
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_AttachToExistingWebsiteSucceeded_RefreshServiceAndRestartSync" +
                        "App", resourceCulture);
            }
        }
        
        /// <summary>
        /// Ends in Format, so the returned string is raw and any arguments are supplied where it is
        /// used.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_CannotPrepareDatabaseForTheFirstTorrorexRunFormat {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_CannotPrepareDatabaseForTheFirstTorrorexRunFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// A plain text lookup, with no arguments and no side effects.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_CouldNotDeleteAllWebsiteData {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_CouldNotDeleteAllWebsiteData", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Unauthorized and UnknownReason variants are separate entries, each looked up on its
        /// own.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_DeleteWebsiteFailed_Unauthorized {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_DeleteWebsiteFailed_Unauthorized", resourceCulture);
            }
        }
        
        internal static string ZenrilioSyncApplicationContext_DeleteWebsiteFailed_UnknownReason {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_DeleteWebsiteFailed_UnknownReason", resourceCulture);
            }
        }
        
        /// <summary>
        /// The number in this key is only part of the name; this property holds no threshold and
        /// only returns text.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_LicenseIsInactiveForMoreThan60Days_WebsiteWillBeDeleted {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_LicenseIsInactiveForMoreThan60Days_WebsiteWillBeDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        /// The four NotifyIcon_StatusText keys are independent plain strings, each read fresh from
        /// the manager on every access.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_NotifyIcon_StatusText_ExclusivenessClaiming {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_NotifyIcon_StatusText_ExclusivenessClaiming", resourceCulture);
            }
        }
        
        /// <summary>
        /// Nothing is cached here beyond the manager itself; each read repeats the resource lookup.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_NotifyIcon_StatusText_SynchronizationStopped {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_NotifyIcon_StatusText_SynchronizationStopped", resourceCulture);
            }
        }
        
        /// <summary>
        /// Culture resolution follows the Culture property, or the UI culture when it is null.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_NotifyIcon_StatusText_Synchronizing {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_NotifyIcon_StatusText_Synchronizing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if the entry is absent rather than throwing.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_NotifyIcon_StatusText_WaitingForExclusiveness {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_NotifyIcon_StatusText_WaitingForExclusiveness", resourceCulture);
            }
        }
        
        /// <summary>
        /// The NotifyIconContextMenu keys below are plain strings, except SynchronizationForFormat,
        /// which is returned unformatted.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_NotifyIconContextMenu_CloseApp {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_NotifyIconContextMenu_CloseApp", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same shared-manager lookup as the other context-menu entries.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_NotifyIconContextMenu_RestartSync {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_NotifyIconContextMenu_RestartSync", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the stored text as is for the current lookup culture.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_NotifyIconContextMenu_Show {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_NotifyIconContextMenu_Show", resourceCulture);
            }
        }
        
        /// <summary>
        /// The StartSync and StopSync entries are independent keys with no link enforced here.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_NotifyIconContextMenu_StartSync {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_NotifyIconContextMenu_StartSync", resourceCulture);
            }
        }
        
        /// <summary>
        /// A plain string read, with no arguments.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_NotifyIconContextMenu_StopSync {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_NotifyIconContextMenu_StopSync", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned raw; the caller supplies the values for any placeholders.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_NotifyIconContextMenu_SynchronizationForFormat {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_NotifyIconContextMenu_SynchronizationForFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three RecoverWebsite keys are read independently; this one and the two below share
        /// only their prefix.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_RecoverWebsiteConfirmation {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_RecoverWebsiteConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Plain text, looked up on each access.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_RecoverWebsiteFailed {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_RecoverWebsiteFailed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null when this key is missing from the resource set.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_RecoverWebsiteSucceeded {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_RecoverWebsiteSucceeded", resourceCulture);
            }
        }
        
        /// <summary>
        /// The plain variant; its ReasonFormat counterpart below is a separate entry returned
        /// unformatted.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_SendWizardDataFailed {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_SendWizardDataFailed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Ends in Format, so any arguments are filled by the caller.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_SendWizardDataFailed_ReasonFormat {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_SendWizardDataFailed_ReasonFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// A plain string lookup with the shared culture override.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_SignAgreement {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_SignAgreement", resourceCulture);
            }
        }
        
        /// <summary>
        /// The StopReason keys are separate entries; choosing among them happens in the callers.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_StopReason_Unknown {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_StopReason_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read the same way as the Unknown variant above, under its own key.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_StopReason_WorkstationLimitExceeded {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_StopReason_WorkstationLimitExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        /// Plain text returned as stored.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_SyncHasAlreadyBeenRunOnAnotherWorkstation {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_SyncHasAlreadyBeenRunOnAnotherWorkstation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Both SyncHasBeen...Format strings come back raw; placeholders are filled where they are
        /// used.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_SyncHasBeenStartedFormat {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_SyncHasBeenStartedFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same raw-format handling as the Started variant above.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_SyncHasBeenStoppedFormat {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_SyncHasBeenStoppedFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// A plain string read, with no arguments.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_SyncWebsiteNotNeededForWebsite {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_SyncWebsiteNotNeededForWebsite", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key and the next differ in wording and are separate entries, each looked up
        /// independently.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_WebsiteDeleted_SyncWillBeClosed {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_WebsiteDeleted_SyncWillBeClosed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if the resource set lacks this key.
        /// </summary>
        internal static string ZenrilioSyncApplicationContext_WebsiteHasBeenDeleted_SyncAppWillBeClosed {
            get {
                return ResourceManager.GetString("ZenrilioSyncApplicationContext_WebsiteHasBeenDeleted_SyncAppWillBeClosed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Outside the application-context group, the remaining keys follow the same lookup
        /// pattern.
        /// </summary>
        internal static string LogListBox_ContextMenu_Copy {
            get {
                return ResourceManager.GetString("LogListBox_ContextMenu_Copy", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two MessageBox_Caption keys are independent strings read through the shared manager.
        /// </summary>
        internal static string MessageBox_Caption_Error {
            get {
                return ResourceManager.GetString("MessageBox_Caption_Error", resourceCulture);
            }
        }
        
        /// <summary>
        /// A plain caption string, returned as stored.
        /// </summary>
        internal static string MessageBox_Caption_SyncApp {
            get {
                return ResourceManager.GetString("MessageBox_Caption_SyncApp", resourceCulture);
            }
        }
        
        /// <summary>
        /// Plain text with no arguments.
        /// </summary>
        internal static string Program_AppHasToBeRunWithCommandLineArguments {
            get {
                return ResourceManager.GetString("Program_AppHasToBeRunWithCommandLineArguments", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only returns text; it performs no password handling itself.
        /// </summary>
        internal static string SubiektPasswordGetter_BossPasswordNotSpecified_AppWillBeClosed {
            get {
                return ResourceManager.GetString("SubiektPasswordGetter_BossPasswordNotSpecified_AppWillBeClosed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned raw; the caller formats it with its own arguments.
        /// </summary>
        internal static string SynchronizatorForm_CaptionFormat {
            get {
                return ResourceManager.GetString("SynchronizatorForm_CaptionFormat", resourceCulture);
            }
        }
    }
}
