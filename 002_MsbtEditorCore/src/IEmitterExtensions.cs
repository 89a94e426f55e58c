/*
 * Extension methods on YamlDotNet's IEmitter that each build one parsing event and pass it
 * straight to Emit, so serializing code can write a YAML event stream without constructing event
 * objects. The events are stream, document, mapping, sequence, alias or scalar. Typed scalar
 * overloads turn a value into text and forward it to one of three string overloads: untagged,
 * tagged, or anchored and tagged. The object overloads choose the typed overload by the value's
 * runtime type. Nothing is stored between calls. Callers must issue events in YAML order, opening
 * and closing stream, document, mapping and sequence in nested pairs.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;

namespace MsbtEditor.Core;

/// <summary>
/// Every method is a one-line wrapper marked AggressiveInlining, a hint that lets the JIT place the
/// event construction directly in the caller. None of them check the event order; the emitter
/// receives whatever sequence the caller produces.
/// </summary>
public static class IEmitterExtensions
{
    #region Stream

    /// <summary>
    /// Opens the event stream. A caller writes it once before the first document and closes it with
    /// EmitStreamEnd after the last document has ended.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitStreamStart(this IEmitter emitter)
    {
        emitter.Emit(new StreamStart());
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitStreamEnd(this IEmitter emitter)
    {
        emitter.Emit(new StreamEnd());
    }

    #endregion


    #region Document

    /// <summary>
    /// Each document is bracketed by this call and EmitDocumentEnd. All mapping, sequence and
    /// scalar events of that document go between the two.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitDocumentStart(this IEmitter emitter)
    {
        emitter.Emit(new DocumentStart());
    }

    /// <summary>
    /// isImplicit defaults to true, so the document ends without an explicit "..." end marker. Pass
    /// false to have the end marker written.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitDocumentEnd(this IEmitter emitter, bool isImplicit = true)
    {
        emitter.Emit(new DocumentEnd(isImplicit));
    }

    #endregion


    #region Mapping

    /// <summary>
    /// The untagged form passes implicit true, so no tag is written and the mapping appears as a
    /// plain YAML map. Style Any leaves block or flow layout to the emitter.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitMappingStart(this IEmitter emitter,  MappingStyle style = MappingStyle.Any)
    {
        emitter.Emit(new MappingStart(AnchorName.Empty, TagName.Empty, true, style));
    }
    
    /// <summary>
    /// Implicit is false here, so the emitter writes the given tag in front of the mapping instead
    /// of leaving its type to be inferred. The anchor is left empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitMappingStart(this IEmitter emitter, string tagName, MappingStyle style = MappingStyle.Any)
    {
        emitter.Emit(new MappingStart(AnchorName.Empty, new TagName(tagName), false, style));
    }
    
    /// <summary>
    /// The anchor is always wrapped in an AnchorName, while the tag is wrapped only when tagName is
    /// not null. A later EmitAnchorAlias with the same name refers back to this mapping.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitMappingStart(this IEmitter emitter, string anchorName, string? tagName, MappingStyle style = MappingStyle.Any)
    {
        emitter.Emit(new MappingStart(new AnchorName(anchorName), tagName == null ? TagName.Empty : new TagName(tagName), false, style));
    }

    /// <summary>
    /// Closes the innermost open mapping. Between start and end, each key event must be followed by
    /// exactly one value node.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitMappingEnd(this IEmitter emitter)
    {
        emitter.Emit(new MappingEnd());
    }

    /// <summary>
    /// The key is emitted as an untagged scalar with both implicit flags set and the isKey flag
    /// true. Mark.Empty is passed because generated events have no source position. Plain style,
    /// unlike the ForcePlain used for numbers below, still lets the emitter quote a key whose text
    /// cannot stand plain.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitMappingKey(this IEmitter emitter, string key)
    {
        emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, key, ScalarStyle.Plain, true, true, Mark.Empty, Mark.Empty, true));
    }

    #endregion


    #region Sequence

    /// <summary>
    /// The sequence overloads mirror the mapping ones. Untagged means implicit true, and a tag
    /// given means implicit false, so that the tag is written.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitSequenceStart(this IEmitter emitter, SequenceStyle style = SequenceStyle.Any)
    {
        emitter.Emit(new SequenceStart(AnchorName.Empty, TagName.Empty, true, style));
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitSequenceStart(this IEmitter emitter, string tagName, SequenceStyle style = SequenceStyle.Any)
    {
        emitter.Emit(new SequenceStart(AnchorName.Empty, new TagName(tagName), false, style));
    }
    
    /// <summary>
    /// As with mappings, the anchor is always wrapped, and the tag only when tagName is not null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitSequenceStart(this IEmitter emitter, string anchorName, string? tagName, SequenceStyle style = SequenceStyle.Any)
    {
        emitter.Emit(new SequenceStart(new AnchorName(anchorName), tagName == null ? TagName.Empty : new TagName(tagName), false, style));
    }

    /// <summary>
    /// Closes the innermost open sequence. Any number of nodes, including none, may be emitted
    /// before it.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitSequenceEnd(this IEmitter emitter)
    {
        emitter.Emit(new SequenceEnd());
    }

    #endregion


    #region Anchor

    /// <summary>
    /// Writes an alias node (*name) in place of a value. It refers to a node emitted earlier with
    /// the same anchor through one of the anchorName overloads.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitAnchorAlias(this IEmitter emitter, string anchorName)
    {
        emitter.Emit(new AnchorAlias(new AnchorName(anchorName)));
    }

    #endregion

    #region Scalar

    /// <summary>
    /// Untagged string scalar. Both implicit flags are true, so no tag is written whether the
    /// emitter settles on plain or quoted style.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, string value, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.Emit(new Scalar(AnchorName.Empty, TagName.Empty, value, style, true, true));
    }

    /// <summary>
    /// Tagged string scalar. Both implicit flags are false, so the emitter writes the tag
    /// explicitly before the value.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, string value, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.Emit(new Scalar(AnchorName.Empty, new TagName(tagName), value, style, false, false));
    }

    /// <summary>
    /// Every anchored typed overload ends here, as do the anchored EmitNull and the anchored object
    /// overload. A null anchor passed anywhere along that chain therefore yields a scalar without
    /// an anchor rather than an error.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, string value, string? anchorName, string? tagName, ScalarStyle style = ScalarStyle.Any)
    {
        // An anchor that is null or empty is dropped. A tag is dropped only when it is null, so an
        // empty tag string is still wrapped in a TagName. Without a tag the scalar is implicit, as in
        // the overload without one.
        emitter.Emit(new Scalar(string.IsNullOrEmpty(anchorName) ? AnchorName.Empty : new AnchorName(anchorName), tagName == null ? TagName.Empty : new TagName(tagName), value, style, tagName == null, tagName == null));
    }

    /// <summary>
    /// bool.ToString gives "True" or "False", and lowering gives "true" or "false", the YAML
    /// boolean spelling. ForcePlain keeps the text unquoted, so it reads back as a boolean and not
    /// as a string.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, bool value)
    {
        emitter.EmitScalar(value.ToString().ToLower(), ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// Same text and style as the untagged bool overload, with the tag written explicitly.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, bool value, string tagName)
    {
        emitter.EmitScalar(value.ToString().ToLower(), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, bool value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString().ToLower(), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// The integer overloads format the number as digits and force plain style, so it stays an
    /// unquoted number. The unsigned types use parameterless ToString, while the signed types pass
    /// the invariant culture.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, byte value)
    {
        emitter.EmitScalar(value.ToString(), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, byte value, string tagName)
    {
        emitter.EmitScalar(value.ToString(), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, byte value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// The invariant culture fixes the negative sign. A value such as -5 is always written with an
    /// ASCII hyphen-minus, whatever sign the current culture defines.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, sbyte value)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, sbyte value, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, sbyte value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// Same pattern as sbyte, covering the full short range from -32768 to 32767 with invariant
    /// signs.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, short value)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, short value, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, short value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, ushort value)
    {
        emitter.EmitScalar(value.ToString(), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, ushort value, string tagName)
    {
        emitter.EmitScalar(value.ToString(), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, ushort value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// Each int overload uses the invariant culture. For example, -1200 is written as "-1200", with
    /// no group separator, since the default format adds none.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, int value)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, int value, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, int value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, uint value)
    {
        emitter.EmitScalar(value.ToString(), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, uint value, string tagName)
    {
        emitter.EmitScalar(value.ToString(), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, uint value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// long follows int. The extreme value -9223372036854775808 is written in full as plain digits.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, long value)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, long value, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, long value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// ulong values up to 18446744073709551615 are written as plain digits, without a sign or
    /// separator.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, ulong value)
    {
        emitter.EmitScalar(value.ToString(), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, ulong value, string tagName)
    {
        emitter.EmitScalar(value.ToString(), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, ulong value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// Invariant formatting keeps the point as decimal separator, and decimal keeps its scale.
    /// 2.50m is written as "2.50", never "2,50", even under a culture that uses a comma.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, decimal value)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, decimal value, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, decimal value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// float and double also use the invariant culture, so 1.5 is always written "1.5". ForcePlain
    /// keeps the text unquoted so that it reads back as a number.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, float value)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, float value, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, float value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// Same as float but for double. The tagged and anchored forms below only add the tag and
    /// anchor.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, double value)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, double value, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), tagName, ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, double value, string anchorName, string tagName)
    {
        emitter.EmitScalar(value.ToString(CultureInfo.InvariantCulture), anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// char and the remaining non-numeric types pass the caller's style through instead of forcing
    /// plain. With the default Any, the emitter may quote text such as ":" or "#" that cannot stand
    /// plain.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, char value, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString(), style);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, char value, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString(), tagName, style);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, char value, string anchorName, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString(), anchorName, tagName, style);
    }

    /// <summary>
    /// Format "O" is the round-trip ISO 8601 pattern with seven fractional-second digits. It ends
    /// in Z for a UTC kind, a numeric offset for a local kind, and nothing for an unspecified kind,
    /// so the kind survives in the text.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, DateTime value, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString("O"), style);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, DateTime value, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString("O"), tagName, style);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, DateTime value, string anchorName, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString("O"), anchorName, tagName, style);
    }

    /// <summary>
    /// Format "c" is the invariant constant form [-][d.]hh:mm:ss[.fffffff]. One day, two hours and
    /// thirty minutes becomes "1.02:30:00", and a negative span keeps a leading minus.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, TimeSpan value, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString("c"), style);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, TimeSpan value, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString("c"), tagName, style);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, TimeSpan value, string anchorName, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString("c"), anchorName, tagName, style);
    }

    /// <summary>
    /// Guid.ToString uses the default "D" form: 32 lowercase hex digits in hyphen-separated groups
    /// of 8, 4, 4, 4 and 12.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, Guid value, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString(), style);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, Guid value, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString(), tagName, style);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitScalar(this IEmitter emitter, Guid value, string anchorName, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        emitter.EmitScalar(value.ToString(), anchorName, tagName, style);
    }

    /// <summary>
    /// Writes the literal text null in ForcePlain style, so a reader sees YAML null and not the
    /// quoted string "null". The object overloads send a null value here.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitNull(this IEmitter emitter)
    {
        emitter.EmitScalar("null", ScalarStyle.ForcePlain);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitNull(this IEmitter emitter, string tagName)
    {
        emitter.EmitScalar("null", tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// Routes through the anchored string overload, so a null or empty anchorName results in an
    /// unanchored null.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void EmitNull(this IEmitter emitter, string anchorName, string tagName)
    {
        emitter.EmitScalar("null", anchorName, tagName, ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// Dispatches on the runtime type of a boxed value. Case order doesn't matter for correctness,
    /// because each boxed value type matches only its own type pattern.
    /// </summary>
    public static void EmitScalar(this IEmitter emitter, object value, ScalarStyle style = ScalarStyle.Any)
    {
        // Type patterns test the exact boxed type. A boxed enum does not match the int case and
        // falls through to the default, while a boxed nullable arrives either as its underlying
        // type or as null.
        switch (value)
        {
            // The bool and numeric cases drop the style argument, because their typed overloads
            // always force plain style.
            case bool bln:
                emitter.EmitScalar(bln);
                break;

            case byte snglByt:
                emitter.EmitScalar(snglByt);
                break;

            case sbyte snglSbt:
                emitter.EmitScalar(snglSbt);
                break;

            case short snglSht:
                emitter.EmitScalar(snglSht);
                break;

            case ushort snglUsht:
                emitter.EmitScalar(snglUsht);
                break;

            case int snglInt:
                emitter.EmitScalar(snglInt);
                break;

            case uint snglUint:
                emitter.EmitScalar(snglUint);
                break;

            case long snglLng:
                emitter.EmitScalar(snglLng);
                break;

            case ulong snglUlng:
                emitter.EmitScalar(snglUlng);
                break;

            case decimal snglDec:
                emitter.EmitScalar(snglDec);
                break;

            case float snglFlt:
                emitter.EmitScalar(snglFlt);
                break;

            case double snglDbl:
                emitter.EmitScalar(snglDbl);
                break;

            // char, string, DateTime, TimeSpan and Guid forward style. The string case resolves to
            // the string overload, not back to this object overload, since string is the more
            // specific parameter type.
            case char snglChr:
                emitter.EmitScalar(snglChr, style);
                break;

            case string snglStr:
                emitter.EmitScalar(snglStr, style);
                break;

            case DateTime snglDt:
                emitter.EmitScalar(snglDt, style);
                break;

            case TimeSpan snglTs:
                emitter.EmitScalar(snglTs, style);
                break;

            case Guid snglGuid:
                emitter.EmitScalar(snglGuid, style);
                break;

            // A null value becomes a plain null scalar instead of throwing. The null case appears
            // after the type cases, and no type pattern matches null.
            case null:
                emitter.EmitNull();
                break;

            // Any other type, such as a list, an enum or a custom class, throws
            // NotSupportedException naming the runtime type. The caller must emit such values as
            // mappings or sequences itself.
            default:
                throw new NotSupportedException($"Type {value.GetType()} is not supported as YAML scalar.");
        }
    }

    /// <summary>
    /// Same dispatch as the untagged object overload, except that every case passes tagName. A null
    /// value therefore still carries the tag through EmitNull(tagName).
    /// </summary>
    public static void EmitScalar(this IEmitter emitter, object? value, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        switch (value)
        {
            // The numeric and bool cases ignore style, as in the untagged dispatch, because their
            // tagged overloads force plain style.
            case bool bln:
                emitter.EmitScalar(bln, tagName);
                break;

            case byte snglByt:
                emitter.EmitScalar(snglByt, tagName);
                break;

            case sbyte snglSbt:
                emitter.EmitScalar(snglSbt, tagName);
                break;

            case short snglSht:
                emitter.EmitScalar(snglSht, tagName);
                break;

            case ushort snglUsht:
                emitter.EmitScalar(snglUsht, tagName);
                break;

            case int snglInt:
                emitter.EmitScalar(snglInt, tagName);
                break;

            case uint snglUint:
                emitter.EmitScalar(snglUint, tagName);
                break;

            case long snglLng:
                emitter.EmitScalar(snglLng, tagName);
                break;

            case ulong snglUlng:
                emitter.EmitScalar(snglUlng, tagName);
                break;

            case decimal snglDec:
                emitter.EmitScalar(snglDec, tagName);
                break;

            case float snglFlt:
                emitter.EmitScalar(snglFlt, tagName);
                break;

            case double snglDbl:
                emitter.EmitScalar(snglDbl, tagName);
                break;

            // The text-like cases keep the caller's style and the tag, which the string overload
            // writes explicitly.
            case char snglChr:
                emitter.EmitScalar(snglChr, tagName, style);
                break;

            case string snglStr:
                emitter.EmitScalar(snglStr, tagName, style);
                break;

            case DateTime snglDt:
                emitter.EmitScalar(snglDt, tagName, style);
                break;

            case TimeSpan snglTs:
                emitter.EmitScalar(snglTs, tagName, style);
                break;

            case Guid snglGuid:
                emitter.EmitScalar(snglGuid, tagName, style);
                break;

            // Emits a plain null scalar that carries the tag. Which tag is written is left
            // entirely to the caller.
            case null:
                emitter.EmitNull(tagName);
                break;

            // Unsupported runtime types throw NotSupportedException in the same way as in the
            // untagged overload.
            default:
                throw new NotSupportedException($"Type {value.GetType()} is not supported as YAML scalar.");
        }
    }

    /// <summary>
    /// Anchored and tagged dispatch. anchorName may be null here. For example, a boxed 3 with a
    /// null anchor goes to the int overload and then to the anchored string overload, which emits
    /// "3" with no anchor.
    /// </summary>
    public static void EmitScalar(this IEmitter emitter, object? value, string? anchorName, string tagName, ScalarStyle style = ScalarStyle.Any)
    {
        switch (value)
        {
            // For bool and the numbers, the anchored typed overloads force plain style, so the
            // style argument has no effect on these cases.
            case bool bln:
                emitter.EmitScalar(bln, anchorName, tagName);
                break;

            case byte snglByt:
                emitter.EmitScalar(snglByt, anchorName, tagName);
                break;

            case sbyte snglSbt:
                emitter.EmitScalar(snglSbt, anchorName, tagName);
                break;

            case short snglSht:
                emitter.EmitScalar(snglSht, anchorName, tagName);
                break;

            case ushort snglUsht:
                emitter.EmitScalar(snglUsht, anchorName, tagName);
                break;

            case int snglInt:
                emitter.EmitScalar(snglInt, anchorName, tagName);
                break;

            case uint snglUint:
                emitter.EmitScalar(snglUint, anchorName, tagName);
                break;

            case long snglLng:
                emitter.EmitScalar(snglLng, anchorName, tagName);
                break;

            case ulong snglUlng:
                emitter.EmitScalar(snglUlng, anchorName, tagName);
                break;

            case decimal snglDec:
                emitter.EmitScalar(snglDec, anchorName, tagName);
                break;

            case float snglFlt:
                emitter.EmitScalar(snglFlt, anchorName, tagName);
                break;

            case double snglDbl:
                emitter.EmitScalar(snglDbl, anchorName, tagName);
                break;

            // char, string, DateTime, TimeSpan and Guid pass the anchor, the tag and the caller's
            // style. They end in the same anchored string overload, which decides whether the
            // anchor and tag are kept.
            case char snglChr:
                emitter.EmitScalar(snglChr, anchorName, tagName, style);
                break;

            case string snglStr:
                emitter.EmitScalar(snglStr, anchorName, tagName, style);
                break;

            case DateTime snglDt:
                emitter.EmitScalar(snglDt, anchorName, tagName, style);
                break;

            case TimeSpan snglTs:
                emitter.EmitScalar(snglTs, anchorName, tagName, style);
                break;

            case Guid snglGuid:
                emitter.EmitScalar(snglGuid, anchorName, tagName, style);
                break;

            // A null value keeps the anchor, if one is given, so a later alias can refer to this
            // null node.
            case null:
                emitter.EmitNull(anchorName, tagName);
                break;

            // Unsupported types throw here too, after any anchor and tag have been passed in but
            // before any event is emitted.
            default:
                throw new NotSupportedException($"Type {value.GetType()} is not supported as YAML scalar.");
        }
    }

    #endregion
}
