using System;
using System.Collections.Generic;
using System.Linq;

namespace Privobex.TelbeRo.Data
{
    public static class Domains
    {
        /// <summary>
        /// Yes No Vals
        /// </summary>
        [Privobex.Data.DbDataDomain]
        public static class YN
        {
            
            /// <summary>
            /// Yes
            /// </summary>
            public const string Yes = "Y";
            
            /// <summary>
            /// No
            /// </summary>
            public const string No = "N";
            
            /// <summary>
            /// Order here sets the order of GetValues and ToArray.
            /// </summary>
            private static readonly System.Collections.ObjectModel.ReadOnlyCollection<string> values = System.Array.AsReadOnly(new string[] {
                        "Y",
                        "N"});
            public static IEnumerable<string> GetValues()
            {
                // Returns the shared read-only collection, so callers cannot change the list.
                return values;
            }
            
            public static string[] ToArray()
            {
                // Returns a new array on each call, so callers may change it freely.
                return values.ToArray();
            }
            
            /// <summary>
            /// Gets a friendly display name for the specified "YN" code; throws an exception for an unexpected value.
            /// </summary>
            /// <param name="code">Code to parse.</param>
            /// <returns>Friendly name.</returns>
            public static string GetName(string code)
            {
                // Matching is exact and case-sensitive on the code, unlike name parsing, so "y" is
                // rejected.
                switch(code)
                {
                    case Yes: return "Yes";
                    case No: return "No";
                    // A null code also lands here, so null is reported as out of range rather than
                    // as a null argument.
                    default: throw new ArgumentOutOfRangeException(nameof(code));
                }
            }
            
            /// <summary>
            /// Validates that the specified domain code exists.
            /// </summary>
            /// <param name="code">Code to parse.</param>
            public static void Validate(string code)
            {
                // Used only for its exception; the display name is discarded.
                GetName(code);
            }
            
            /// <summary>
            /// Attempts to parse a friendly name for the specified "YN"; returns null if there is an error.
            /// </summary>
            /// <param name="name">Friendly name or code to parse.</param>
            /// <returns>System name if parse succeeds; otherwise null.</returns>
            public static string TryParseName(string name)
            {
                // Returns null for null, empty or unknown names instead of throwing.
                System.Exception error;
                return TryParseName(name, out error);
            }
            
            /// <summary>
            /// Parses a friendly name for the specified "YN" and throws an exception if there is an error.
            /// </summary>
            /// <param name="name">Friendly name or code to parse.</param>
            /// <returns>System name if parse succeeds; otherwise throws an exception.</returns>
            public static string ParseName(string name)
            {
                System.Exception error;
                // The out error is always set whenever the private overload returns null, so this
                // throw never receives null.
                return TryParseName(name, out error) ?? throw error;
            }
            
            private static string TryParseName(string name, out System.Exception error)
            {
                // Empty input is reported as ArgumentNullException as well, so callers cannot tell
                // empty from null by exception type.
                if(string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException(nameof(name));
                    return null;
                }

                // Only display names are accepted, compared without case; a raw code such as "Y"
                // does not parse and yields null.
                var result =
                    string.Equals(name, "Yes", System.StringComparison.OrdinalIgnoreCase) ? Yes :
                    string.Equals(name, "No", System.StringComparison.OrdinalIgnoreCase) ? No :
                    null;

                if (result == null)
                {
                    error = new ArgumentException($"Domain name {name} is not valid.");
                    return null;
                }
                else
                {
                    error = null;
                    return result;
                }
            }
        }

        [Privobex.Data.DbDataDomain]
        public static class Authors
        {
            
            /// <summary>
            /// Constant names differ from the stored code and display name; code "alice" displays
            /// as "Alice".
            /// </summary>
            public const string Pete = "alice";
            
            public const string Kim = "bob";
            
            public const string Tod = "carol";
            
            private static readonly System.Collections.ObjectModel.ReadOnlyCollection<string> values = System.Array.AsReadOnly(new string[] {
                        "alice",
                        "bob",
                        "carol"});
            public static IEnumerable<string> GetValues()
            {
                return values;
            }
            
            public static string[] ToArray()
            {
                return values.ToArray();
            }
            
