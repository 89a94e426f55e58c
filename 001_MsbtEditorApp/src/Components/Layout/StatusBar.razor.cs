/*
 * Renders the application status bar. From left to right it shows an optional status message, a
 * flexible spacer, an update indicator whose content depends on the update state, zoom controls,
 * and a button with the current game config's display name. All displayed data comes from injected
 * services. OnInitialized attaches one handler to the status, update state, update progress, zoom
 * and config change events so that any of them re-renders the bar, and Dispose removes the same
 * five subscriptions. Clicking the update indicator or the config button opens the matching
 * dialog. Right-clicking the config button opens a menu with one action that loads the current
 * config entry into the editor.
 */
using AeonSake.Blazor.Icons.Lucide;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MsbtEditor.App.Components.Dialogs;
using MsbtEditor.App.Components.Dialogs.GameConfig;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Inputs;

namespace MsbtEditor.App.Components.Layout;

public partial class StatusBar : ComponentBase, IDisposable
{
    private const string CssScope = "b-6c2cixj69j";

    /// <summary>
    /// Captured during render and used only as the anchor of the config context menu.
    /// </summary>
    private ElementReference _gameConfigButton;

    [Inject] private IContextMenuService ContextMenuService { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IGameConfigService GameConfigService { get; set; } = null!;
    
    [Inject] private IBrowserContextService BrowserContextService { get; set; } = null!;
    [Inject] private IUpdateService UpdateService { get; set; } = null!;
    [Inject] private IStatusService StatusService { get; set; } = null!;
    [Inject] private IAppStateService AppStateService { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");
        builder.AddAttribute(2, CssScope);

        // For a null or empty message the whole block is left out rather than rendered empty.
        if (!string.IsNullOrEmpty(StatusService.Message))
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "item-wrapper");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "item");
            builder.AddAttribute(8, CssScope);
            builder.AddContent(9, StatusService.Message);
            builder.CloseElement();
            builder.CloseElement();
        }

        // Markup content is raw HTML with no attribute calls, so the scope attribute is written
        // into the string itself.
        builder.AddMarkupContent(10, "<div class=\"spacer\" b-6c2cixj69j></div>");

        // States not listed here render no update item, leaving only the zoom and config groups
        // after the spacer.
        switch (UpdateService.State)
        {
            case UpdateState.NewVersionFound:
            // A failed download or unpack shows the same "Update available" item as a newly found
            // version.
            case UpdateState.DownloadFailed:
            case UpdateState.UnpackFailed:
                OpenUpdateItem(builder);
                // Each branch has its own sequence numbers (21–23, 24–31, 32–34), placed between
                // OpenUpdateItem's 11–20 and the zoom group's 40 onward, so the diff can tell the
                // branches apart when the state changes.
                builder.OpenElement(21, "span");
                builder.AddAttribute(22, CssScope);
                builder.AddContent(23, "Update available");
                builder.CloseElement();
                CloseUpdateItem(builder);
                break;
            case UpdateState.Downloading:
            case UpdateState.Unpacking:
            case UpdateState.Restarting:
                OpenUpdateItem(builder);
                builder.OpenElement(24, "span");
                builder.AddAttribute(25, CssScope);
                // The enum name is shown as is, so Downloading is displayed as "Downloading...".
                builder.AddContent(26, UpdateService.State.ToString());
                builder.AddContent(27, "...");
                builder.CloseElement();
                builder.AddMarkupContent(28, " ");
                builder.OpenComponent<LoadingBar>(29);
                builder.AddComponentParameter(30, "Class", "bar");
                builder.AddComponentParameter(31, "Value", UpdateService.Progress);
                builder.CloseComponent();
                CloseUpdateItem(builder);
                break;
            case UpdateState.UpdateDone:
                OpenUpdateItem(builder);
                builder.OpenElement(32, "span");
                builder.AddAttribute(33, CssScope);
                builder.AddContent(34, "Update installed");
                builder.CloseElement();
                CloseUpdateItem(builder);
                break;
        }

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "item-wrapper");
        builder.AddAttribute(42, CssScope);

        builder.OpenElement(43, "button");
        builder.AddAttribute(44, "class", "item");
        // Minus and plus are disabled at the zoom limits the browser context service reports,
        // while the reset button between them is always enabled.
        builder.AddAttribute(45, "disabled", !BrowserContextService.CanZoomOut);
        builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BrowserContextService.ZoomOut));
        builder.AddAttribute(47, CssScope);
        builder.OpenComponent<Minus>(48);
        builder.AddComponentParameter(49, "Class", "icon");
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(50, " ");

        builder.OpenElement(51, "button");
        builder.AddAttribute(52, "class", "item");
        builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BrowserContextService.ResetZoom));
        builder.AddAttribute(54, CssScope);
        // CurrentZoom is a factor: 1.25 is displayed as "125%". N0 drops the decimals and uses the
        // current culture's number format.
        builder.AddContent(55, $"{BrowserContextService.CurrentZoom * 100d:N0}%");
        builder.CloseElement();

        builder.AddMarkupContent(56, " ");

        builder.OpenElement(57, "button");
        builder.AddAttribute(58, "class", "item");
        builder.AddAttribute(59, "disabled", !BrowserContextService.CanZoomIn);
        builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BrowserContextService.ZoomIn));
        builder.AddAttribute(61, CssScope);
        builder.OpenComponent<Plus>(62);
        builder.AddComponentParameter(63, "Class", "icon");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(64, " ");

        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "item-wrapper");
        builder.AddAttribute(72, CssScope);
        builder.OpenElement(73, "button");
        builder.AddAttribute(74, "class", "item");
        builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnGameConfigClicked));
        builder.AddAttribute(76, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, OnGameConfigContextClicked));
        builder.AddAttribute(77, CssScope);
        builder.AddElementReferenceCapture(78, value => _gameConfigButton = value);
        builder.OpenComponent<FileCog>(79);
        builder.AddComponentParameter(80, "Class", "icon");
        builder.CloseComponent();
        builder.AddMarkupContent(81, " ");
        builder.OpenElement(82, "span");
        builder.AddAttribute(83, CssScope);
        // Reads CurrentEntry on every render, so the label follows config changes through the
        // CurrentConfigChanged subscription.
        builder.AddContent(84, GameConfigService.CurrentEntry.DisplayName);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Opens the wrapper div and the clickable button with the package icon that every update state
    /// shares. The caller adds its own content and must then call CloseUpdateItem, so the open and
    /// close calls stay balanced.
    /// </summary>
    private void OpenUpdateItem(RenderTreeBuilder builder)
    {
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "item-wrapper");
        builder.AddAttribute(13, CssScope);
        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "class", "item");
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnUpdateStateClicked));
        builder.AddAttribute(17, CssScope);
        builder.OpenComponent<Package>(18);
        builder.AddComponentParameter(19, "Class", "icon");
        builder.CloseComponent();
        builder.AddMarkupContent(20, " ");
    }

    /// <summary>
    /// Closes the button first and then the wrapper, the reverse of the order in which
    /// OpenUpdateItem opened them.
    /// </summary>
    private static void CloseUpdateItem(RenderTreeBuilder builder)
    {
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // All five events share one handler, because each of them only needs a full re-render of
        // the bar.
        StatusService.StatusChanged += OnDataChanged;
        UpdateService.StateChanged += OnDataChanged;
        UpdateService.ProgressChanged += OnDataChanged;
        BrowserContextService.ZoomChanged += OnDataChanged;
        GameConfigService.CurrentConfigChanged += OnDataChanged;
    }
    
    private void OnDataChanged(object? sender, EventArgs args)
    {
        // InvokeAsync lets these services raise their events outside the render context and still
        // trigger a render on the component's dispatcher.
        InvokeAsync(StateHasChanged);
    }
    
    private Task OnUpdateStateClicked()
    {
        return DialogService.ShowDialog<UpdateDialog>(false);
    }
    
    private Task OnGameConfigClicked()
    {
        return DialogService.ShowDialog<GameConfigSelectDialog>(false);
    }
    
    private void OnGameConfigContextClicked()
    {
        var options = new ContextAction[]
        {
            new()
            {
                Label = "Edit Config",
                Icon = LucideIconBuilder.Create<SquarePen>(),
                OnClick = () => AppStateService.LoadEditorData(GameConfigService.CurrentEntry)
            }
        };
        
        ContextMenuService.Open(options, _gameConfigButton, MenuPosition.RightTop, true);
    }

    public void Dispose()
    {
        // This must mirror OnInitialized exactly; any handler left attached would keep this
        // disposed component referenced by that service.
        StatusService.StatusChanged -= OnDataChanged;
        UpdateService.StateChanged -= OnDataChanged;
        UpdateService.ProgressChanged -= OnDataChanged;
        BrowserContextService.ZoomChanged -= OnDataChanged;
        GameConfigService.CurrentConfigChanged -= OnDataChanged;
    }
}
