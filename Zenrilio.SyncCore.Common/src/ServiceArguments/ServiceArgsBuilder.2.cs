/*
 * Converts a command-line style array of flag/value pairs to a ServiceArgs object and back.
 * GetServiceArgs walks the array and matches each flag case-sensitively, taking the next element
 * as that flag's value. GetArrayFromServiceArgs writes the same flags, and the service starter
 * passes that array to a Windows service it starts, so the output can be parsed back by
 * GetServiceArgs. Unknown elements are skipped. A flag at the end of the array with no value after
 * it leaves its property unchanged.
 */
using Zenrilio.SyncCore.Common.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
namespace Zenrilio.SyncCore.Common.ServiceArguments
{
    /// <summary>
    /// Wszelkie informacje otrzymane z argumentów są zawarte w klasie ServiceArgs
    /// </summary>
    public class ServiceArgsBuilder
    {
        /// <summary>
        /// Returns null for a null or empty array; otherwise returns a new ServiceArgs in which
        /// only the properties whose flags appear are set. Each case pre-increments i, which
        /// consumes the value, and the loop's own increment then moves to the next flag. Values are
        /// not checked, so a flag followed directly by another flag takes that flag as its value:
        /// {"-userName", "-userPass", "x"} sets UserName to "-userPass" and then skips "x". A
        /// repeated flag keeps its last value.
        /// </summary>
        public ServiceArgs GetServiceArgs(string[] args)
        {
            ServiceArgs serviceArgs = new ServiceArgs();
            if (args == null || args.Length == 0) return null;

            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    #region case values
                    case "-sync2":
                        // ++i both moves to the value and guards the index: with {"-sync2"} alone,
                        // i becomes 1, the test 1 > 1 fails, and the loop ends with SyncUrl unset.
                        if (args.Length > ++i)
                        {
                            serviceArgs.SyncUrl = args[i];
                        }
                        break;
                    case "-userName":
                        if (args.Length > ++i)
                        {
                            serviceArgs.UserName = args[i];
                        }
                        break;
                    case "-userPass":
                        if (args.Length > ++i)
                        {
                            serviceArgs.UserPass = args[i];
                        }
                        break;
                    case "-serviceName":
                        if (args.Length > ++i)
                        {
                            serviceArgs.ServiceName = args[i];
                        }
                        break;
                    case "-Lifetime":
                        if (args.Length > ++i)
                        {
                            serviceArgs.LifeTime = args[i];
                        }
                        break;
                    case "-serverOrIp":
                        if (args.Length > ++i)
                        {
                            serviceArgs.ServerOrIp = args[i];
                        }
                        break;
                    case "-database":
                       if (args.Length > ++i)
                        {
                            serviceArgs.Database = args[i];
                        }
                        break;
                    case "-userD":
                        if (args.Length > ++i)
                        {
                            serviceArgs.UserNameToDB = args[i];
                        }
                        break;
                    case "-passD":
                        if (args.Length > ++i)
                        {
                            serviceArgs.UserPassToDB = args[i];
                        }
                        break;
                    case "-IntegratedSecurity":
                        if (args.Length > ++i)
                        {
                            // The value is compared case-insensitively, so "True" and "FALSE" both
                            // work; any other text still consumes the element but leaves
                            // IntegratedSecurity at its prior value.
                            if (args[i].ToLower() == "true")
                            {
                                serviceArgs.IntegratedSecurity = true;
                            }
                            else if(args[i].ToLower() == "false")
                            {
                                serviceArgs.IntegratedSecurity = false;
                            }
                        }
                        break;
                    case "-SyncStartCommand":
                        if (args.Length > ++i)
                        {
                            // Names are matched case-sensitively and mirror the enum member names,
                            // so the ToString text written by GetArrayFromServiceArgs parses back
                            // to the same value; unrecognised text, "None" included, yields None.
                            switch(args[i])
                            {
                                case "Start":
                                    serviceArgs.SyncStartCommand = SyncStartCommandEnum.Start;
                                    break;
                                case "Stop":
                                    serviceArgs.SyncStartCommand = SyncStartCommandEnum.Stop;
                                    break;
                                case "Clean":
                                    serviceArgs.SyncStartCommand = SyncStartCommandEnum.Clean;
                                    break;
                                case "AutoStart":
                                    serviceArgs.SyncStartCommand = SyncStartCommandEnum.AutoStart;
                                    break;
                                case "Uninstall":
                                    serviceArgs.SyncStartCommand = SyncStartCommandEnum.Uninstall;
                                    break;
                                case "NoTracking":
                                    serviceArgs.SyncStartCommand = SyncStartCommandEnum.NoTracking;
                                    break;
                                case "TurnOnTracking":
                                    serviceArgs.SyncStartCommand = SyncStartCommandEnum.TurnOnTracking;
                                    break;
                                default:
                                    serviceArgs.SyncStartCommand = SyncStartCommandEnum.None;
                                    break;
                            }
                        }
                        break;
                    case "-isWindowsAuthentication":
                        if (args.Length > ++i)
                        {
                            // bool.Parse accepts only true or false (any case, surrounding
                            // whitespace allowed) and throws FormatException otherwise, which
                            // aborts the whole parse, unlike the tolerant -IntegratedSecurity
                            // handling.
                            serviceArgs.LogOnAsUser = bool.Parse(args[i]);
                        }
                        break;

                    case "-sync2Version":
                        if (args.Length > ++i)
                        {
                            // Parsed with the invariant culture; a non-numeric or out-of-range
                            // value throws and aborts the whole parse.
                            serviceArgs.SyncUrlVersion = int.Parse(args[i], CultureInfo.InvariantCulture);
                        }
                        break;
                    case "-windowsLogin":
                        if (args.Length > ++i)
                        {
                            serviceArgs.WindowsUserName = args[i];
                        }
                        break;

                    case "-windowsPassword":
                        if (args.Length > ++i)
                        {
                            serviceArgs.WindowsUserPass = args[i];
                        }
                        break;

                    case "-RootPath":
                        if (args.Length > ++i)
                        {
                            serviceArgs.RootPath = args[i];
                        }
                        break;

                    // Elements that are not known flags, stray values included, are ignored.
                    default:
                        break;
                    #endregion case values
                }
            }

