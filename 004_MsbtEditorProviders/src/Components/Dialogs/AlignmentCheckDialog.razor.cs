/*
 * Runs the file's alignment check in the background on initialization, counts the valid results,
 * stores the list and requests a re-render; disposal cancels the shared token so a late result is
 * ignored.
 */
using AeonSake.NintendoTools.FileFormats;
using Microsoft.AspNetCore.Components;
using MsbtEditor.Core.Components.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MsbtEditor.Providers.Components.Dialogs;

public partial class AlignmentCheckDialog: IDisposable
{
    private readonly CancellationTokenSource _cancellationTokenSource = new();

    private List<AlignmentInfo>? _infos;
    private int _validCount;

    [Parameter, EditorRequired]
    public IAlignedContainerFileData File { get; set; } = null!;

    protected override void OnInitialized()
    {
        var token = _cancellationTokenSource.Token;

        Task.Run(
            async () =>
            {
                try
                {
                    var task = File.CheckAlignment().WaitAsync(token);
                    // Awaiting with SuppressThrowing lets a fault or cancellation end the await
                    // quietly, and the status check below then decides whether the result is used.
                    await ((Task)task).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
                    if (token.IsCancellationRequested || !task.IsCompletedSuccessfully)
                        return;

                    foreach (var info in task.Result)
                        if (info.IsValid)
                            _validCount++;

                    _infos = task.Result;

                    // InvokeAsync runs the re-render on the component's dispatcher, because this
                    // code runs on a thread-pool thread.
                    if (!token.IsCancellationRequested)
                        InvokeAsync(StateHasChanged);
                }
                catch
                {
                }
            }, token);
    }

    public void Dispose()
    {
        _cancellationTokenSource.Cancel();
    }
}
