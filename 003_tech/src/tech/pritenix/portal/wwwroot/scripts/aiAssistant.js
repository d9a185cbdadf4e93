export function scrollToBottom(el) {
    if (el) el.scrollTop = el.scrollHeight;
}
