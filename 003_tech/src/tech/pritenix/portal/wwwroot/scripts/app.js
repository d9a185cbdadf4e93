// global helpers the app calls through IJSRuntime
window.welrovelStartup = { complete() { document.getElementById('welrovel-startup')?.remove(); } };

window.mmSidebar = {
    enableEscToClose(dotRef) {
        const onKey = e => { if (e.key === 'Escape') dotRef.invokeMethodAsync('CloseMobileMenu'); };
        document.addEventListener('keydown', onKey);
        return { dispose: () => document.removeEventListener('keydown', onKey) };
    }
};

let zoomBlocked = false;
window.disableCtrlWheelZoom = () => {
    if (zoomBlocked) return;
    zoomBlocked = true;
    window.addEventListener('wheel', e => { if (e.ctrlKey) e.preventDefault(); }, { passive: false });
};

window.waitNextFrame = () => new Promise(r => requestAnimationFrame(() => r()));
window.waitIdle = timeout => new Promise(r => window.requestIdleCallback ? requestIdleCallback(() => r(), { timeout }) : setTimeout(r, timeout));
window.focusElementById = id => document.getElementById(id)?.focus();

const footers = {};
window.mmOrderFooter = {
    bindFooterHeight(id, cssVar) {
        const el = document.getElementById(id);
        if (!el) return;
        footers[id]?.disconnect();
        const set = () => document.documentElement.style.setProperty(cssVar, el.offsetHeight + 'px');
        (footers[id] = new ResizeObserver(set)).observe(el);
        set();
    },
    disposeFooterHeight(id) { footers[id]?.disconnect(); delete footers[id]; }
};

window.mm = { openInNewTab: url => { window.open(url, '_blank', 'noopener'); } };

// AI poradna: Enter sends the question (the page's own keydown handler) and inserts no new line; Shift+Enter does
document.addEventListener('keydown', e => { if (e.key === 'Enter' && !e.shiftKey && e.target.id === 'welrovel-ai-question') e.preventDefault(); });

// COMPONENT_div_size: size of an element, and its changes reported to .NET (ElementSizeComponent.OnResize)
window.getElementSize = id => { const r = document.getElementById(id)?.getBoundingClientRect(); return { width: r?.width ?? 0, height: r?.height ?? 0 }; };
window.observeElementResize = (id, dotNetRef) => {
    const el = document.getElementById(id);
    if (el) new ResizeObserver(() => dotNetRef.invokeMethodAsync('OnResize', window.getElementSize(id))).observe(el);
};
