/*
 * Tests that WrappedStream runs its callback once, before the inner stream closes, and that a
 * virtual file keeps its content when a write stream is disposed without being written.
 */
using MsbtEditor.Core;

namespace MsbtEditor.Tests.Core;

public class WrappedStreamTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Dispose_RunsCallbackOnceBeforeInnerStreamCloses(bool leaveOpen)
    {
        var inner = new MemoryStream([1, 2, 3]);
        var lengths = new List<long>();
        var stream = new WrappedStream<MemoryStream>(inner, s => lengths.Add(s.Length), leaveOpen);

        stream.Close();
        stream.Dispose();

        // Close followed by Dispose still records one call, and the length 3 shows the inner
        // stream was still open when the callback ran.
        Assert.Equal([3L], lengths);
        Assert.Equal(leaveOpen, inner.CanRead);
    }
}

public class VirtualFileStorageProviderTests
{
    [Fact]
    public void FailedWrite_KeepsTheOldContent()
    {
        var storage = new VirtualFileStorageProvider("a.bin", [1, 2, 3]);

        // A save that throws before writing disposes an empty write stream.
        storage.GetWriteStream().Dispose();

        using var read = storage.GetReadStream();
        Assert.Equal(3, read.Length);
    }
}
