/*
 * Lists the editor factories that can open a file and, when one is picked, creates its editor
 * content and either opens it in a new tab or swaps it into an existing tab. The factory list is
 * fetched once on initialization from the file's runtime type, and the old tab's factory is marked
 * as selected. Picking the factory already in use just closes the dialog. If creation fails, any
 * created content is disposed and an error message is shown, and the dialog stays open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Dialogs.Base;
using MsbtEditor.Core.Components.Inputs;

namespace MsbtEditor.App.Components.Dialogs;

public class SelectEditorDialog : DialogBase
{
    [Parameter, EditorRequired]
    public required FileData File { get; set; }
    
    [Parameter]
    public IEditorTabGroup? TabGroup { get; set; }

    /// <summary>
    /// Null means the chosen editor opens as a new tab; otherwise this tab is replaced.
    /// </summary>
    [Parameter]
    public IEditorData? OldTab { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; } = null!;
    
    [Inject]
    private IEditorService EditorService { get; set; } = null!;
    
    private IEnumerable<IEditorFactory> _factories = [];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DialogContainer>(0);
        builder.AddComponentParameter(1, "Size", DialogSize.Medium);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(containerBuilder =>
        {
            containerBuilder.OpenComponent<SelectList>(3);
            containerBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(listBuilder =>
            {
                foreach (var factory in _factories)
                {
                    listBuilder.OpenComponent<SelectListItem>(5);
                    listBuilder.AddComponentParameter(6, "Selected", factory == OldTab?.EditorFactory);
                    listBuilder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create(this, () => OnFactoryClicked(factory)));
                    listBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(9, factory.Name)));
                    listBuilder.CloseComponent();
                }
            }));
            containerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // Queried with the file's runtime type rather than the declared FileData type.
        _factories = EditorService.GetFactories(File.GetType());
    }

    private async Task OnFactoryClicked(IEditorFactory factory)
    {
        if (factory == OldTab?.EditorFactory)
        {
            Close();
            return;
        }
        
        IEditorData? data = null;
        try
        {
            data = await factory.CreateEditor(File);
            var tabGroup = TabGroup ?? EditorService.ActiveTabGroup;
            if (OldTab == null)
            {
                await EditorService.LoadTab(data, tabGroup);
            }
            else
            {
                await EditorService.ReplaceTab(OldTab, data, tabGroup);
            }
            Close();
        }
        catch (Exception e)
        {
            // data stays null if CreateEditor itself threw, so only content created before a later
            // step failed gets disposed.
            if (data != null)
            {
                await data.DisposeAsync();
            }
            
            await DialogService.ShowMessageDialog($"Failed to create editor content for file: {e.Message}", StatusType.Error);
        }
    }
}
