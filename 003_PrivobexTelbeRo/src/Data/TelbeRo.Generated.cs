using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Privobex.Data;
using Privobex.IO;

namespace Privobex.TelbeRo.Data
{
    public static partial class Tables
    {
        /// <summary>
        /// This is typed as returning int so it can sit in a branch of the conditional expressions
        /// in CompareTo. It never actually returns.
        /// </summary>
        [DoesNotReturn]
        private static int ThrowArgumentException() => throw new ArgumentException("Invalid comparison value.");
        
        /// <summary>Represents a record in the <c>Vulnerabilities_Extended</c> view.</summary>
        public record Vulnerabilities_Extended

        {
            /// <summary>
            /// Entries are separated by newlines. Trimming removes a trailing '\r' from CRLF text,
            /// and blank lines are dropped. A null column gives an empty array, never null.
            /// </summary>
            public string[] References =>this.References_Text?.Split('\n', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries)  ??  Array.Empty<string>();
            /// <summary>
            /// A new array is built on every read, so callers can change it without affecting the
            /// record.
            /// </summary>
            public string[] Cwes
            {
                get
                {
                    var list = new List<string>();
                    // Each comma-separated number gets a "CWE-" prefix. For example, "79, 89"
                    // gives "CWE-79" and "CWE-89". Empty items are skipped, and a null column
                    // gives an empty array.
                    foreach (var item in this.CweNumbers_Csv?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(i => "CWE-" + i) ?? Array.Empty<string>())
                    {
                        list.Add(item);
                    }
                    return list.ToArray();
                }
            }
            /// <summary>
            /// This yields null when the text is missing or cannot be parsed, so callers must check
            /// for null. It is parsed again on every read.
            /// </summary>
            public Privobex.Security.Scoring.CvssScore CvssScore => Privobex.Security.Scoring.CvssScore.TryParse(this.CVSSScore_Text, out var score) ? score : null;

            /// <summary>Identifies the value of the <c>Analysis_Text</c> column.</summary>
            public string Analysis_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Author_Text</c> column.</summary>
            public string Author_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>CveId_Text</c> column.</summary>
            public string CveId_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>CVSSScore_Text</c> column.</summary>
            public string CVSSScore_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>CweNumbers_Csv</c> column.</summary>
            public string CweNumbers_Csv
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Details_Text</c> column.</summary>
            public string Details_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Ecosystem_Name</c> column.</summary>
            public required string Ecosystem_Name
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>External_Id</c> column.</summary>
            public required string External_Id
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>HasAnalysis_Indicator</c> column.</summary>
            public YNIndicator HasAnalysis_Indicator
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Modified_Date</c> column.</summary>
            public DateTime Modified_Date
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Published_Date</c> column.</summary>
            public DateTime? Published_Date
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>References_Text</c> column.</summary>
            public string References_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Source_Name</c> column.</summary>
            public required string Source_Name
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Summary_Text</c> column.</summary>
            public string Summary_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>UniqueId_Text</c> column.</summary>
            public required string UniqueId_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Vulnerability_Id</c> column.</summary>
            public int Vulnerability_Id
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>VulnerabilityAnalysis_Id</c> column.</summary>
            public int? VulnerabilityAnalysis_Id
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Withdrawn_Date</c> column.</summary>
            public DateTime? Withdrawn_Date
            {
                get;
                init;
            }

        }
        
        /// <summary>Represents a record in the <c>VulnerabilityPackages</c> view.</summary>
        public partial record VulnerabilityPackages