            return serviceArgs;
        }

        /// <summary>
        /// Builds the flag/value array for a service start and returns null for null input. String
        /// properties that are null, empty or whitespace are omitted. -IntegratedSecurity,
        /// -SyncStartCommand and -isWindowsAuthentication are written in every case, so the array
        /// is never empty.
        /// </summary>
        public string[] GetArrayFromServiceArgs(ServiceArgs serviceArgs)
        {
            if (serviceArgs == null) return null;

            List<string> argumentsList = new List<string>();
            if (string.IsNullOrWhiteSpace(serviceArgs.SyncUrl) == false)
            {
                argumentsList.Add("-sync2");
                argumentsList.Add(serviceArgs.SyncUrl);
            }
            if (string.IsNullOrWhiteSpace(serviceArgs.UserName) == false)
            {
                argumentsList.Add("-userName");
                argumentsList.Add(serviceArgs.UserName);
            }
            if (string.IsNullOrWhiteSpace(serviceArgs.UserPass) == false)
            {
                argumentsList.Add("-userPass");
                argumentsList.Add(serviceArgs.UserPass);
            }
            if (string.IsNullOrWhiteSpace(serviceArgs.ServiceName) == false)
            {
                argumentsList.Add("-serviceName");
                argumentsList.Add(serviceArgs.ServiceName);
            }
            if (string.IsNullOrWhiteSpace(serviceArgs.LifeTime) == false)
            {
                argumentsList.Add("-Lifetime");
                argumentsList.Add(serviceArgs.LifeTime);
            }
            if (string.IsNullOrWhiteSpace(serviceArgs.ServerOrIp) == false)
            {
                argumentsList.Add("-serverOrIp");
                argumentsList.Add(serviceArgs.ServerOrIp);
            }
            if (string.IsNullOrWhiteSpace(serviceArgs.Database) == false)
            {
                argumentsList.Add("-database");
                argumentsList.Add(serviceArgs.Database);
            }
            if (string.IsNullOrWhiteSpace(serviceArgs.UserNameToDB) == false)
            {
                argumentsList.Add("-userD");
                argumentsList.Add(serviceArgs.UserNameToDB);
            }
            if (string.IsNullOrWhiteSpace(serviceArgs.UserPassToDB) == false)
            {
                argumentsList.Add("-passD");
                argumentsList.Add(serviceArgs.UserPassToDB);
            }
            // Both branches write the flag, as "true" or "false", which are the two texts
            // GetServiceArgs recognises for it.
            if (serviceArgs.IntegratedSecurity)
            {
                argumentsList.Add("-IntegratedSecurity");
                argumentsList.Add("true");
            }
            else
            {
                argumentsList.Add("-IntegratedSecurity");
                argumentsList.Add("false");
            }
            // An enum's ToString yields a member name or number and is never blank, so this pair
            // is written for every value, None included; the name parses back through the switch
            // in GetServiceArgs.
            if (string.IsNullOrWhiteSpace(serviceArgs.SyncStartCommand.ToString()) == false)
            {
                argumentsList.Add("-SyncStartCommand");
                argumentsList.Add(serviceArgs.SyncStartCommand.ToString());
            }


            // When LogOnAsUser is set, the Windows login and password follow unconditionally, even
            // if blank; otherwise only the false flag is written and the Windows credentials are
            // left out.
            if (serviceArgs.LogOnAsUser)
            {
                argumentsList.Add("-isWindowsAuthentication");
                argumentsList.Add("true");
                argumentsList.Add("-windowsLogin");
                argumentsList.Add(serviceArgs.WindowsUserName);
                argumentsList.Add("-windowsPassword");
                argumentsList.Add(serviceArgs.WindowsUserPass);
            }
            else
            {
                argumentsList.Add("-isWindowsAuthentication");
                argumentsList.Add("false");
            }

            // Zero or negative versions are omitted, so parsing the array back leaves
            // SyncUrlVersion at the ServiceArgs default.
            if (serviceArgs.SyncUrlVersion > 0)
            {
                argumentsList.Add("-sync2Version");
                argumentsList.Add(serviceArgs.SyncUrlVersion.ToString());
            }
            if (string.IsNullOrWhiteSpace(serviceArgs.RootPath) == false)
            {
                argumentsList.Add("-RootPath");
                argumentsList.Add(serviceArgs.RootPath);
            }
            return argumentsList.ToArray();
        }
    }
}
