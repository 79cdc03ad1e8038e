/*
 * Attaches to an existing website using admin credentials, the form's website value and the
 * connection string from the launch arguments. Success shows two information boxes and switches
 * progress off. A credential 403 shows the exception message and re-prompts. Other 403s and any
 * other exception are rethrown as SyncApiForbiddenException, so they escape Execute. A false
 * result from the service ends Execute with false and no message, because OnActionFailure keeps
 * the base no-op.
 */
namespace Zenrilio.Sync.App.AdminAuthorization
{
    using System;
    using System.Windows.Forms;
    using SyncCore.Common.Exceptions;
    using SyncCore.Common.Interfaces;
    using log4net;

    public sealed class AttachToExistingWebsiteAuthorizationAction : AdminAuthorizationAction<AdminAuthorizationWebsiteResult, AdminAuthorizationWebsiteForm>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AttachToExistingWebsiteAuthorizationAction));
        private readonly ISynchronizationService _synchronizationService;
        private readonly IApplicationData _applicationData;

        public AttachToExistingWebsiteAuthorizationAction(ISynchronizationService synchronizationService, IApplicationData applicationData)
        {
            if (synchronizationService == null)
            {
                throw new ArgumentNullException(nameof(synchronizationService));
            }

            if (applicationData == null)
            {
                throw new ArgumentNullException(nameof(applicationData));
            }

            _synchronizationService = synchronizationService;
            _applicationData = applicationData;
        }

        protected override bool AuthorizedAction(AdminAuthorizationWebsiteResult authorizationResult)
        {
            // The service's out value is discarded; only the boolean decides success.
            return _synchronizationService.AttachToExistingWebsite(
                authorizationResult.Email,
                authorizationResult.Password,
                authorizationResult.Website,
                _applicationData.LaunchArguments.GetConnectionString(),
                out string _);
        }

        protected override void OnActionSuccess()
        {
            MessageBoxHelper.ShowOnTop(
                Properties.Resources.ZenrilioSyncApplicationContext_AttachToExistingWebsiteSucceeded,
                Properties.Resources.MessageBox_Caption_SyncApp,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);

            MessageBoxHelper.ShowOnTop(
                Properties.Resources.ZenrilioSyncApplicationContext_AttachToExistingWebsiteSucceeded_RefreshServiceAndRestartSyncApp,
                Properties.Resources.MessageBox_Caption_SyncApp,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);

            DisableProgressAction();
        }

        /// <summary>
        /// Logs and switches progress off before throwing, because the throw leaves Execute and no
        /// later hook runs.
        /// </summary>
        protected override void OnException(Exception exception)
        {
            Log.Error("Nie udało się podłączenie witryny. Skontaktuj się z administratorem.", exception);

            DisableProgressAction();

            throw new SyncApiForbiddenException(exception.Message, exception);
        }

        /// <summary>
        /// Keeps the message and wraps the original as the inner exception; the throw propagates
        /// out of Execute.
        /// </summary>
        protected override void OnOtherSyncApiForbiddenException(SyncApiForbiddenException syncApiForbiddenException)
        {
            throw new SyncApiForbiddenException(syncApiForbiddenException.Message, syncApiForbiddenException);
        }

        /// <summary>
        /// Only the 403 overload is overridden, so a 401 re-prompts without a message box.
        /// </summary>
        protected override void OnAuthenticationFailed(SyncApiForbiddenException syncApiForbiddenException)
        {
            // The User entered an incorrect login/password... Show the MessageBox with an information
            MessageBoxHelper.ShowOnTop(
                syncApiForbiddenException.Message,
                Properties.Resources.MessageBox_Caption_SyncApp,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        /// <summary>
        /// Progress events come straight from the synchronization service.
        /// </summary>
        public override void RegisterProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler)
        {
            _synchronizationService.RegisterProgressChangedHandler(handler);
        }
    }
}
