/*
 * Byte enums for the older format's ratings; the zero member of each is what a default vector
 * holds.
 */
namespace Privobex.Security.Scoring.Cvss2;

public enum AccessComplexityMetric : byte
{
    High = 0,
    Medium = 1,
    Low = 2
}

public enum AccessVectorMetric : byte
{
    Local = 0,
    AdjacentNetwork = 1,
    Network = 2
}

public enum AuthenticationMetric : byte
{
    Multiple = 0,
    Single = 1,
    None = 2
}

public enum Metric : byte
{
    None = 0,
    Partial = 1,
    Complete = 2
}
