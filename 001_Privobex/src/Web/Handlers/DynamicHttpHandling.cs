using System.Reflection;

namespace Privobex.Web.Handlers;

/// <summary>
/// The request being mapped to a handler.
/// </summary>
public sealed class DynamicHttpHandlerArgs(AhHttpContext context)
{
    public AhHttpContext Context { get; } = context;
    public string Url => this.Context.Request.Url;
}

/// <summary>
/// Gives the handler for a request, or null to let the next registered handler try.
/// </summary>
public interface IDynamicHttpHandler
{
    IHttpHandler? GetHttpHandler(DynamicHttpHandlerArgs args);
}

/// <summary>
/// The registered handlers, asked in registration order; the first that gives a handler wins.
/// </summary>
public static class DynamicHttpHandling
{
    private static readonly List<Func<DynamicHttpHandlerArgs, IHttpHandler?>> handlers = [];
    private static readonly List<Assembly> delegateHandlingAssemblies = [];

    /// <summary>
    /// The assemblies whose handlers have been registered.
    /// </summary>
    public static IReadOnlyList<Assembly> DelegateHandlingAssemblies => delegateHandlingAssemblies;

    public static void AddDelegateHandlingAssembly(Assembly assembly)
    {
        lock (handlers)
        {
            if (!delegateHandlingAssemblies.Contains(assembly))
                delegateHandlingAssemblies.Add(assembly);
        }
    }

    public static void AddHandler(IDynamicHttpHandler handler) => Add(handler.GetHttpHandler);

    public static void AddHandler(Func<DynamicHttpHandlerArgs, bool> predicate, IDynamicHttpHandler handler) => Add(a => predicate(a) ? handler.GetHttpHandler(a) : null);

    public static void AddHandler(Func<DynamicHttpHandlerArgs, bool> predicate, Func<DynamicHttpHandlerArgs, IHttpHandler?> createHandler) => Add(a => predicate(a) ? createHandler(a) : null);

    public static IHttpHandler? GetHttpHandler(DynamicHttpHandlerArgs args)
    {
        Func<DynamicHttpHandlerArgs, IHttpHandler?>[] current;
        lock (handlers)
            current = [.. handlers];

        foreach (var handler in current)
        {
            if (handler(args) is { } result)
                return result;
        }
        return null;
    }

    private static void Add(Func<DynamicHttpHandlerArgs, IHttpHandler?> handler)
    {
        lock (handlers)
            handlers.Add(handler);
    }
}
