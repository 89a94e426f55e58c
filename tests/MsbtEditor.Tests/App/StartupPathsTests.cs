using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;
using MsbtEditor.App.Components.Layout;
using MsbtEditor.App.Components.Utils;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Tests.App;

public sealed class StartupPathsTests
{
    /// <summary>
    /// A new window's start-up paths are dequeued by the first AppStateService built for it; a prerender pass of a root
    /// that injects it (directly or through its children) would take them from the window's circuit.
    /// </summary>
    [Fact]
    public void RootsThatStartTheAppState_AreNotPrerendered()
    {
        var app = new MsbtEditor.App.Components.App();
        new TreeRenderer().Attach(app);
        var builder = new RenderTreeBuilder();
        typeof(ComponentBase).GetMethod("BuildRenderTree", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(app, [builder]);

        var modes = new Dictionary<Type, IComponentRenderMode>();
        Type? component = null;
        foreach (var frame in builder.GetFrames().Array.Take(builder.GetFrames().Count))
        {
            if (frame.FrameType == RenderTreeFrameType.Component)
                component = frame.ComponentType;
            else if (frame.FrameType == RenderTreeFrameType.ComponentRenderMode)
                modes[component!] = frame.ComponentRenderMode;
        }

        Assert.All([typeof(WindowBridge), typeof(ExternalDropHandler), typeof(MainView)],
            type => Assert.False(Assert.IsType<InteractiveServerRenderMode>(modes[type]).Prerender));
    }

    /// <summary>
    /// A start-up file opens as soon as the window's circuit starts, while Monaco may still be loading in the page.
    /// </summary>
    [Fact]
    public async Task AFileOpenedAtStart_GetsItsTextModelOnlyOnceMonacoHasLoaded()
    {
        var js = new GatedJsRuntime();
        var provider = new ServiceCollection().AddEditors().AddSingleton<IJsRuntimeProvider>(js).BuildServiceProvider()
            .GetRequiredService<ITextEditorProvider>();
        provider.Register(new TextEditorOptions<TextFile> { DisplayName = "Text", Language = "plaintext", Factory = _ => new Content() });

        var editor = provider.GetFactories<TextFile>().First().CreateEditor(new TextFile());
        await Task.Delay(100);
        Assert.DoesNotContain(js.Calls, call => call.Contains("createModel"));

        js.MonacoReady.SetResult();
        await editor.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Contains(js.Calls, call => call.Contains("createModel"));
    }

    private sealed class TextFile() : FileData(new FileStorageProvider("a.txt"));

    private sealed class Content : ITextEditorContent
    {
        public bool IsReadOnly => false;
        public Task<string> Load() => Task.FromResult("text");
        public Task Save(string content) => Task.CompletedTask;
    }

    /// <summary>
    /// Records calls; the page's "whenMonacoReady" completes only when the test says so.
    /// </summary>
    private sealed class GatedJsRuntime : IJSRuntime, IJSObjectReference, IJsRuntimeProvider
    {
        public System.Collections.Concurrent.ConcurrentQueue<string> Calls { get; } = new();
        public TaskCompletionSource MonacoReady { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public IJSRuntime Runtime => this;

        public async ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
        {
            Calls.Enqueue(identifier);
            if (identifier == "whenMonacoReady")
                await MonacoReady.Task;
            object? result = typeof(TValue) == typeof(BlazorMonaco.Editor.TextModel) ? new BlazorMonaco.Editor.TextModel { Id = "m" }
                : typeof(TValue) == typeof(IJSObjectReference) ? this : default(TValue);
            return (TValue)result!;
        }

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
            => InvokeAsync<TValue>(identifier, args);

        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    private sealed class TreeRenderer() : Renderer(new ServiceCollection().BuildServiceProvider(), NullLoggerFactory.Instance)
    {
        public override Dispatcher Dispatcher { get; } = Dispatcher.CreateDefault();

        public void Attach(IComponent component) => AssignRootComponentId(component);

        protected override void HandleException(Exception exception) => throw exception;

        protected override Task UpdateDisplayAsync(in RenderBatch renderBatch) => Task.CompletedTask;
    }
}
