/*
 * Contract for testing whether a given stream is a match.
 */
using System.IO;

namespace MsbtEditor.Providers;

internal interface IFileMagic
{
    bool IsMatch(Stream stream);
}