            /// <summary>
            /// Gets a friendly display name for the specified "Authors" code; throws an exception for an unexpected value.
            /// </summary>
            /// <param name="code">Code to parse.</param>
            /// <returns>Friendly name.</returns>
            public static string GetName(string code)
            {
                // Switch compares against the stored codes, so "alice" maps to "Alice" but "Alice"
                // throws.
                switch(code)
                {
                    case Pete: return "Alice";
                    case Kim: return "Bob";
                    case Tod: return "Carol";
                    default: throw new ArgumentOutOfRangeException(nameof(code));
                }
            }
            
            /// <summary>
            /// Validates that the specified domain code exists.
            /// </summary>
            /// <param name="code">Code to parse.</param>
            public static void Validate(string code)
            {
                GetName(code);
            }
            
            /// <summary>
            /// Attempts to parse a friendly name for the specified "Authors"; returns null if there is an error.
            /// </summary>
            /// <param name="name">Friendly name or code to parse.</param>
            /// <returns>System name if parse succeeds; otherwise null.</returns>
            public static string TryParseName(string name)
            {
                System.Exception error;
                return TryParseName(name, out error);
            }
            
            /// <summary>
            /// Parses a friendly name for the specified "Authors" and throws an exception if there is an error.
            /// </summary>
            /// <param name="name">Friendly name or code to parse.</param>
            /// <returns>System name if parse succeeds; otherwise throws an exception.</returns>
            public static string ParseName(string name)
            {
                System.Exception error;
                return TryParseName(name, out error) ?? throw error;
            }
            
            private static string TryParseName(string name, out System.Exception error)
            {
                if(string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException(nameof(name));
                    return null;
                }

                // Matches display names without case, so "ALICE" parses to the code "alice"; codes
                // themselves match only because they differ from names just by case.
                var result =
                    string.Equals(name, "Alice", System.StringComparison.OrdinalIgnoreCase) ? Pete :
                    string.Equals(name, "Bob", System.StringComparison.OrdinalIgnoreCase) ? Kim :
                    string.Equals(name, "Carol", System.StringComparison.OrdinalIgnoreCase) ? Tod :
                    null;

                if (result == null)
                {
                    error = new ArgumentException($"Domain name {name} is not valid.");
                    return null;
                }
                else
                {
                    error = null;
                    return result;
                }
            }
        }

        [Privobex.Data.DbDataDomain]
        public static class ExecutionStatus
        {
            
            /// <summary>
            /// Success
            /// </summary>
            public const string Success = "S";
            
            /// <summary>
            /// Warning
            /// </summary>
            public const string Warning = "W";
            
            /// <summary>
            /// Error
            /// </summary>
            public const string Error = "E";
            
            private static readonly System.Collections.ObjectModel.ReadOnlyCollection<string> values = System.Array.AsReadOnly(new string[] {
                        "S",
                        "W",
                        "E"});
            public static IEnumerable<string> GetValues()
            {
                return values;
            }
            
            public static string[] ToArray()
            {
                return values.ToArray();
            }
            
            /// <summary>
            /// Gets a friendly display name for the specified "ExecutionStatus" code; throws an exception for an unexpected value.
            /// </summary>
            /// <param name="code">Code to parse.</param>
            /// <returns>Friendly name.</returns>
            public static string GetName(string code)
            {
                // Codes are single letters, so "s" or "Success" here throws; only the exact
                // uppercase code works.
                switch(code)
                {
                    case Success: return "Success";
                    case Warning: return "Warning";
                    case Error: return "Error";
                    default: throw new ArgumentOutOfRangeException(nameof(code));
                }
            }
            
            /// <summary>
            /// Validates that the specified domain code exists.
            /// </summary>
            /// <param name="code">Code to parse.</param>
            public static void Validate(string code)
            {
                GetName(code);
            }
            
            /// <summary>
            /// Attempts to parse a friendly name for the specified "ExecutionStatus"; returns null if there is an error.
            /// </summary>
            /// <param name="name">Friendly name or code to parse.</param>
            /// <returns>System name if parse succeeds; otherwise null.</returns>
            public static string TryParseName(string name)
            {
                System.Exception error;
                return TryParseName(name, out error);
            }
            
