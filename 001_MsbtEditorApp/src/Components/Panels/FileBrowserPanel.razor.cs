/*
 * Fills the file browser panel. While the file list service holds no files, it shows a prompt with
 * Open Files and Open Folder buttons; otherwise it shows a scrollable Loaded Files list fed by
 * that service. The list receives two action sources: GetFileContextActions for per-file actions
 * that depend on the file's state, and the injected provider's GetActions for context menus. The
 * panel re-renders whenever the service reports changed files and detaches from that event on
 * disposal.
 */
using AeonSake.Blazor.Icons.Lucide;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MsbtEditor.App.Components.FileList;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Inputs;
using MsbtEditor.Core.Components.Layout;
using System;
using System.Collections.Generic;

namespace MsbtEditor.App.Components.Panels;

public class FileBrowserPanel : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The count is checked on each render, so the FilesChanged re-render switches between the
        // two views as the count reaches or leaves zero.
        if (FileListService.Count == 0)
        {
            BuildEmptyContent(builder);
        }
        else
        {
            BuildFileListContent(builder);
        }
    }

    protected override void OnInitialized()
        => FileListService.FilesChanged += OnFilesChanged;

    private void OnFilesChanged(object sender, EventArgs args)
        => InvokeAsync(StateHasChanged);

    /// <summary>
    /// A modified file gets Save and Revert Changes, an unmodified file that is not virtual gets
    /// Unload, and an unmodified virtual file gets an empty collection. Each OnClick lambda
    /// captures this file, so the action applies to it.
    /// </summary>
    private IReadOnlyCollection<ContextAction> GetFileContextActions(FileData file)
    {
        List<ContextAction> actions = [];

        if (file.IsModified)
        {
            actions.Add(new()
            {
                Label = "Save",
                Icon = LucideIconBuilder.Create<Save>(),
                OnClick = () => AppStateService.SaveFile(file)
            });

            actions.Add(new()
            {
                Label = "Revert Changes",
                Icon = LucideIconBuilder.Create<Undo2>(),
                OnClick = () => AppStateService.RevertChanges(file)
            });
        }
        else if (!file.IsVirtual)
        {
            actions.Add(new()
            {
                Label = "Unload",
                Icon = LucideIconBuilder.Create<X>(),
                OnClick = () => AppStateService.UnloadFile(file)
            });
        }

        return [.. actions];
    }

    public void Dispose()
        => FileListService.FilesChanged -= OnFilesChanged;

    [Inject]
    private IAppStateService AppStateService { get; set; }
    [Inject]
    private IFileBrowserContextActionProvider FileBrowserContextActionProvider { get; set; }
    [Inject]
    private IFileListService FileListService { get; set; }

    private void BuildEmptyContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "no-files");
        builder.AddAttribute(2, "b-ozwmogf8mq");
        builder.AddMarkupContent(3, "<p b-ozwmogf8mq>Open a MSBT file to start editing</p>\n        ");
        builder.OpenComponent<Button>(4);
        // Each button's callback returns the load task from the app state service; because the
        // callback is created with this component as receiver, the component re-renders after the
        // task completes.
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create(this, () =>
        {
            return AppStateService.LoadFiles();
        }));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder label)
        {
            label.AddContent(7, "Open Files");
        });
        builder.CloseComponent();
        builder.AddMarkupContent(8, "\n        ");
        builder.OpenComponent<Button>(9);
        builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create(this, () =>
        {
            return AppStateService.LoadFolder();
        }));
        builder.AddAttribute(11, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder label)
        {
            label.AddContent(12, "Open Folder");
        });
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildFileListContent(RenderTreeBuilder builder)
    {
        // Sequence numbers here continue from 13, after those used in BuildEmptyContent, so the
        // two views never share numbers when the renderer switches between them.
        builder.OpenComponent<ScrollContainer>(13);
        builder.AddComponentParameter(14, "Header", "Loaded Files");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder content)
        {
            content.OpenComponent<FileList.FileList>(16);
            content.AddComponentParameter(17, "List", FileListService);
            content.AddComponentParameter(18, "FileActionProvider", (Func<FileData, IEnumerable<ContextAction>>)GetFileContextActions);
            content.AddComponentParameter(19, "FileContextActionProvider", (Func<FileData, ContextActionCollection>)FileBrowserContextActionProvider.GetActions);
            content.AddComponentParameter(20, "CanDrag", true);
            content.CloseComponent();
        });
        builder.CloseComponent();
    }
}
