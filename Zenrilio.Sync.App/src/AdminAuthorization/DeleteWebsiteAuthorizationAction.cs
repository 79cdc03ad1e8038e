/*
 * Deletes the website after admin credentials are entered and reports success through a
 * caller-supplied callback. A false result, a non-credential 403 and any other exception all show
 * the same unknown-reason error and switch progress off. Execute then returns false rather than
 * throwing. Credential errors re-prompt, and the form is told that the previous attempt failed.
 */
namespace Zenrilio.Sync.App.AdminAuthorization
{
    using System;
    using System.Windows.Forms;
    using SyncCore.Common.Exceptions;
    using SyncCore.Common.Interfaces;

    public class DeleteWebsiteAuthorizationAction : AdminAuthorizationAction<AdminAuthorizationResult, AdminAuthorizationForm>
    {
        private readonly ISynchronizationService _synchronizationService;
        private readonly IApplicationData _applicationData;

        /// <summary>
        /// Both dependencies are required; a null throws before any field is set.
        /// </summary>
        public DeleteWebsiteAuthorizationAction(ISynchronizationService synchronizationService, IApplicationData applicationData)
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

        /// <summary>
        /// Optional; when it is null, success only switches progress off. It receives the
        /// deleted-website resource message.
        /// </summary>
        public Action<string> AfterAuthorizedActionSucceeded { get; set; }

        protected override bool AuthorizedAction(AdminAuthorizationResult authorizationResult)
        {
            return _synchronizationService.DeleteWebsiteOnDemand(
                authorizationResult.Email,
                authorizationResult.Password);
        }

        protected override void OnActionSuccess()
        {
            AfterAuthorizedActionSucceeded?.Invoke(Properties.Resources.ZenrilioSyncApplicationContext_WebsiteHasBeenDeleted_SyncAppWillBeClosed);

            DisableProgressAction();
        }

        protected override void OnActionFailure()
        {
            ShowUnknownReasonError();
        }

        protected override void OnException(Exception exception)
        {
            ShowUnknownReasonError();
        }

        protected override void OnOtherSyncApiForbiddenException(SyncApiForbiddenException syncApiForbiddenException)
        {
            ShowUnknownReasonError();
        }

        /// <summary>
        /// Lets the form show a failed previous attempt when it re-prompts.
        /// </summary>
        protected override void AuthorizationFormPreset(AdminAuthorizationForm authorizationForm, bool authenticationFailed)
        {
            authorizationForm.AuthenticationFailed = authenticationFailed;
        }

        public override void RegisterProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler)
        {
            _synchronizationService.RegisterProgressChangedHandler(handler);
        }

        /// <summary>
        /// Shared by the three failure hooks, so they report and clean up the same way.
        /// </summary>
        private void ShowUnknownReasonError()
        {
            MessageBoxHelper.ShowOnTop(
                Properties.Resources.ZenrilioSyncApplicationContext_DeleteWebsiteFailed_UnknownReason,
                Properties.Resources.MessageBox_Caption_SyncApp,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);

            DisableProgressAction();
        }
    }
}
