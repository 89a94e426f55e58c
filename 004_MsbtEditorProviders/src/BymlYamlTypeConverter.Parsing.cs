using System.Globalization;
using System.Numerics;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;

namespace MsbtEditor.Providers;

internal sealed partial class BymlYamlTypeConverter
{
    /// <summary>
    /// Parses a hash map key written as hexadecimal text, such as "000000ff".
    /// </summary>
    private static T ParseHashKey<T>(Scalar key, string path) where T : INumberBase<T>
    {
        if (!T.TryParse(key.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
        {
            throw new YamlException($"Failed to parse hash key \"{key.Value}\". Keys must be hexadecimal: {path}");
        }

        return value;
    }

    /// <summary>
    /// Parses a scalar value as T in invariant culture.
    /// </summary>
    private static T ParseNumber<T>(Scalar scalar, string path) where T : IParsable<T>
    {
        if (!T.TryParse(scalar.Value, CultureInfo.InvariantCulture, out var value))
        {
            throw new YamlException($"Failed to parse \"{scalar.Value}\" as {typeof(T).Name}: {path}");
        }

        return value;
    }
}
