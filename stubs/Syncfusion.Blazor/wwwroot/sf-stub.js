// Stand-in for the component suite's script (media query, CSP styles), written from this repo's callers.
const queries = [['Small', '(max-width: 768px)'], ['Medium', '(min-width: 769px) and (max-width: 1024px)'], ['Large', '(min-width: 1025px)']];

export function watchMedia(ref) {
  const report = () => {
    const hit = queries.find(q => matchMedia(q[1]).matches);
    ref.invokeMethodAsync('SetBreakpoint', hit ? hit[0] : 'Large');
  };
  const lists = queries.map(q => matchMedia(q[1]));
  lists.forEach(l => l.addEventListener('change', report));
  report();
  return { dispose: () => lists.forEach(l => l.removeEventListener('change', report)) };
}

let observer;
const copy = el => { const v = el.getAttribute('data-sf-style'); if (v !== null && el.getAttribute('style') !== v) el.setAttribute('style', v); };
const scan = root => { if (root.nodeType !== 1) return; if (root.hasAttribute('data-sf-style')) copy(root); root.querySelectorAll('[data-sf-style]').forEach(copy); };

export function applyStyles() {
  scan(document.body);
  if (observer) return;
  observer = new MutationObserver(list => list.forEach(m => m.type === 'attributes' ? copy(m.target) : m.addedNodes.forEach(scan)));
  observer.observe(document.body, { subtree: true, childList: true, attributes: true, attributeFilter: ['data-sf-style'] });
}
