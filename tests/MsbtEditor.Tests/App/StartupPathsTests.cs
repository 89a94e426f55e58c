/*
 * Builds the App root component's render tree once, without a browser, and reads the render mode
 * attached to each child component. It asserts that the three components that start the app state
 * use interactive server rendering with prerendering turned off. TreeRenderer is a minimal
 * Renderer that only assigns the App a root id and rethrows any exception it gets.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MsbtEditor.App.Components.Layout;
using MsbtEditor.App.Components.Utils;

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
        // Assigns a root component id through the renderer, so the App is attached as a rendered
        // component before its tree is built.
        new TreeRenderer().Attach(app);
        var builder = new RenderTreeBuilder();
        // BuildRenderTree is protected on ComponentBase, so it is called through reflection into a
        // builder the test can read.
        typeof(ComponentBase).GetMethod("BuildRenderTree", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(app, [builder]);

        var modes = new Dictionary<Type, IComponentRenderMode>();
        Type? component = null;
        // The frame array can be longer than the frames written, so only the first Count entries
        // are read.
        foreach (var frame in builder.GetFrames().Array.Take(builder.GetFrames().Count))
        {
            // A render-mode frame comes after the component frame it belongs to, so the last
            // component seen is the one the mode is recorded for.
            if (frame.FrameType == RenderTreeFrameType.Component)
                component = frame.ComponentType;
            else if (frame.FrameType == RenderTreeFrameType.ComponentRenderMode)
                modes[component!] = frame.ComponentRenderMode;
        }

        // Indexing modes throws if a component has no render mode, so a missing mode fails the
        // test just as prerendering would.
        Assert.All([typeof(WindowBridge), typeof(ExternalDropHandler), typeof(MainView)],
            type => Assert.False(Assert.IsType<InteractiveServerRenderMode>(modes[type]).Prerender));
    }

    private sealed class TreeRenderer() : Renderer(new ServiceCollection().BuildServiceProvider(), NullLoggerFactory.Instance)
    {
        public override Dispatcher Dispatcher { get; } = Dispatcher.CreateDefault();

        public void Attach(IComponent component) => AssignRootComponentId(component);

        protected override void HandleException(Exception exception) => throw exception;

        protected override Task UpdateDisplayAsync(in RenderBatch renderBatch) => Task.CompletedTask;
    }
}
