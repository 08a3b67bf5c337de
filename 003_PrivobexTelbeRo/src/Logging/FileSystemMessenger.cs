using Privobex.Diagnostics;

namespace Privobex.TelbeRo.Logging;

/// <summary>
/// Writes log messages at or above a minimum level to one file a day in a folder.
/// </summary>
public sealed class FileSystemMessenger(string path, MessageLevel minimumLevel) : IMessenger
{
    private readonly object writeLock = new();

    public void Message(MessageLevel level, string message)
    {
        if (level < minimumLevel)
            return;

        var now = DateTime.Now;
        lock (this.writeLock)
        {
            Directory.CreateDirectory(path);
            File.AppendAllText(Path.Combine(path, $"TelbeRo-{now:yyyyMMdd}.log"), $"{now:yyyy-MM-dd HH:mm:ss} {level}: {message}{Environment.NewLine}");
        }
    }
}
