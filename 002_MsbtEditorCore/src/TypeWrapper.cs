/*
 * Holds a Type that the compiler has checked to be T or a type assignable to T. Instances come
 * only from the From factories, and convert implicitly to Type. From with a wrapper widens a
 * wrapper for a subtype into one for T without touching the stored type.
 */
namespace MsbtEditor.Core;

public sealed class TypeWrapper<T>
{
    private TypeWrapper(Type type)
    {
        WrappedType = type;
    }

    public Type WrappedType { get; }

    public static TypeWrapper<T> From<TSource>() where TSource : T
    {
        return new TypeWrapper<T>(typeof(TSource));
    }

    /// <summary>
    /// The constraint requires TSource to be assignable to T, so widening is allowed but narrowing
    /// does not compile.
    /// </summary>
    public static TypeWrapper<T> From<TSource>(TypeWrapper<TSource> wrapper) where TSource : T
    {
        return new TypeWrapper<T>(wrapper.WrappedType);
    }

    /// <summary>
    /// Lets a wrapper be passed wherever a Type is expected.
    /// </summary>
    public static implicit operator Type(TypeWrapper<T> wrapper)
    {
        return wrapper.WrappedType;
    }
}
