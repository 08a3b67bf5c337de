namespace Privobex.Data;

/// <summary>
/// A Y/N database column; each value is the character stored for it.
/// </summary>
public enum YNIndicator
{
    No = 'N',
    Yes = 'Y'
}
