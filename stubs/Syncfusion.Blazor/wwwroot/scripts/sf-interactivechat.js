// Stand-in for the component suite's scripts of SfChatUI, SfAIAssistView and SfInlineAIAssist, written from 002's callers.
(function () {
    var sf = window.sfBlazor = window.sfBlazor || {};
    var all = {};
    function get(id) { return all[id && id.dataId ? id.dataId : id]; }
    function pick(o, k) { return o[k] !== undefined ? o[k] : o[k.charAt(0).toUpperCase() + k.slice(1)]; }
    function call(s, name) { if (s && s.ref) { var a = [].slice.call(arguments, 2); return s.ref.invokeMethodAsync.apply(s.ref, [name].concat(a)).catch(function () { }); } }
    function area(s) { var t = document.getElementById(s.taId); if (t) s.ta = t; return s.ta; }
    function text(t) {
        if (!t) return '';
        if (t.querySelector('.e-chat-mention-user-chip')) return t.innerHTML;
        var v = t.innerText || '';
        return v === '\n' ? '' : v.replace(/\n$/, '');
    }
    function setText(t, v) {
        if (!t) return;
        t.innerText = v || '';
        var hid = t.parentElement && t.parentElement.querySelector('.e-hidden-textarea');
        if (hid) hid.value = v || '';
    }
    function caretEnd(t) {
        if (!t) return;
        t.focus();
        var r = document.createRange(); r.selectNodeContents(t); r.collapse(false);
        var sel = window.getSelection(); sel.removeAllRanges(); sel.addRange(r);
    }
    function metrics(t) {
        if (!t) return { expanded: false, scroll: false };
        return { expanded: t.scrollHeight > 48 || text(t).indexOf('\n') >= 0, scroll: t.scrollHeight > t.clientHeight + 1 };
    }
    function copy(v) {
        var d = document.createElement('div'); d.innerHTML = v || '';
        var s = d.innerText || d.textContent || '';
        if (navigator.clipboard && navigator.clipboard.writeText) return navigator.clipboard.writeText(s).catch(function () { });
    }
    function atBottom(w) { return !w || w.scrollHeight - w.scrollTop - w.clientHeight < 2; }
    function hasScroll(w) { return !!w && w.scrollHeight > w.clientHeight + 1; }
    function toBottom(w, smooth) { if (w) w.scrollTo({ top: w.scrollHeight, behavior: smooth ? 'smooth' : 'auto' }); }
    function isOpen(p) { return !!p && p.offsetParent !== null && !p.classList.contains('e-popup-close'); }
    function mentionOpen(s) {
        var ps = document.querySelectorAll('[id$="_popup"], .e-mention.e-popup, .e-popup-open');
        for (var i = 0; i < ps.length; i++) { if (isOpen(ps[i]) && (!s.el || !ps[i].contains(s.ta))) return true; }
        return false;
    }
    // ChatUI clears only its own text on send; the editor follows once the hidden textarea is empty again.
    function sent(s) {
        [300, 900].forEach(function (ms) {
            setTimeout(function () {
                var t = area(s), hid = t && t.parentElement && t.parentElement.querySelector('.e-hidden-textarea');
                if (hid && hid.value === '' && text(t) !== '') setText(t, '');
            }, ms);
        });
    }
    function bindArea(s) {
        var t = area(s);
        if (!t || s.bound === t) return;
        unbindArea(s);
        s.bound = t;
        s.onInput = function () {
            var m = metrics(t), v = text(t);
            var hid = t.parentElement && t.parentElement.querySelector('.e-hidden-textarea');
            if (hid) hid.value = v;
            call(s, 'UpdateFooterState', v, m.expanded, m.scroll, true);
        };
        s.onKey = function (e) {
            if (e.key === 'Enter' && !e.shiftKey && !mentionOpen(s)) { e.preventDefault(); if (s.kind === 'chat') sent(s); }
            if (e.key === 'Escape' && s.kind === 'assist') call(s, 'StopResponseGenerating');
        };
        s.onPaste = function (e) {
            var v = e.clipboardData && e.clipboardData.getData('text/plain');
            if (v == null) return;
            e.preventDefault();
            document.execCommand('insertText', false, v);
        };
        t.addEventListener('input', s.onInput);
        t.addEventListener('keydown', s.onKey);
        t.addEventListener('paste', s.onPaste);
    }
    function unbindArea(s) {
        var t = s.bound;
        if (!t) return;
        t.removeEventListener('input', s.onInput);
        t.removeEventListener('keydown', s.onKey);
        t.removeEventListener('paste', s.onPaste);
        s.bound = null;
    }
    function fileInput(s) {
        var u = s.upId && document.getElementById(s.upId);
        if (u && u.tagName === 'INPUT') return u;
        return (u && u.querySelector('input[type=file]')) || (s.el && s.el.querySelector('input[type=file]'));
    }
    function resize(s, toRefresh) {
        var t = area(s), m = metrics(t);
        if (!toRefresh) call(s, 'UpdateFooterState', text(t), m.expanded, m.scroll, false);
        return m.scroll;
    }
    function footerValue(o) { var s = get(o); if (s) { setText(area(s), pick(o, 'value')); caretEnd(area(s)); } }
    function empty(id) { var s = get(id); if (s) setText(area(s), ''); }
    function destroy(id) {
        var s = get(id);
        if (!s) return;
        unbindArea(s);
        if (s.obs) s.obs.disconnect();
        if (s.scroller && s.onScroll) s.scroller.removeEventListener('scroll', s.onScroll);
        if (s.onDoc) document.removeEventListener('mousedown', s.onDoc, true);
        delete all[s.id];
    }
    function start(o, kind, scrollerSel) {
        var s = {
            id: pick(o, 'dataId'), kind: kind, el: pick(o, 'element'), ref: pick(o, 'dotNetRef'), taId: pick(o, 'textAreaID'),
            upId: pick(o, 'uploaderID'), attachId: pick(o, 'attachBtnID'), toBottomBtn: !!pick(o, 'enableScrollToBottom')
        };
        all[s.id] = s;
        bindArea(s);
        var v = pick(o, 'value');
        if (v) setText(area(s), v);
        s.scroller = scrollerSel && s.el && s.el.querySelector(scrollerSel);
        return s;
    }

    sf.ChatUI = {
        initialize: function (o) {
            var s = start(o, 'chat', '.e-message-wrapper'), w = s.scroller;
            if (s.el) s.el.addEventListener('click', function (e) { if (e.target.closest && e.target.closest('.e-chat-send, .e-suggestion-list li')) sent(s); });
            if (w) {
                var last = null;
                var report = function () {
                    var now = [hasScroll(w), atBottom(w)];
                    if (!last || last[0] !== now[0] || last[1] !== now[1]) { last = now; call(s, 'OnScrollMetricsChanged', now[0], now[1]); }
                };
                s.onScroll = function () {
                    report();
                    if (w.scrollTop <= 0 && hasScroll(w)) call(s, 'OnReachedTop', w.scrollTop, w.clientHeight);
                    if (!s.pending) { s.pending = true; setTimeout(function () { s.pending = false; call(s, 'OnRendered', atBottom(w), hasScroll(w)); }, 150); }
                };
                w.addEventListener('scroll', s.onScroll);
                s.wasBottom = true;
                s.obs = new MutationObserver(function () { if (s.wasBottom) toBottom(w); report(); s.wasBottom = atBottom(w); });
                s.obs.observe(w, { childList: true, subtree: true, characterData: true });
                w.addEventListener('scroll', function () { s.wasBottom = atBottom(w); });
                w.addEventListener('mouseover', function (e) {
                    var item = e.target.closest && e.target.closest('.e-message-item'), tb = w.querySelector('.e-chat-message-toolbar');
                    if (!item || !tb) return;
                    w.style.position = w.style.position || 'relative';
                    tb.classList.add('e-show');
                    tb.style.position = 'absolute'; tb.style.right = '8px'; tb.style.top = Math.max(0, item.offsetTop - tb.offsetHeight) + 'px';
                });
                w.addEventListener('mouseleave', function () { var tb = w.querySelector('.e-chat-message-toolbar'); if (tb) tb.classList.remove('e-show'); });
            }
            var h = (w && w.clientHeight) || (s.el && s.el.clientHeight) || 0;
            return Math.max(h, window.innerHeight || 0, 1);
        },
        syncFooterNow: function (id) { var s = get(id); return s ? text(area(s)) : ''; },
        isMentionPopupOpen: function (id) { var s = get(id); return !!s && mentionOpen(s); },
        emptyFooterValue: empty,
        setFocus: function (id) { var s = get(id); if (s) caretEnd(area(s)); },
        activateScrollToBottom: function (id) { var s = get(id); if (s) { s.wasBottom = true; toBottom(s.scroller, true); } },
        updateScrollPosition: function (o) { var s = get(o); if (s && s.scroller) s.scroller.scrollTop = pick(o, 'scrollPosition') || 0; },
        toggleScrollerClass: function (id, on) { var s = get(id); if (s && s.scroller) s.scroller.classList.toggle('e-scroll-present', !!on); },
        toggleFooterClass: function (id, on) {
            var s = get(id), f = s && s.el && s.el.querySelector('[id^="e-footer-"]');
            if (f) f.classList.toggle('e-footer-expanded', !!on);
        },
        hideMessageToolbar: function (id) {
            var s = get(id), tb = s && s.el && s.el.querySelector('.e-chat-message-toolbar');
            if (tb) tb.classList.remove('e-show');
        },
        initiateUpload: function (id) { var s = get(id), i = s && fileInput(s); if (i) i.click(); },
        getURL: function (o) {
            var s = get(o), i = s && fileInput(s), fd = pick(o, 'fileData') || {}, files = i && i.files ? [].slice.call(i.files) : [];
            var name = pick(fd, 'name'), f = files.filter(function (x) { return x.name === name; })[0] || files[pick(o, 'currentFilePosition')];
            if (!f) return '';
            if (pick(o, 'saveFormat') !== 'Base64') return URL.createObjectURL(f);
            return new Promise(function (res) { var r = new FileReader(); r.onload = function () { res(r.result); }; r.onerror = function () { res(''); }; r.readAsDataURL(f); });
        },
        handleCopySupport: function (o) { return copy(pick(o, 'textToCopy')); },
        updateMessageContent: function (id, msgId, body) {
            var s = get(id), m = s && s.el && (s.el.querySelector('[data-id="' + msgId + '"]') || document.getElementById(msgId));
            var t = m && m.querySelector('.e-text');
            if (t) t.innerHTML = body || '';
        },
        scrollToMessage: function (o) {
            var m = document.getElementById(pick(o, 'messageId'));
            if (!m) return;
            m.scrollIntoView({ block: 'center', behavior: 'smooth' });
            m.classList.add('e-highlight');
            setTimeout(function () { m.classList.remove('e-highlight'); }, 1500);
        },
        applyPreviewScale: function (id) {
            var s = get(id), m = s && s.el && s.el.querySelector('.e-preview-overlay img, .e-preview-overlay video');
            if (m) { m.style.maxWidth = '100%'; m.style.maxHeight = '80vh'; m.style.objectFit = 'contain'; }
        },
        destroy: destroy
    };

    function promptTop(s) {
        var w = s.scroller, ps = s.el ? s.el.querySelectorAll('.e-prompt-container') : [];
        var p = ps[ps.length - 1];
        if (!w || !p || !hasScroll(w)) return 0;
        w.scrollTop = p.offsetTop - w.offsetTop;
        return Math.max(0, w.clientHeight - p.offsetHeight);
    }
    function preCopy(s, on) {
        if (!s || !s.el) return;
        [].forEach.call(s.el.querySelectorAll('.e-output pre'), function (pre) {
            var b = pre.querySelector('.e-code-copy');
            if (!on) { if (b) b.remove(); return; }
            if (b) return;
            b = document.createElement('button');
            b.className = 'e-code-copy e-icons e-assist-copy'; b.type = 'button'; b.title = 'Copy';
            b.onclick = function () { var c = pre.querySelector('code') || pre; copy(c.innerText.replace(b.innerText, '')); };
            pre.appendChild(b);
        });
    }
    function sendIcon(id) {
        var s = get(id);
        if (!s || !s.el) return;
        var f = s.el.querySelector('.e-footer-template'), i = f && f.querySelector('textarea, input, [contenteditable=true]');
        var has = !!i && ((i.value !== undefined ? i.value : i.innerText) || '').trim().length > 0;
        [].forEach.call(f ? f.querySelectorAll('[class*="-send"]') : [], function (b) { b.classList.toggle('enabled', has); b.classList.toggle('disabled', !has); });
    }

    sf.AIAssistView = {
        initialize: function (o) {
            var s = start(o, 'assist', '.e-view-container'), w = s.scroller;
            if (w) {
                s.onScroll = function () { if (s.toBottomBtn) call(s, 'UpdateScrollButton', atBottom(w)); };
                w.addEventListener('scroll', s.onScroll);
            }
        },
        checkIsScrollable: function (id) { var s = get(id); return !!s && hasScroll(s.scroller) && !atBottom(s.scroller); },
        propertyChangeHandler: function (o) { var s = get(o), v = pick(o, 'enableScrollToBottom'); if (s && v !== undefined) s.toBottomBtn = !!v; },
        updateScrollPosition: function (id) { var s = get(id); if (s) toBottom(s.scroller, true); },
        updateTextArea: function (o) { var s = get(o); return !!s && resize(s, pick(o, 'toRefresh')); },
        updateFooterValue: footerValue,
        emptyFooterValue: empty,
        toggleCustomSendIcon: sendIcon,
        renderPromptAtTheTop: function (id) { var s = get(id); return s ? promptTop(s) : 0; },
        bindTextAreaEvent: function (id) { var s = get(id); if (s) setTimeout(function () { bindArea(s); }, 0); },
        unBindTextAreaEvent: function (id) { var s = get(id); if (s) unbindArea(s); },
        copyHandler: copy,
        bindPreTagCopy: function (id) { preCopy(get(id), true); },
        unBindPreTagCopy: function (id) { preCopy(get(id), false); },
        speakText: function (o) {
            var s = get(o);
            if (!window.speechSynthesis || !window.SpeechSynthesisUtterance) { call(s, 'OnSpeechEnded'); return; }
            var d = document.createElement('div'); d.innerHTML = pick(o, 'text') || '';
            var u = new SpeechSynthesisUtterance(d.innerText || d.textContent || '');
            u.lang = pick(o, 'local') || 'en-US'; u.pitch = pick(o, 'pitch') || 1; u.rate = pick(o, 'rate') || 1; u.volume = pick(o, 'vol') == null ? 1 : pick(o, 'vol');
            var vn = pick(o, 'voice'), vs = vn ? speechSynthesis.getVoices().filter(function (x) { return x.name === vn; }) : [];
            if (vs.length) u.voice = vs[0];
            u.onend = function () { call(s, 'OnSpeechEnded'); };
            speechSynthesis.speak(u);
        },
        stopSpeech: function () { if (window.speechSynthesis) speechSynthesis.cancel(); },
        destroy: destroy
    };

    function place(s) {
        var p = s.popup || {}, el = s.el;
        if (!el) return;
        el.style.position = 'absolute';
        el.style.width = typeof pick(p, 'popupWidth') === 'number' ? pick(p, 'popupWidth') + 'px' : (pick(p, 'popupWidth') || '400px');
        if (pick(p, 'popupHeight') && pick(p, 'popupHeight') !== 'auto') el.style.maxHeight = pick(p, 'popupHeight');
        el.style.zIndex = pick(p, 'zIndex') || 1000;
        el.dir = pick(p, 'enableRtl') ? 'rtl' : '';
    }
    function closeInline(s) {
        if (!s || !s.el || s.el.style.display === 'none') return;
        s.el.style.display = 'none';
        if (s.onDoc) { document.removeEventListener('mousedown', s.onDoc, true); s.onDoc = null; }
        call(s, 'OnPopupCloseAsync');
    }

    sf.InlineAIAssist = {
        initialize: function (o) {
            var s = start(o, 'inline');
            s.popup = pick(o, 'popupArgs');
            place(s);
        },
        updatePopupProperties: function (id, p) { var s = get(id); if (s) { s.popup = p; place(s); } },
        bindMentionKeyHandler: function (id) {
            var s = get(id), t = s && area(s);
            if (!t) return;
            t.addEventListener('keydown', function (e) { if (e.key === 'Escape' && !mentionOpen(s)) closeInline(s); });
        },
        showPopup: function (id, relateTo, x, y) {
            var s = get(id);
            if (!s || !s.el) return;
            var el = s.el, rel = relateTo ? document.querySelector(relateTo) : null, r = rel ? rel.getBoundingClientRect() : null;
            place(s);
            el.style.display = 'block';
            el.style.left = ((x || y) || !r ? (x || 0) : r.left) + window.scrollX + 'px';
            el.style.top = ((x || y) || !r ? (y || 0) : r.bottom + 4) + window.scrollY + 'px';
            if (!s.onDoc) {
                s.onDoc = function (e) {
                    var t = e.target;
                    if (el.contains(t) || (rel && rel.contains(t)) || (t.closest && t.closest('[id$="_popup"], .e-popup'))) return;
                    closeInline(s);
                };
                setTimeout(function () { document.addEventListener('mousedown', s.onDoc, true); }, 0);
            }
            caretEnd(area(s));
            call(s, 'OnPopupOpenAsync');
        },
        hidePopup: function (id) { closeInline(get(id)); },
        setTextAreaFocus: function (id) { var s = get(id); if (s) caretEnd(area(s)); },
        positionMentionPopup: function (id, popupId) {
            var s = get(id), p = document.getElementById(popupId), t = s && area(s);
            if (!p || !t) return;
            var r = t.getBoundingClientRect();
            p.style.position = 'fixed'; p.style.left = r.left + 'px'; p.style.top = r.bottom + 4 + 'px';
            p.style.zIndex = ((s.popup && pick(s.popup, 'zIndex')) || 1000) + 1;
        },
        updateTextArea: function (o) { var s = get(o); return !!s && resize(s, pick(o, 'toRefresh')); },
        updateFooterValue: footerValue,
        emptyFooterValue: empty,
        toggleCustomSendIcon: sendIcon,
        destroy: destroy
    };
})();
