/*
 * Collects option entries under section titles, with keys compared ordinally and ignoring case, so
 * titles differing only in case count as one key. Entries exposes each title's entries as a
 * read-only list.
 */
using System;
using System.Collections.Generic;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class SettingsSectionProvider : ISettingsSectionProvider
{
    private readonly SortedListDictionary<string, IOptionsEntry> _entries = new(StringComparer.OrdinalIgnoreCase);

    internal IEnumerable<KeyValuePair<string, IReadOnlyList<IOptionsEntry>>> Entries => _entries;
    public void Add(string title, IEnumerable<IOptionsEntry> entries)
    {
        _entries.Add(title, entries);
    }
}
