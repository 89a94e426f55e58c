// Module of ContextMenuProvider: places a menu with floating-ui (the globals of
// js/floating-ui.*.min.js) and asks the provider to close it on a mouse press outside it.
const { computePosition, offset, flip, shift } = window.FloatingUIDOM;

// Where the last press happened, for menus shown at the pointer rather than at their reference.
let pointer = null;
window.addEventListener("mousedown", e => pointer = new DOMRect(e.clientX, e.clientY, 0, 0), true);

let stopCurrent = () => {};

// position: 0 Below, 1 RightTop, 2 ExactLeftTop (the menu's top left on the reference's).
export async function show(menu, reference, position, useReference, provider) {
    stopCurrent();
    const atPointer = !useReference && pointer !== null;
    const anchor = atPointer ? { getBoundingClientRect: () => pointer } : reference;
    const placement = atPointer || position !== 1 ? "bottom-start" : "right-start";
    const middleware = [flip(), shift({ padding: 4, crossAxis: true })];
    if (!atPointer && position === 2) middleware.unshift(offset(({ rects }) => -rects.reference.height));
    const { x, y } = await computePosition(anchor, menu, { placement, strategy: "fixed", middleware });
    Object.assign(menu.style, { left: `${x}px`, top: `${y}px`, visibility: "visible" });

    const onPress = e => {
        if (menu.contains(e.target)) return;
        stopCurrent();
        if (menu.isConnected) provider.invokeMethodAsync("Close");
    };
    window.addEventListener("mousedown", onPress, true);
    stopCurrent = () => window.removeEventListener("mousedown", onPress, true);
}
