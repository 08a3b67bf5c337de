namespace Privobex.Diagnostics;

/// <summary>
/// Severity of a message, from least to most severe; stored as its integer value in log entries.
/// </summary>
public enum MessageLevel
{
    Debug = 0,
    Information = 1,
    Warning = 2,
    Error = 3
}
