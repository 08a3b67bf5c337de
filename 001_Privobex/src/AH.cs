namespace Privobex;

/// <summary>
/// Small helpers shared across the framework.
/// </summary>
public static class AH
{
    /// <summary>
    /// Returns the first value that is neither null nor empty, or null when there is none.
    /// </summary>
    public static string? CoalesceString(params string?[] values) => values.FirstOrDefault(v => !string.IsNullOrEmpty(v));
}
