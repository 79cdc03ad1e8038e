/*
 * Tracks one launch step's lifecycle and raises change notifications for UI bindings. Run moves a
 * Prepared step to Running and resets the result and progress fields. Finish then moves it to
 * Finished, while Cancel can set Cancelled at any time. Success or failure is recorded separately
 * through MarkSuccess or MarkFailure, and IsCompletedSuccessfully needs both Finished and success.
 * Dispose signals a wait handle that WaitForDispose blocks on.
 */
using System;
using System.Linq;
using System.Threading;
using ZenleZa.Quaralix.ExternalLauncher.Tools;

namespace ZenleZa.Quaralix.ExternalLauncher.Workflow
{
	public abstract class LaunchStepExecutionBase : NotifyPropertyChangedBase, IDisposable
	{
		/// <summary>
		/// Becomes null after Dispose, so callers must check for null.
		/// </summary>
		internal ManualResetEvent DisposeWaitHandle { get { return _disposeEvent; } }

		/// <summary>
		/// Returns false only when the timeout elapses first. A set event, a null event or an event
		/// disposed mid-wait all count as disposed and return true.
		/// </summary>
		internal bool WaitForDispose(int timeout)
		{
			// Copies the field to a local so a concurrent Dispose that nulls the field cannot
			// break the wait between the check and WaitOne.
			ManualResetEvent evt = _disposeEvent;

			if (evt != null)
			{
				try
				{
					return evt.WaitOne(timeout);
				}
				catch (ObjectDisposedException)
				{
					// Dispose obviously called in the meantime.
					return true;
				}
			}

			// Already disposed
			return true;
		}

		#region State

		private LaunchStepExecutionState _state;
		public LaunchStepExecutionState State
		{
			get { return _state; }
			private set
			{
				LaunchStepExecutionState oldValue = _state;
				_state = value;

				// Notifies only on a real change, and includes every property derived from State.
				if (oldValue != value)
				{
					OnPropertyChanged(new[] { nameof(State), nameof(IsRunning), nameof(IsNotRunning), nameof(IsCancelled), nameof(IsCompletedSuccessfully) });
				}
			}
		}

		public void Run()
		{
			// Nothing sets the state back to Prepared, so each instance can run only once.
			if (State != LaunchStepExecutionState.Prepared)
			{
				throw new InvalidOperationException();
			}

			IsSuccessful = false;
			Exception = null;
			ProgressValue = 0;
			// A maximum of 0 makes progress indeterminate until a step sets one.
			ProgressMaximum = 0;

			State = LaunchStepExecutionState.Running;
		}
		
		/// <summary>
		/// Leaves State alone, so Finish is still needed for IsCompletedSuccessfully.
		/// </summary>
		public void MarkSuccess()
		{
			IsSuccessful = true;
			Exception = null;
		}
		
		private bool _success;
		public bool IsSuccessful
		{
			get { return _success; }
			private set
			{
				_success = value;
				OnPropertyChanged(nameof(IsSuccessful), nameof(IsCompletedSuccessfully));				
			}
		}

		public void MarkFailure(Exception exception = null)
		{
			IsSuccessful = false;
			Exception = exception;
		}

		public void Cancel()
		{
			// There is no state check here. After Cancel, Finish throws because the state is no
			// longer Running.
			State = LaunchStepExecutionState.Cancelled;
		}

		public void Finish()
		{
			if (State != LaunchStepExecutionState.Running)
			{
				throw new InvalidOperationException();
			}

			State = LaunchStepExecutionState.Finished;
		}

		#endregion

		#region Cancellation

		/// <summary>
		/// This is only a flag for bindings; Cancel does not consult it.
		/// </summary>
		private bool _canCancel = true;
		public bool IsRunning => State == LaunchStepExecutionState.Running;
		public bool IsNotRunning => State != LaunchStepExecutionState.Running;
		public bool IsCancelled => State == LaunchStepExecutionState.Cancelled;

		public bool IsCompletedSuccessfully => State == LaunchStepExecutionState.Finished && IsSuccessful;

		public bool CanCancel
		{
			get { return _canCancel; }
			set
			{
				_canCancel = value;
				OnPropertyChanged(nameof(CanCancel));
			}
		}

		#endregion

		#region Progress

		private Exception _exception;
		public Exception Exception
		{
			get { return _exception; }
			private set
			{
				_exception = value;
				OnPropertyChanged(nameof(Exception));
			}
		}

		private int _progressValue;
		public int ProgressValue
		{
			get { return _progressValue; }
			set
			{
				_progressValue = value;
				OnPropertyChanged(nameof(ProgressValue));
			}
		}

		private int _progressMaximum;
		public int ProgressMaximum
		{
			get { return _progressMaximum; }
			set
			{
				_progressMaximum = value;
				OnPropertyChanged(nameof(ProgressMaximum));
				OnPropertyChanged(nameof(IsProgressIndeterminate));
			}
		}

		/// <summary>
		/// Treats a maximum of 0 as indeterminate; otherwise it uses a scale of 100.
		/// </summary>
		public void SetIsProgressIndeterminate(bool value) { ProgressMaximum = value ? 0 : 100; }
		public bool IsProgressIndeterminate => _progressMaximum == 0;

		private int _substepNumber = 0;
		/// <summary>
		/// This is clamped at zero. For example, SubstepNumber 3 gives 2, and 0 gives 0.
		/// </summary>
		public int SubstepNumberZeroBased => Math.Max(0, _substepNumber - 1);
		public int SubstepNumber
		{
			get { return _substepNumber; }
			set
			{
				_substepNumber = value;
				// Also notifies SubstepDescriptionFormatted so text built from the substep fields
				// refreshes.
				OnPropertyChanged(nameof(SubstepNumber), nameof(SubstepNumberZeroBased), "SubstepDescriptionFormatted");
			}
		}

		private int _substepCount = 0;
		public int SubstepCount
		{
			get { return _substepCount; }
			set
			{
				_substepCount = value;
				OnPropertyChanged(nameof(SubstepCount), nameof(HasSubsteps), "SubstepDescriptionFormatted");
			}
		}
		public bool HasSubsteps => _substepCount > 0;

		private string _substepDescription;
		public string SubstepDescription
		{
			get { return _substepDescription; }
			set
			{
				_substepDescription = value;
				OnPropertyChanged(nameof(SubstepDescription), "SubstepDescriptionFormatted");
			}
		}

		#endregion

		#region Posprzątanie

		private ManualResetEvent _disposeEvent = new ManualResetEvent(false);

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Sets the event before disposing it so waiters are released. Nulling it makes later
			// calls no-ops.
			if (disposing && _disposeEvent != null)
			{
				_disposeEvent.Set();
				_disposeEvent.Dispose();
				_disposeEvent = null;
			}
		}

		#endregion
	}

	public enum LaunchStepExecutionState
	{
		Prepared,
		Running,
		Finished,
		Cancelled
	}

	public static class LaunchStepExecutionExtensions
	{
		public static bool IsCancelled(this LaunchStepExecutionBase step)
		{
			// A null step counts as not cancelled.
			return step != null && step.IsCancelled;
		}
	}
}
