// Module of the code-only EditorTabList component: the mouse wheel scrolls the tab strip sideways.
// setup may be called again for the same list, so each list is set up once.
const lists = new WeakSet();

export function setup(tabList) {
    if (lists.has(tabList)) return;
    lists.add(tabList);
    tabList.addEventListener("wheel", e => {
        if (e.deltaY === 0 || tabList.scrollWidth <= tabList.clientWidth) return;
        tabList.scrollLeft += e.deltaY;
        e.preventDefault();
    }, { passive: false });
}
