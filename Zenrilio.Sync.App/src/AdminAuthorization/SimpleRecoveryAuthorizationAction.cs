/*
 * Runs a simple recovery through the synchronization service with admin email and password.
 * Success shows an information box and calls DisableProgressAction. A false result, a
 * non-credential 403 and any other exception show the same failure box without that call. Nothing
 * is rethrown, so Execute returns false in those cases. Credential errors re-prompt with the
 * form's AuthenticationFailed flag set.
 */
namespace Zenrilio.Sync.App.AdminAuthorization
{
    using System;
    using System.Windows.Forms;
    using SyncCore.Common.Exceptions;
    using SyncCore.Common.Interfaces;

    public sealed class SimpleRecoveryAuthorizationAction : AdminAuthorizationAction<AdminAuthorizationResult, AdminAuthorizationForm>
    {
        private readonly ISynchronizationService _synchronizationService;

        /// <summary>
        /// The service is required; a null throws.
        /// </summary>
        public SimpleRecoveryAuthorizationAction(ISynchronizationService synchronizationService)
        {
            if (synchronizationService == null)
            {
                throw new ArgumentNullException(nameof(synchronizationService));
            }

            _synchronizationService = synchronizationService;
        }

        protected override bool AuthorizedAction(AdminAuthorizationResult authorizationResult)
        {
            // Returns the service's boolean unchanged; false routes to OnActionFailure.
            return _synchronizationService.SimpleRecovery(authorizationResult.Email, authorizationResult.Password);
        }

        protected override void OnActionSuccess()
        {
            MessageBoxHelper.ShowOnTop(
                Properties.Resources.ZenrilioSyncApplicationContext_RecoverWebsiteSucceeded,
                Properties.Resources.MessageBox_Caption_SyncApp,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);

            DisableProgressAction();
        }

        protected override void OnException(Exception exception)
        {
            MessageBoxHelper.ShowOnTop(
                Properties.Resources.ZenrilioSyncApplicationContext_RecoverWebsiteFailed,
                Properties.Resources.MessageBox_Caption_SyncApp,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        protected override void OnOtherSyncApiForbiddenException(SyncApiForbiddenException syncApiForbiddenException)
        {
            MessageBoxHelper.ShowOnTop(
                Properties.Resources.ZenrilioSyncApplicationContext_RecoverWebsiteFailed,
                Properties.Resources.MessageBox_Caption_SyncApp,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        /// <summary>
        /// Uses the same message as the exception hooks, so a false result and an error look the
        /// same to the user.
        /// </summary>
        protected override void OnActionFailure()
        {
            MessageBoxHelper.ShowOnTop(
                Properties.Resources.ZenrilioSyncApplicationContext_RecoverWebsiteFailed,
                Properties.Resources.MessageBox_Caption_SyncApp,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        /// <summary>
        /// Passes the base loop's flag to the form; it is true after a 401 or a credential 403.
        /// </summary>
        protected override void AuthorizationFormPreset(AdminAuthorizationForm authorizationForm, bool authenticationFailed)
        {
            authorizationForm.AuthenticationFailed = authenticationFailed;
        }

        public override void RegisterProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler)
        {
            _synchronizationService.RegisterProgressChangedHandler(handler);
        }
    }
}
