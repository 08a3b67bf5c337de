/*
 * Holds the program's settings: a connection string, two paths, and a nested logging group whose
 * file path defaults to a fixed folder.
 */
using Privobex.Diagnostics;

namespace Privobex.TelbeRo.Configuration;

public sealed class PrivobexSettingsConfig
{
    public const string PrivobexSettings = "Privobex.Settings";

    public string? ConnectionString { get; set; }
    public string? MarkdownPath { get; set; }
    public string? NvdDatabasePath { get; set; }
    /// <summary>
    /// Starts as a new instance, so Logging is never null when no logging settings are supplied.
    /// </summary>
    public LoggingConfig Logging { get; set; } = new();

    public sealed class LoggingConfig
    {
        public bool LogEnabled { get; set; }
        public MessageLevel MinimumLogLevel { get; set; }
        public string LogFilePath { get; set; } = "c:\\temp\\TelbeRo\\log\\";
    }
}
