/*
 * Byte enums for the newer format's ratings: attack vector has four levels, impact three, and the
 * other sets two each.
 */
namespace Privobex.Security.Scoring.Cvss3;

public enum AttackComplexityMetric : byte
{
    Low = 0,
    High = 1
}
public enum AttackVectorMetric : byte
{
    Physical = 0,
    Local = 1,
    Adjacent = 2,
    Network = 3
}
public enum ScopeMetric : byte
{
    Unchanged = 0,
    Changed = 1
}
public enum UserInteractionMetric : byte
{
    None = 0,
    Required = 1
}
public enum Metric : byte
{
    None = 0,
    Low = 1,
    High = 2
}
