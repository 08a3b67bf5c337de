namespace Privobex.Data;

/// <summary>
/// Marks a class that lists the codes of a database domain.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class DbDataDomainAttribute : Attribute
{
}
