/*
 * Registers the text editor and media viewer providers and the TextEditorSettings type under the
 * "TextEditor" key, and returns the same collection so calls can chain.
 */
using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.Core;

namespace MsbtEditor.Editors;

public static class IServiceCollectionExtensions
{
    public static IServiceCollection AddEditors(this IServiceCollection services)
    {
        services.AddEditorProvider<ITextEditorProvider, TextEditorProvider>().EnsureInitialized();
        services.AddEditorProvider<IMediaViewerProvider, MediaViewerProvider>();

        services.AddSettings<TextEditorSettings>("TextEditor");
        return services;
    }
}
