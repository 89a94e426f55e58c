// Module of ExternalDropHandler: files dropped on the window from outside go to the app by path.
// The paths come from the window's preload script (Electron/preload.js); a plain browser has none.
export function setup(handler) {
    const hasFiles = e => e.dataTransfer?.types.includes("Files");
    document.addEventListener("dragover", e => {
        if (hasFiles(e)) e.preventDefault();
    });
    document.addEventListener("drop", e => {
        if (!hasFiles(e)) return;
        e.preventDefault();
        const paths = [...e.dataTransfer.files].map(file => window.electron?.getPathForFile(file)).filter(path => path);
        if (paths.length > 0) handler.invokeMethodAsync("OnFilesDropped", paths);
    });
}
