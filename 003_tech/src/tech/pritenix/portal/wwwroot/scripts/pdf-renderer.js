// shows the PDF in the host element through the browser's own viewer
export async function renderPdfFromStream(streamRef, hostId, options) {
    const host = document.getElementById(hostId);
    if (!host) return;
    const blob = new Blob([await streamRef.arrayBuffer()], { type: 'application/pdf' });
    clearPdf(hostId);
    const frame = document.createElement('iframe');
    frame.src = URL.createObjectURL(blob);
    frame.title = 'PDF';
    frame.style.cssText = 'width:100%;height:75vh;border:0';
    host.appendChild(frame);
}

export function clearPdf(hostId) {
    const host = document.getElementById(hostId);
    if (!host) return;
    host.querySelectorAll('iframe').forEach(f => URL.revokeObjectURL(f.src));
    host.replaceChildren();
}
