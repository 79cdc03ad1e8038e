/*
 * Runs an admin-credential prompt and a protected operation in a retry loop. Each pass creates a
 * fresh form, lets a subclass preset it, reads credentials from it, and hands them to the
 * subclass's AuthorizedAction. Credential errors bring the prompt back. Success, a false result,
 * any other exception, or a null form result end the loop. Subclasses supply the operation and
 * react through the On... hooks, and they switch progress off through DisableProgressAction.
 * Execute returns true only when AuthorizedAction returned true and OnActionSuccess finished
 * without throwing.
 */
namespace Zenrilio.Sync.App.AdminAuthorization
{
    using System;
    using SyncCore.Common.Exceptions;
    using SyncCore.Common.Interfaces;

    public abstract class AdminAuthorizationAction<TAuthorizationResult, TAuthorizationForm>
        where TAuthorizationResult : AdminAuthorizationResult
        where TAuthorizationForm : AuthorizationForm<TAuthorizationResult>, new()
    {
        /// <summary>
        /// Starts as an empty delegate, so hooks can invoke it without a null check; the setter
        /// keeps it non-null.
        /// </summary>
        private Action _disableProgressAction = () => { };

        public Action DisableProgressAction
        {
            get
            {
                return _disableProgressAction;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                _disableProgressAction = value;
            }
        }

        /// <summary>
        /// Runs the protected operation with the entered credentials; false ends the loop through
        /// OnActionFailure.
        /// </summary>
        protected abstract bool AuthorizedAction(TAuthorizationResult authorizationResult);

        protected virtual void OnActionFailure()
        {
            // nothing
        }

        protected abstract void OnActionSuccess();

        protected virtual void OnAuthenticationFailed(SyncApiForbiddenException syncApiForbiddenException)
        {
            // nothing
        }

        protected virtual void OnAuthenticationFailed(SyncApiUnauthorizedException syncApiUnauthorizedException)
        {
            // nothing
        }

        protected abstract void OnException(Exception exception);

        protected abstract void OnOtherSyncApiForbiddenException(SyncApiForbiddenException syncApiForbiddenException);

        public abstract void RegisterProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler);

        /// <summary>
        /// Called before every prompt; authenticationFailed is true after a credential error on the
        /// previous pass.
        /// </summary>
        protected virtual void AuthorizationFormPreset(TAuthorizationForm authorizationForm, bool authenticationFailed)
        {
            // nothing
        }

        public bool Execute()
        {
            bool executionFinishedWithoutSuccess = false;
            bool actionSucceeded = false;
            bool authenticationFailed = false;

            do
            {
                TAuthorizationResult authorizationResult;

                // A new form on each pass, disposed before the action runs; only the returned
                // result outlives it.
                using (TAuthorizationForm authorizationForm = new TAuthorizationForm())
                {
                    AuthorizationFormPreset(authorizationForm, authenticationFailed);

                    authorizationResult = authorizationForm.GetAuthorizationData();
                }

                // A null result ends the loop with false, and no hook is called.
                if (authorizationResult != null)
                {
                    try
                    {
                        // OnActionSuccess runs inside the try, so if it throws, the catches below
                        // handle it and actionSucceeded stays false.
                        if (AuthorizedAction(authorizationResult))
                        {
                            OnActionSuccess();

                            actionSucceeded = true;
                            executionFinishedWithoutSuccess = false;
                        }
                        else
                        {
                            executionFinishedWithoutSuccess = false;

                            OnActionFailure();
                        }
                    }
                    catch (SyncApiForbiddenException e)
                    {
                        // Only this subcode counts as a credential error and re-prompts; any other
                        // 403 ends the loop.
                        authenticationFailed = e.X403Subcode == Core.SyncDomain.Enums.X403Subcode.NieprawidlowyEmaila;

                        if (authenticationFailed)
                        {
                            actionSucceeded = false;
                            executionFinishedWithoutSuccess = true; // didn't succeed, but we want to loop

                            // A authorization failure occurred
                            OnAuthenticationFailed(e);
                        }
                        else
                        {
                            executionFinishedWithoutSuccess = false;

                            OnOtherSyncApiForbiddenException(e);
                        }
                    }
                    catch (SyncApiUnauthorizedException e)
                    {
                        // A 401 always re-prompts, with the flag set for the next preset.
                        authenticationFailed = true;

                        actionSucceeded = false;
                        executionFinishedWithoutSuccess = true; // didn't succeed, but we want to loop

                        // A authorization failure occurred
                        OnAuthenticationFailed(e);
                    }
                    catch (Exception e)
                    {
                        // Ends the loop with false. An exception thrown by a hook inside any catch
                        // block is not caught again and leaves Execute.
                        actionSucceeded = false;
                        executionFinishedWithoutSuccess = false;

                        OnException(e);
                    }
                }
                else
                {
                    executionFinishedWithoutSuccess = false;
                }
            }
            while (!actionSucceeded && executionFinishedWithoutSuccess);
            
            return actionSucceeded;
        }
    }
}
