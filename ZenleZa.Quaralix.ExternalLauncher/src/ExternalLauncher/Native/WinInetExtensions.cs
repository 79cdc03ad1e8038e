/*
 * Holds WinINet option identifiers and suppression values as uint-backed enums, matching the
 * unsigned option values the native API takes.
 */
namespace ZenleZa.Quaralix.ExternalLauncher.Native
{
	internal enum InternetOption : uint
	{
		INTERNET_OPTION_END_BROWSER_SESSION = 42,
		INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81
	}

	internal enum InternetOptionSuppress : uint
	{
		INTERNET_SUPPRESS_RESET_ALL = 0,
		INTERNET_SUPPRESS_COOKIE_POLICY = 1,
		INTERNET_SUPPRESS_COOKIE_POLICY_RESET = 2,
		INTERNET_SUPPRESS_COOKIE_PERSIST = 3,
		INTERNET_SUPPRESS_COOKIE_PERSIST_RESET = 4,
	}
}
