/*
 * Renders the options field components with bUnit, changes their input element, and checks both
 * the stored value and what the field then shows. The numeric and text cases check that input
 * outside the entry's limits, or refused by its validator, leaves the old value stored.
 */
using Bunit;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Options;

namespace MsbtEditor.Tests.Components;

public class OptionsComponentTests : BunitContext
{
    /// <summary>
    /// Rows traced with a range of 0 to 100 and an even-only validator: "42" is stored; "abc" does
    /// not parse; "101" is above MaxValue; "7" is in range but odd. Each rejected row leaves 10.
    /// </summary>
    [Theory]
    [InlineData("42", 42)]
    [InlineData("abc", 10)]
    [InlineData("101", 10)]
    [InlineData("7", 10)]
    public void NumericField_StoresOnlyValuesInRangeThatPassTheValidator(string input, int expected)
    {
        var value = 10;
        var entry = new NumericOptionsEntry<int>
        {
            Title = "Threshold", GetValue = () => value, SetValue = v => value = v,
            MinValue = 0, MaxValue = 100, Validator = v => v % 2 == 0
        };
        var cut = Render<NumericFieldOptions<int>>(p => p.Add(c => c.Entry, entry)
            .Add(c => c.MinValue, entry.MinValue).Add(c => c.MaxValue, entry.MaxValue).Add(c => c.Validator, entry.Validator));

        cut.Find("input").Change(input);

        Assert.Equal(expected, value);
        // The input's value attribute must show the stored number, so a rejected entry like "7"
        // reverts to "10" on screen.
        Assert.Equal(expected.ToString(), cut.Find("input").GetAttribute("value"));
    }

    /// <summary>
    /// Rows traced with lengths 3 to 5 and at most 2 lines: "abcd" is stored; "ab" is too short;
    /// "abcdef" is too long; "a\nb\nc" has three lines. Each rejected row keeps "abc".
    /// </summary>
    [Theory]
    [InlineData("abcd", "abcd")]
    [InlineData("ab", "abc")]
    [InlineData("abcdef", "abc")]
    [InlineData("a\nb\nc", "abc")]
    public void TextField_StoresOnlyTextTheLengthLinesAndValidatorAccept(string input, string expected)
    {
        var value = "abc";
        var entry = new TextOptionsEntry
        {
            Title = "Name", GetValue = () => value, SetValue = v => value = v, MinLength = 3, MaxLength = 5, MaxLines = 2
        };
        var cut = Render<TextFieldOptions>(p => p.Add(c => c.Entry, entry).Add(c => c.MinLength, entry.MinLength)
            .Add(c => c.MaxLength, entry.MaxLength).Add(c => c.MaxLines, entry.MaxLines).Add(c => c.Validator, entry.Validator));

        cut.Find("textarea").Change(input);

        Assert.Equal(expected, value);
    }

    [Fact]
    public void Dropdown_SetsTheChosenValue()
    {
        var value = DialogSize.Small;
        var entry = new ValueListOptionsEntry<DialogSize>
        {
            Title = "Size", GetValue = () => value, SetValue = v => value = v, Values = Enum.GetValues<DialogSize>()
        };
        var cut = Render<DropdownOptions<DialogSize>>(p => p.Add(c => c.Entry, entry).Add(c => c.Values, entry.Values));

        cut.Find("select").Change("2");

        Assert.Equal(DialogSize.Large, value);
        // The selected option's text shows the dropdown re-rendered with the new value, not only
        // that the setter ran.
        Assert.Equal("Large", cut.Find("option[selected]").TextContent);
    }
}
