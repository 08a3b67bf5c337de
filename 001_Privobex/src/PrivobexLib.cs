namespace Privobex;

/// <summary>
/// Identity of the program that hosts the framework, set once at startup.
/// </summary>
public static class PrivobexLib
{
    public static string? ApplicationName { get; set; }
    public static Version? ApplicationVersion { get; set; }
}
