/*
 * Holds the launch arguments and credentials for one sync run and exposes both as read-only
 * properties; the constructor rejects null for either, so both properties always return a non-null
 * value.
 */
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.ServiceArguments;
using System;


namespace Zenrilio.SyncCore.Common
{
	public class ApplicationData : IApplicationData
	{
		private readonly SyncLaunchArgs _syncLaunchArgs;
		private readonly ZenrilioCredentials _credentials;

		public ApplicationData(SyncLaunchArgs syncLaunchArgs, ZenrilioCredentials credentials)
		{
			// Checked in parameter order, so when both arguments are null the error names
			// syncLaunchArgs.
			if (syncLaunchArgs == null)
			{
				throw new ArgumentNullException("syncLaunchArgs");
			}
			if (credentials == null)
			{
				throw new ArgumentNullException("credentials");
			}
			_syncLaunchArgs = syncLaunchArgs;
			_credentials = credentials;
		}

		public SyncLaunchArgs LaunchArguments
		{
			get { return _syncLaunchArgs; }
		}

		public ZenrilioCredentials ZenrilioCredentials
		{
			get { return _credentials; }
		}
	}
}
