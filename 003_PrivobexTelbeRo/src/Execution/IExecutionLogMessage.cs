/*
 * Describes one execution log message: its level, text, timestamp and sequence number.
 */
using Privobex.Diagnostics;

namespace Privobex.TelbeRo.Execution;

public interface IExecutionLogMessage
{
    MessageLevel Level { get; }
    string Message { get; }

    DateTime DateTime { get; }
    int Sequence { get; }
}
