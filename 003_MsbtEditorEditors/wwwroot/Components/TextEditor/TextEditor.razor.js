// Browser side of the text editor: Monaco readiness, view state, folding and the newline markers.

function getEditor(id) {
    return window.blazorMonaco.editor.getEditor(id);
}

// Resolves once the Monaco scripts the page includes have loaded.
export function whenMonacoReady() {
    return new Promise(resolve => require(['vs/editor/editor.main'], () => resolve()));
}

export function saveViewState(id) {
    return getEditor(id).saveViewState();
}

export function restoreViewState(id, state) {
    getEditor(id).restoreViewState(state);
}

export function foldAll(id) {
    return getEditor(id).getAction('editor.foldAll').run();
}

// Shows or hides a marker at the end of every visible line that ends in a newline. The markers are
// redrawn when the content changes or the view scrolls, and a second call replaces the first.
export function toggleWidgets(id, show) {
    const editor = getEditor(id);
    const markers = editor.newLineMarkers ??= { decorations: editor.createDecorationsCollection(), listeners: [] };
    markers.listeners.forEach(listener => listener.dispose());
    markers.listeners = [];
    markers.decorations.clear();
    if (!show)
        return;

    const update = () => {
        const model = editor.getModel();
        if (!model)
            return;
        const lastLine = model.getLineCount();
        const decorations = [];
        for (const range of editor.getVisibleRanges()) {
            for (let line = range.startLineNumber; line <= range.endLineNumber && line < lastLine; line++) {
                const column = model.getLineMaxColumn(line);
                decorations.push({
                    range: new monaco.Range(line, column, line, column),
                    options: { description: 'newline-marker', afterContentClassName: 'newline-marker' }
                });
            }
        }
        markers.decorations.set(decorations);
    };
    markers.listeners = [editor.onDidChangeModelContent(update), editor.onDidScrollChange(update)];
    update();
}
