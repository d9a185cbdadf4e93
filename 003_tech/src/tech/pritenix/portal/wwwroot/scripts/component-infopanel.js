// shrinks the font of each row (max → min rem) until the row fits the lines allowed at this width
const panels = {};

export function fitInfoPanel(rootId, row1Id, row2Id, desktopLines, tabletLines, mobileLines, maxRem, minRem) {
    const fit = () => {
        const w = window.innerWidth, lines = w <= 768 ? mobileLines : w <= 1024 ? tabletLines : desktopLines;
        for (const id of [row1Id, row2Id]) {
            const el = document.getElementById(id);
            if (!el) continue;
            let size = maxRem;
            el.style.fontSize = size + 'rem';
            const lineHeight = () => parseFloat(getComputedStyle(el).lineHeight) || parseFloat(getComputedStyle(el).fontSize) * 1.2;
            while (size > minRem && el.scrollHeight > lines * lineHeight() + 1) {
                size = Math.max(minRem, size - 0.05);
                el.style.fontSize = size + 'rem';
            }
        }
    };
    disposeInfoPanel(rootId);
    window.addEventListener('resize', fit);
    panels[rootId] = fit;
    fit();
}

export function disposeInfoPanel(rootId) {
    if (panels[rootId]) window.removeEventListener('resize', panels[rootId]);
    delete panels[rootId];
}
