using System.Collections.Concurrent;
using System.Reflection;

namespace MsbtEditor.Core;

/// <summary>
/// Reflection helpers.
/// </summary>
public static class TypeExtensions
{
    /// <summary>
    /// Returns a call of the generic method methodName&lt;T&gt;() on a TInstance with T given at run
    /// time; types not derived from constraintBase give defaultValue.
    /// </summary>
    public static Func<TInstance, Type, TResult> GetMethodInvoker<TInstance, TResult>(this Type constraintBase,
        string methodName, TResult defaultValue)
    {
        var method = typeof(TInstance).GetMethod(methodName)!;
        var cache = new ConcurrentDictionary<Type, MethodInfo?>();
        return (instance, type) =>
        {
            var generic = cache.GetOrAdd(type, t => constraintBase.IsAssignableFrom(t) ? method.MakeGenericMethod(t) : null);
            return generic is null ? defaultValue : (TResult)generic.Invoke(instance, null)!;
        };
    }
}
