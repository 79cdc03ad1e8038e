using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Zenrilio.SyncCore.Common.ServiceArguments
{
    /// <summary>
    /// Based on msdn solution. http://www.codeproject.com/KB/recipes/command_line.aspx
    /// This class is used to parse command line parameters in an easy way, also handles spaces
    /// escaped by a single or double quotes, also creates unix style /variable:Value and -variable:Value arguments.
    /// All in System.Collections.Specialized.StringDictionary 
    /// Also handles parameters without values (such a parameter gets a default value: "true" for
    /// known boolean switches, string.Empty otherwise).
    /// </summary>
    internal class Arguments
    {
        public StringDictionary Parameters;

        public Arguments(string[] Args)
        {
            Parameters = new StringDictionary();
            // The split is limited to 3 parts, so only the first '=' or ':' divides the name from
            // the value. Example: /p:"a:b" gives "p" and "a:b".
            var Spliter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Strips at most one quote character from each end of the value.
            var Remover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            string Parameter = null;

            // Valid parameters forms:
            // {-,/,--}param{ ,=,:}((",')value(",'))
            // Examples: 
            // -param1 value1 --param2 /param3:"Test-:-work" 
            //   /param4=happy -param5 '--=nice=--'
            foreach (string Txt in Args)
            {
                // Look for new parameters (-,/ or --) and a
                // possible enclosed value (=,:); any other token is a value, kept whole
                string[] Parts = Txt.StartsWith("-") || Txt.StartsWith("/") ? Spliter.Split(Txt, 3) : new[] { Txt };
                switch (Parts.Length)
                {
                    // Found a value (for the last parameter 
                    // found (space separator))
                    case 1:
                        if (Parameter != null)
                        {
                            // The first value wins; later duplicates of the same name are ignored.
                            if (!Parameters.ContainsKey(Parameter))
                            {
                                Parts[0] = Remover.Replace(Parts[0], "$1");
                                Parameters.Add(Parameter, Parts[0]);
                            }
                            Parameter = null;
                        }
                        break;
                    // Found just a parameter
                    case 2:
                        // The last parameter is still waiting. 
                        // With no value, set its default value.
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                            {
                                // A switch with no value gets a default: "true" for the known
                                // boolean settings and an empty string for any other, so the
                                // indexer still finds it.
                                Parameters.Add(Parameter, GetDefaultValue(Parameter));
                            }
                        }
                        Parameter = Parts[1];
                        break;
                    // Parameter with enclosed value
                    case 3:
                        // The last parameter is still waiting. 
                        // With no value, set its default value.
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                            {
                                Parameters.Add(Parameter, GetDefaultValue(Parameter));
                            }
                        }

                        Parameter = Parts[1];

                        // Remove possible enclosing characters 
                        // (",')
                        if (!Parameters.ContainsKey(Parameter))
                        {
                            Parts[2] = Remover.Replace(Parts[2], "$1");
                            Parameters.Add(Parameter, Parts[2]);
                        }

                        // The value was already taken, so the next token starts a new parameter.
                        Parameter = null;
                        break;
                }
            }
            // In case a parameter is still waiting
            if (Parameter != null)
            {
                if (!Parameters.ContainsKey(Parameter))
                {
                    Parameters.Add(Parameter, GetDefaultValue(Parameter));
                }
            }
        }

        // Retrieve a parameter value if it exists 
        // (overriding C# indexer property)
        public string this[string Param]
        {
            get
            {
                // Returns null for an absent name; StringDictionary lookups ignore case.
                return Parameters[Param];
            }
        }

        private string GetDefaultValue(string parameter)
        {
            if (string.Compare(parameter, "EncryptDatabaseUserPass", ignoreCase: true) == 0
                || string.Compare(parameter, "IntegratedSecurity", ignoreCase: true) == 0
                || string.Compare(parameter, "TrustedConnection", ignoreCase: true) == 0
                || string.Compare(parameter, "EncryptSubiektUserPass", ignoreCase: true) == 0)
            {
                return "true";
            }
            return string.Empty;
        }
    }
}
