// Lets the app's drop zones (.drop-area) receive drops: a browser fires drop only on an element
// whose dragenter/dragover was cancelled, which the components' markup does not do.
(() => {
    const accept = e => {
        if (e.target instanceof Element && e.target.closest(".drop-area")) e.preventDefault();
    };
    document.addEventListener("dragenter", accept);
    document.addEventListener("dragover", accept);
    // Firefox starts a drag only when the drag carries data.
    document.addEventListener("dragstart", e => {
        if (e.dataTransfer && e.dataTransfer.types.length === 0) e.dataTransfer.setData("text/plain", "");
    });
})();
