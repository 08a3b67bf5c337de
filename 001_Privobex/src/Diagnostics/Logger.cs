namespace Privobex.Diagnostics;

/// <summary>
/// Receives the messages written through <see cref="Logger"/>.
/// </summary>
public interface IMessenger
{
    void Message(MessageLevel level, string message);
}

/// <summary>
/// Process-wide log: each message goes to every added messenger.
/// </summary>
public static class Logger
{
    private static readonly List<IMessenger> messengers = [];

    public static void AddMessenger(IMessenger messenger)
    {
        lock (messengers)
            messengers.Add(messenger);
    }

    public static void Log(MessageLevel level, string message)
    {
        IMessenger[] current;
        lock (messengers)
            current = [.. messengers];

        foreach (var messenger in current)
            messenger.Message(level, message);
    }

    public static void Error(string message, Exception? ex = null) => Log(MessageLevel.Error, ex == null ? message : $"{message}{Environment.NewLine}{ex}");
}
