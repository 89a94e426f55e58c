// Module of the code-only EditorTab component: keeps the selected tab in view in its tab strip.
export function scrollTo(element) {
    element.scrollIntoView({ block: "nearest", inline: "nearest" });
}
