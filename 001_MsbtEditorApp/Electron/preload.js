// Preload script of each window. The page runs context-isolated and cannot read a dropped file's
// path from its File object, so this exposes window.electron.getPathForFile(file).
const { contextBridge, webUtils } = require("electron");

contextBridge.exposeInMainWorld("electron", {
    getPathForFile: file => webUtils.getPathForFile(file)
});
