using System.Reflection;

namespace MsbtEditor.Tests;

/// <summary>
/// Stands in for a service: records calls, keeps event handlers so a test can raise them, and
/// returns completed tasks, fakes for interfaces and defaults otherwise.
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    private readonly Dictionary<string, Delegate> _handlers = [];

    public List<(MethodInfo Method, object?[] Args)> Calls { get; } = [];

    public static T Create() => DispatchProxy.Create<T, Fake<T>>();

    public TResult Raise<THandler, TResult>(string name, Func<THandler, TResult> raise) => raise((THandler)(object)_handlers[name]);

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        Calls.Add((method!, args!));
        if (method!.Name.StartsWith("add_"))
            _handlers[method.Name[4..]] = (Delegate)args![0]!;
        var type = method.ReturnType;
        if (type == typeof(Task))
            return Task.CompletedTask;
        if (type.IsInterface)
            return typeof(Fake<>).MakeGenericType(type).GetMethod(nameof(Create))!.Invoke(null, null);
        return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
}
