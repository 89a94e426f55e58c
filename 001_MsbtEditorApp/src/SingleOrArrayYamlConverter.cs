/*
 * Lets a SingleOrArray field be written in YAML either as one bare value or as a sequence. Reading
 * accepts both forms and adds each non-null element through the type's Add method, found by
 * reflection. Writing emits an empty sequence for zero elements, the bare element for one, and a
 * sequence for two or more. The looked-up Add methods are cached per type behind a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using MsbtEditor.Core;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace MsbtEditor.App;

internal sealed class SingleOrArrayYamlConverter : IYamlTypeConverter
{
    public bool Accepts(Type type)
    {
        return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(SingleOrArray<>);
    }

    /// <summary>
    /// The type needs a public parameterless constructor and an Add method. Elements that
    /// deserialize to null are dropped, so a sequence of three with one null gives two elements.
    /// </summary>
    public object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
        var elementType = type.GetGenericArguments()[0];
        var value = Activator.CreateInstance(type)!;
        var add = GetAddMethod(type);
        if (parser.TryConsume<SequenceStart>())
        {
            while (!parser.TryConsume<SequenceEnd>())
            {
                var element = rootDeserializer(elementType);
                if (element is not null)
                    add.Invoke(value, [element]);
            }
        }
        else
        {
            var element = rootDeserializer(elementType);
            if (element is not null)
                add.Invoke(value, [element]);
        }

        return value;
    }
    /// <summary>
    /// With exactly one element no sequence markers are emitted, so the value round-trips as a
    /// scalar that ReadYaml's single-value branch accepts.
    /// </summary>
    public void WriteYaml(IEmitter emitter, object value, Type type, ObjectSerializer serializer)
    {
        var collection = (ICollection)value;
        if (collection is null || collection.Count == 0)
        {
            emitter.EmitSequenceStart();
            emitter.EmitSequenceEnd();
            return;
        }

        if (collection.Count > 1)
            emitter.EmitSequenceStart();

        foreach (var element in collection)
            serializer(element);

        if (collection.Count > 1)
            emitter.EmitSequenceEnd();
    }

    /// <summary>
    /// Shared across all instances and threads, hence the lock around each lookup and insert.
    /// </summary>
    private static readonly Dictionary<Type, MethodInfo> MethodCache = new();
    private static readonly Lock Lock = new();

    static MethodInfo GetAddMethod(Type type)
    {
        using var scope = Lock.EnterScope();
        if (!MethodCache.TryGetValue(type, out var method))
        {
            method = type.GetMethod("Add")!;
            MethodCache[type] = method;
        }

        return method;
    }
}
