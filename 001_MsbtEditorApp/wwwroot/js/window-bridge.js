// Module of WindowBridge: the page's beforeunload vetoes its window's close and asks the app, which closes the
// window itself unless a closing handler cancels. The app's own close, made while it is asked, goes through.
export function setup(bridge) {
    let asking = false;
    window.addEventListener("beforeunload", e => {
        if (asking) return;
        e.preventDefault();
        e.returnValue = "";
        asking = true;
        bridge.invokeMethodAsync("OnCloseRequested").finally(() => asking = false);
    });
}