        {
            public string DisplayName
            {
                get
                {
                    // PUrl_Text is required, but a null value would still make Regex.Match throw.
                    // Any text that is not a "pkg:type/name" string falls through to "invalid".
                    var match = PUrlRegex().Match(this.PUrl_Text);
                    if (match.Success)
                    {
                        var type = match.Groups[1].ValueSpan;
                        var nameWithNamespace = Uri.UnescapeDataString(match.Groups[2].Value);
                        var qualifiers = string.Empty;
                        if (match.Groups[3].Success)
                        {
                            // Qualifiers are ordered by key and only their unescaped values are
                            // shown. Any part that does not split into exactly a key and a value
                            // is dropped. For example, "os=linux&arch=x64" becomes "x64, linux".
                            var values = string.Join(", ", match.Groups[3].Value.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', StringSplitOptions.RemoveEmptyEntries)).Where(a => a.Length == 2).OrderBy(a => a[0]).Select(a => Uri.UnescapeDataString(a[1])));
                            qualifiers = " " + values;
                        }
                        // The output looks like "@scope/lib x64, linux (npm)". Without qualifiers
                        // it is just "@scope/lib (npm)".
                        return $"{nameWithNamespace}{qualifiers} ({type})";
                    }
                    else
                    {
                        // A fixed placeholder is returned instead of throwing, so one malformed
                        // row cannot break a whole listing.
                        return "invalid";
                    }
                }
            }

            /// <summary>
            /// This uses the same parsing as DisplayName but leaves out the "(type)" suffix. Both
            /// must change together to stay consistent.
            /// </summary>
            public string Name
            {
                get
                {
                    var match = PUrlRegex().Match(this.PUrl_Text);
                    if (match.Success)
                    {
                        var nameWithNamespace = Uri.UnescapeDataString(match.Groups[2].Value);
                        var qualifiers = string.Empty;
                        if (match.Groups[3].Success)
                        {
                            var values = string.Join(", ", match.Groups[3].Value.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', StringSplitOptions.RemoveEmptyEntries)).Where(a => a.Length == 2).OrderBy(a => a[0]).Select(a => Uri.UnescapeDataString(a[1])));
                            qualifiers = " " + values;
                        }
                        return $"{nameWithNamespace}{qualifiers}";
                    }
                    else
                    {
                        // This matches DisplayName's fallback so both properties agree on bad
                        // input.
                        return "invalid";
                    }
                }
            }

            /// <summary>
            /// The range text is parsed again on every read, so cache the result if it is used in a
            /// loop.
            /// </summary>
            public string DisplayVersion => Privobex.Security.AffectedVersionRange.Parse(this.AffectedVersions_Text).ToString("D", null);

            /// <summary>Identifies the value of the <c>AffectedVersions_Text</c> column.</summary>
            public string AffectedVersions_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>PUrl_Text</c> column.</summary>
            public required string PUrl_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Vulnerability_Id</c> column.</summary>
            public int Vulnerability_Id
            {
                get;
                init;
            }

            /// <summary>
            /// Group 1 is the package type, up to the first '/'. Group 2 is everything after it up
            /// to the first '?', so a namespace and name stay together. Group 3 holds the optional
            /// qualifier string. ExplicitCapture keeps the unnamed outer group from capturing, and
            /// Singleline lets '.' match newlines in qualifiers. For example,
            /// "pkg:npm/%40scope/lib?os=linux" gives "npm", "%40scope/lib" and "os=linux".
            /// </summary>
            [System.Text.RegularExpressions.GeneratedRegexAttribute("^pkg:(?<1>[^/]+)/(?<2>[^?]+)(\\?(?<3>.+))?$", System.Text.RegularExpressions.RegexOptions.ExplicitCapture | System.Text.RegularExpressions.RegexOptions.Singleline)]
            private static partial System.Text.RegularExpressions.Regex PUrlRegex();
        }
        
        /// <summary>Represents a record in the <c>ScopedExecutionLogs</c> table.</summary>
        public record ScopedExecutionLogs : Privobex.TelbeRo.Logging.IScopedExecutionLogNode
            , IComparable<Privobex.TelbeRo.Logging.IScopedExecutionLogNode>
        {
            /// <summary>
            /// Scopes link to their parent scope. Top-level scopes have a null parent and are not
            /// written as children of any scope.
            /// </summary>
            int? Privobex.TelbeRo.Logging.IScopedExecutionLogNode.ParentNodeId => this.Parent_Scope_Sequence;

            int IComparable<Privobex.TelbeRo.Logging.IScopedExecutionLogNode>.CompareTo(Privobex.TelbeRo.Logging.IScopedExecutionLogNode other)
            {
                // Two scopes order by sequence. A scope and an entry order by their timestamps, so
                // entries fall among child scopes in time order. Comparing with any other node
                // type throws.
                return other is Tables.ScopedExecutionLogs scope ? this.Scope_Sequence.CompareTo(scope.Scope_Sequence) : 
                    other is Tables.ScopedExecutionLogEntries entry ? this.Start_Date.CompareTo(entry.LogEntry_Date) : ThrowArgumentException();
            }

            /// <summary>
            /// Each level adds one space of indent. The scope's children are written recursively
            /// one level deeper, and a blank line closes the scope. The whole node list is scanned
            /// for every scope, so the cost grows with scopes times nodes.
            /// </summary>
            void Privobex.TelbeRo.Logging.IScopedExecutionLogNode.WriteText(int level, System.IO.TextWriter writer, IReadOnlyList<Privobex.TelbeRo.Logging.IScopedExecutionLogNode> allNodes)
            {
                for (int i = 0; i < level; i++)
                    writer.Write(' ');

                writer.Write("** ");
                writer.Write(AH.CoalesceString(this.Scope_Name, "(unnamed scope)"));
                writer.WriteLine(" **");

                // Order() relies on the IComparable implementations on both record types. A node
                // type that lacks one fails here.
                foreach (var child in allNodes.Where(n => n.ParentNodeId == this.Scope_Sequence).Order())
                    child.WriteText(level + 1, writer, allNodes);

                writer.WriteLine();
            }

            /// <summary>Identifies the value of the <c>End_Date</c> column.</summary>
            public DateTime? End_Date
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Execution_Id</c> column.</summary>
            public int Execution_Id
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>HighestLogEntry_Level</c> column.</summary>
            public int? HighestLogEntry_Level
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Parent_Scope_Sequence</c> column.</summary>
            public int? Parent_Scope_Sequence
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Scope_Name</c> column.</summary>
            public required string Scope_Name
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Scope_Sequence</c> column.</summary>
            public int Scope_Sequence
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Start_Date</c> column.</summary>
            public DateTime Start_Date
            {
                get;
                init;
            }

        }
        
        /// <summary>Represents a record in the <c>ScopedExecutionLogEntries</c> table.</summary>
        public record ScopedExecutionLogEntries : Privobex.TelbeRo.Logging.IScopedExecutionLogNode
            , IComparable<Privobex.TelbeRo.Logging.IScopedExecutionLogNode>
        {
            /// <summary>
            /// An entry's parent is the scope it belongs to. This ties it to the scope whose
            /// Scope_Sequence matches.
            /// </summary>
            int? Privobex.TelbeRo.Logging.IScopedExecutionLogNode.ParentNodeId => this.Scope_Sequence;

            int IComparable<Privobex.TelbeRo.Logging.IScopedExecutionLogNode>.CompareTo(Privobex.TelbeRo.Logging.IScopedExecutionLogNode other)
            {
                // This is the mirror of the scope comparison. It must stay consistent with it, or
                // sorting a mix of scopes and entries gives an unstable order.
                return other is Tables.ScopedExecutionLogEntries entry ? this.LogEntry_Sequence.CompareTo(entry.LogEntry_Sequence) : 
                    other is Tables.ScopedExecutionLogs scope ? this.LogEntry_Date.CompareTo(scope.Start_Date) : ThrowArgumentException();
            }

            /// <summary>
            /// Entries are leaves, so only one indented line is written and no blank line follows.
            /// </summary>
            void Privobex.TelbeRo.Logging.IScopedExecutionLogNode.WriteText(int level, System.IO.TextWriter writer, IReadOnlyList<Privobex.TelbeRo.Logging.IScopedExecutionLogNode> allNodes)
            {
                for (int i = 0; i < level; i++)
                    writer.Write(' ');

                // Every label is padded to five characters so the messages line up in a column.
                writer.Write(GetMessageLevelText());
                writer.Write(": ");
                writer.WriteLine(this.LogEntry_Text);
            }

            private string GetMessageLevelText()
            {
                // The stored int is cast directly. Any value other than Debug, Information or
                // Warning, including unknown ones, shows as "ERROR".
                return (Privobex.Diagnostics.MessageLevel)this.LogEntry_Level switch
                {
                    Privobex.Diagnostics.MessageLevel.Debug => "DEBUG",
                    Privobex.Diagnostics.MessageLevel.Information => " INFO",
                    Privobex.Diagnostics.MessageLevel.Warning => " WARN",
                    _ => "ERROR"
                };
            }

            /// <summary>Identifies the value of the <c>Execution_Id</c> column.</summary>
            public int Execution_Id
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>LogEntry_Date</c> column.</summary>
            public DateTime LogEntry_Date
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>LogEntry_Level</c> column.</summary>
            public int LogEntry_Level
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>LogEntry_Sequence</c> column.</summary>
            public int LogEntry_Sequence
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>LogEntry_Text</c> column.</summary>
            public required string LogEntry_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Scope_Sequence</c> column.</summary>
            public int Scope_Sequence
            {
                get;
                init;
            }

        }
        
        /// <summary>Represents a record in the <c>Configuration</c> table.</summary>
        public record Configuration

        {
            /// <summary>Identifies the value of the <c>Key_Name</c> column.</summary>
            public required string Key_Name
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Value_Text</c> column.</summary>
            public required string Value_Text
            {
                get;
                init;
            }

        }
        
        /// <summary>Represents a record in the <c>Cwes</c> table.</summary>
        public record Cwes

        {
            /// <summary>Identifies the value of the <c>Cwe_Id</c> column.</summary>
            public int Cwe_Id
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Title_Text</c> column.</summary>
            public required string Title_Text
            {
                get;
                init;
            }

        }
        
        /// <summary>Represents a record in the <c>Executions</c> table.</summary>
        public record Executions

        {
            /// <summary>Identifies the value of the <c>End_Date</c> column.</summary>
            public DateTime? End_Date
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Execution_Id</c> column.</summary>
            public int Execution_Id
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>ExecutionName_Text</c> column.</summary>
            public required string ExecutionName_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>ExecutionRunState_Code</c> column.</summary>
            public required string ExecutionRunState_Code
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>ExecutionStatus_Code</c> column.</summary>
            public required string ExecutionStatus_Code
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Start_Date</c> column.</summary>
            public DateTime Start_Date
            {
                get;
                init;
            }

        }
        
        /// <summary>Represents a record in the <c>Vulnerabilities</c> table.</summary>
        public record Vulnerabilities

        {
            /// <summary>Identifies the value of the <c>CveId_Text</c> column.</summary>
            public string CveId_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>CVSSScore_Text</c> column.</summary>
            public string CVSSScore_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>CweNumbers_Csv</c> column.</summary>
            public string CweNumbers_Csv
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Details_Text</c> column.</summary>
            public string Details_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Ecosystem_Name</c> column.</summary>
            public required string Ecosystem_Name
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>External_Id</c> column.</summary>
            public required string External_Id
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Modified_Date</c> column.</summary>
            public DateTime Modified_Date
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Published_Date</c> column.</summary>
            public DateTime? Published_Date
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>References_Text</c> column.</summary>
            public string References_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Source_Name</c> column.</summary>
            public required string Source_Name
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Summary_Text</c> column.</summary>
            public string Summary_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>UniqueId_Text</c> column.</summary>
            public required string UniqueId_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Vulnerability_Id</c> column.</summary>
            public int Vulnerability_Id
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Withdrawn_Date</c> column.</summary>
            public DateTime? Withdrawn_Date
            {
                get;
                init;
            }

        }
        
        /// <summary>Represents a record in the <c>VulnerabilityAnalysis</c> table.</summary>
        public record VulnerabilityAnalysis

        {
            /// <summary>Identifies the value of the <c>Analysis_Text</c> column.</summary>
            public required string Analysis_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Author_Text</c> column.</summary>
            public required string Author_Text
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>Vulnerability_Id</c> column.</summary>
            public int Vulnerability_Id
            {
                get;
                init;
            }

            /// <summary>Identifies the value of the <c>VulnerabilityAnalysis_Id</c> column.</summary>
            public int VulnerabilityAnalysis_Id
            {
                get;
                init;
            }

        }
    }
}
