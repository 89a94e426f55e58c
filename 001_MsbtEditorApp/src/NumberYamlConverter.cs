using System;
using System.Buffers;
using System.Globalization;
using System.Numerics;
using MsbtEditor.Core;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace MsbtEditor.App;

/// <summary>
/// Writes numbers as plain scalars; this type adds no reading of its own.
/// </summary>
internal sealed class NumberYamlConverter<T> : YamlTypeConverter<T> where T : struct, INumber<T>
{
    public override void WriteYaml(IEmitter emitter, T value, Type type, ObjectSerializer serializer)
    {
        // Plain style writes the digits without quotes, and the invariant culture an ASCII sign, so they read back as
        // numbers.
        emitter.EmitScalar(value.ToString(null, CultureInfo.InvariantCulture), ScalarStyle.ForcePlain);
    }
}
