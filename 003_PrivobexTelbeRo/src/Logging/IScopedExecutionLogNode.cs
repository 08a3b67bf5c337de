/*
 * Log node that can be sorted, may name a parent by id, and writes itself as text when given every
 * node.
 */
using System.Collections.Concurrent;
using Privobex.Diagnostics;
using Microsoft.Data.SqlClient;

namespace Privobex.TelbeRo.Logging;

internal interface IScopedExecutionLogNode : IComparable<IScopedExecutionLogNode>
{
    int? ParentNodeId { get; }
    void WriteText(int level, TextWriter writer, IReadOnlyList<IScopedExecutionLogNode> allNodes);
}
