/*
 * Work items are written to an unbounded channel, and ExecuteAsync awaits them one at a time in
 * the order they were queued, passing the host's stopping token to each.
 */
using System.Threading.Channels;
using Microsoft.Extensions.Hosting;
using Privobex.Diagnostics;

namespace Privobex.Web.Hosting;

/// <summary>
/// Runs queued work items one after another while the host runs.
/// </summary>
public sealed class BackgroundTaskQueue : BackgroundService
{
    private readonly Channel<Func<CancellationToken, Task>> queue = Channel.CreateUnbounded<Func<CancellationToken, Task>>();

    /// <summary>
    /// An unbounded channel takes the item at once without waiting.
    /// </summary>
    public void QueueBackgroundWorkItem(Func<CancellationToken, Task> workItem) => this.queue.Writer.TryWrite(workItem);

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await foreach (var workItem in this.queue.Reader.ReadAllAsync(stoppingToken))
        {
            // A failing item is logged and the loop moves on to the next one; cancellation is not
            // caught and ends the loop.
            try
            {
                await workItem(stoppingToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                Logger.Error("Background work item failed.", ex);
            }
        }
    }
}