            /// <summary>
            /// Parses a friendly name for the specified "ExecutionStatus" and throws an exception if there is an error.
            /// </summary>
            /// <param name="name">Friendly name or code to parse.</param>
            /// <returns>System name if parse succeeds; otherwise throws an exception.</returns>
            public static string ParseName(string name)
            {
                System.Exception error;
                return TryParseName(name, out error) ?? throw error;
            }
            
            private static string TryParseName(string name, out System.Exception error)
            {
                if(string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException(nameof(name));
                    return null;
                }

                // "error" or "ERROR" parse to "E"; the code "E" itself does not parse.
                var result =
                    string.Equals(name, "Success", System.StringComparison.OrdinalIgnoreCase) ? Success :
                    string.Equals(name, "Warning", System.StringComparison.OrdinalIgnoreCase) ? Warning :
                    string.Equals(name, "Error", System.StringComparison.OrdinalIgnoreCase) ? Error :
                    null;

                if (result == null)
                {
                    error = new ArgumentException($"Domain name {name} is not valid.");
                    return null;
                }
                else
                {
                    error = null;
                    return result;
                }
            }
        }

        [Privobex.Data.DbDataDomain]
        public static class VulnerabilityEntryAction
        {
            
            /// <summary>
            /// Created
            /// </summary>
            public const string Created = "C";
            
            /// <summary>
            /// Updated
            /// </summary>
            public const string Updated = "U";
            
            /// <summary>
            /// None
            /// </summary>
            public const string None = "N";
            
            /// <summary>
            /// The code "N" here is the same string as YN.No, so a stored value alone does not tell
            /// which domain it belongs to.
            /// </summary>
            private static readonly System.Collections.ObjectModel.ReadOnlyCollection<string> values = System.Array.AsReadOnly(new string[] {
                        "C",
                        "U",
                        "N"});
            public static IEnumerable<string> GetValues()
            {
                return values;
            }
            
            public static string[] ToArray()
            {
                return values.ToArray();
            }
            
            /// <summary>
            /// Gets a friendly display name for the specified "VulnerabilityEntryAction" code; throws an exception for an unexpected value.
            /// </summary>
            /// <param name="code">Code to parse.</param>
            /// <returns>Friendly name.</returns>
            public static string GetName(string code)
            {
                switch(code)
                {
                    case Created: return "Created";
                    case Updated: return "Updated";
                    case None: return "None";
                    default: throw new ArgumentOutOfRangeException(nameof(code));
                }
            }
            
            /// <summary>
            /// Validates that the specified domain code exists.
            /// </summary>
            /// <param name="code">Code to parse.</param>
            public static void Validate(string code)
            {
                GetName(code);
            }
            
            /// <summary>
            /// Attempts to parse a friendly name for the specified "VulnerabilityEntryAction"; returns null if there is an error.
            /// </summary>
            /// <param name="name">Friendly name or code to parse.</param>
            /// <returns>System name if parse succeeds; otherwise null.</returns>
            public static string TryParseName(string name)
            {
                System.Exception error;
                return TryParseName(name, out error);
            }
            
            /// <summary>
            /// Parses a friendly name for the specified "VulnerabilityEntryAction" and throws an exception if there is an error.
            /// </summary>
            /// <param name="name">Friendly name or code to parse.</param>
            /// <returns>System name if parse succeeds; otherwise throws an exception.</returns>
            public static string ParseName(string name)
            {
                System.Exception error;
                return TryParseName(name, out error) ?? throw error;
            }
            
            private static string TryParseName(string name, out System.Exception error)
            {
                if(string.IsNullOrEmpty(name))
                {
                    error = new ArgumentNullException(nameof(name));
                    return null;
                }

                // "none" parses to "N"; the single-letter codes themselves do not parse.
                var result =
                    string.Equals(name, "Created", System.StringComparison.OrdinalIgnoreCase) ? Created :
                    string.Equals(name, "Updated", System.StringComparison.OrdinalIgnoreCase) ? Updated :
                    string.Equals(name, "None", System.StringComparison.OrdinalIgnoreCase) ? None :
                    null;

                if (result == null)
                {
                    error = new ArgumentException($"Domain name {name} is not valid.");
                    return null;
                }
                else
                {
                    error = null;
                    return result;
                }
            }
        }
    }
}
