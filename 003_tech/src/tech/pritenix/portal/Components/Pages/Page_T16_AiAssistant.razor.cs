/*
 * A Blazor page at /ai-poradna that builds a document-answering chat UI by hand, shown only to
 * users who pass the power_user_or_admin visibility check. Component state (message list, draft
 * question, busy and error flags) drives every render helper, and event handlers change that
 * state, after which Blazor re-renders. SendAsync sends the trimmed question and up to eight
 * earlier non-welcome messages through SignalRService under a 125-second token, then appends the
 * answer with deduplicated sources. Each request owns its CancellationTokenSource, and comparing
 * it with CurrentRequest drops results from requests that were replaced or reset. Changes set
 * ScrollPending, and OnAfterRenderAsync then imports a JS module and scrolls the message list.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.AI.Models;

namespace tech.pritenix.portal.Components.Pages;

[Route("/ai-poradna")]
public class Page_T16_AiAssistant : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Added as the first message by AddWelcomeMessage with IsWelcome set, so SendAsync leaves it
    /// out of the history it sends.
    /// </summary>
    private const string WelcomeText =
        "Dobrý den, jsem AI poradna WELROVEL. Zeptejte se na použití, dávkování, bezpečnostní pokyny nebo registraci produktů. Odpověď vyhledám v dostupných dokumentech WELROVEL.";

    [Inject]
    private IJSRuntime JS { get; set; } = default!;

    [Inject]
    private SignalRService SignalRService { get; set; } = default!;

    [Inject]
    private GlobalData _globalData { get; set; } = default!;

    /// <summary>
    /// Checked on every render; when false, BuildRenderTree emits nothing, although OnInitialized
    /// has still added the welcome message.
    /// </summary>
    private bool CanAccessAiAssistant =>
        _globalData.IsVisibleForThisUser(TargetAudience.power_user_or_admin);

    /// <summary>
    /// Ordered chat log rendered top to bottom; SendAsync appends to it, StartNewConversation
    /// clears it, and AddWelcomeMessage seeds it.
    /// </summary>
    private readonly List<AiMessage> Messages = new();
    private string Question { get; set; } = string.Empty;
    private string ErrorMessage { get; set; } = string.Empty;
    private bool IsBusy { get; set; }
    /// <summary>
    /// Set whenever the message area changes; OnAfterRenderAsync consumes it, resetting it and
    /// scrolling once.
    /// </summary>
    private bool ScrollPending { get; set; }
    /// <summary>
    /// Token source of the request in flight. SendAsync compares its identity after awaiting to
    /// decide whether a finished call is still current.
    /// </summary>
    private CancellationTokenSource? CurrentRequest;
    /// <summary>
    /// Imported on the first scroll and reused afterwards; released in DisposeAsync.
    /// </summary>
    private IJSObjectReference? AiJs;
    /// <summary>
    /// Captured by RenderMessages on each render and passed to the scrollToBottom call.
    /// </summary>
    private ElementReference MessagesHost;

    /// <summary>
    /// Each entry becomes a button in RenderAside that fills Question and sends it immediately.
    /// </summary>
    private static readonly string[] Suggestions =
    [
        "Jaké je doporučené dávkování přípravku?",
        "Pro které plodiny je přípravek určen?",
        "Jaké ochranné prostředky uvádí etiketa?",
        "Jsou v dokumentech uvedené ochranné lhůty?"
    ];

    /// <summary>
    /// Each helper uses its own sequence range: header 10–19, layout 30–34, messages 40–68, error
    /// 80–90, composer 100–133, aside 150–166. New frames must stay inside their range.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Unauthorised users get an empty render; there is no message or redirect.
        if (!CanAccessAiAssistant)
        {
            return;
        }

        builder.OpenComponent<PageTitle>(0);
        // ChildContent is a RenderFragment whose sequence 2 belongs to the fragment's own builder,
        // not this one.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(2, "AI poradna – WELROVEL")));
        builder.CloseComponent();

        builder.OpenElement(3, "main");
        builder.AddAttribute(4, "class", "welrovel-ai-page");
        RenderHeader(builder);

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "welrovel-ai-layout");

        builder.OpenElement(32, "section");
        builder.AddAttribute(33, "class", "welrovel-ai-chat");
        builder.AddAttribute(34, "aria-label", "Konverzace s AI poradnou");
        // The order inside the chat section is fixed: message list, then the error banner, then
        // the composer.
        RenderMessages(builder);
        RenderError(builder);
        RenderComposer(builder);
        builder.CloseElement();

        RenderAside(builder);
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "header");
        builder.AddAttribute(11, "class", "welrovel-ai-hero");
        builder.AddMarkupContent(12,
            "<div class=\"welrovel-ai-hero__mark\" aria-hidden=\"true\"><i class=\"fas fa-robot\"></i></div>");
        builder.AddMarkupContent(13,
            "<div class=\"welrovel-ai-hero__copy\"><span class=\"welrovel-ai-eyebrow\">WELROVEL AI</span>" +
            "<h1>AI poradna nad dokumenty</h1>" +
            "<p>Odpovědi hledá ve společné sadě etiket, registračních dokumentů a odborných materiálů WELROVEL.</p></div>");

        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "class", "welrovel-ai-secondary");
        builder.AddAttribute(16, "type", "button");
        // Bound to IsBusy, so this button cannot reset the chat while an answer is pending.
        builder.AddAttribute(17, "disabled", IsBusy);
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartNewConversation));
        builder.AddMarkupContent(19, "<i class=\"fas fa-plus\" aria-hidden=\"true\"></i> Nová konverzace");
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderMessages(RenderTreeBuilder builder)
    {
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "welrovel-ai-messages");
        builder.AddAttribute(42, "aria-live", "polite");
        builder.AddAttribute(43, "aria-busy", IsBusy);
        builder.AddElementReferenceCapture(44, element => MessagesHost = element);

        foreach (var message in Messages)
        {
            builder.OpenElement(45, "article");
            builder.AddAttribute(46, "class",
                "welrovel-ai-message " + (message.IsUser ? "welrovel-ai-message--user" : "welrovel-ai-message--assistant"));

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "welrovel-ai-message__avatar");
            builder.AddAttribute(49, "aria-hidden", "true");
            if (message.IsUser)
            {
                builder.AddMarkupContent(50, "<i class=\"fas fa-user\"></i>");
            }
            else
            {
                builder.AddMarkupContent(51, "<i class=\"fas fa-robot\"></i>");
            }
            builder.CloseElement();

            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "welrovel-ai-message__body");

            builder.OpenElement(54, "span");
            builder.AddAttribute(55, "class", "welrovel-ai-message__author");
            builder.AddContent(56, message.IsUser ? "Váš dotaz" : "AI poradna");
            builder.CloseElement();

            builder.OpenElement(57, "p");
            // AddContent writes the answer as text, so any markup in the service reply is shown
            // literally.
            builder.AddContent(58, message.Content);
            builder.CloseElement();

            // Sources is never null, so only emptiness needs checking; welcome and user messages
            // have none.
            if (message.Sources.Count > 0)
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "welrovel-ai-sources");
                builder.AddAttribute(61, "aria-label", "Nalezené dokumenty");
                builder.AddMarkupContent(62, "<span class=\"welrovel-ai-sources__label\">Nalezené dokumenty</span>");

                foreach (var source in message.Sources)
                {
                    builder.OpenElement(63, "span");
                    builder.AddAttribute(64, "class", "welrovel-ai-source");
                    // The full source name goes into the title as well, so a name shortened by
                    // styling can still be read on hover.
                    builder.AddAttribute(65, "title", source);
                    builder.AddMarkupContent(66, "<i class=\"far fa-file-pdf\" aria-hidden=\"true\"></i> ");
                    builder.AddContent(67, source);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        // The thinking indicator sits after the last message while a request runs, and it
        // disappears when IsBusy clears.
        if (IsBusy)
        {
            builder.AddMarkupContent(68,
                "<div class=\"welrovel-ai-thinking\" role=\"status\"><span></span><span></span><span></span>" +
                "<span class=\"welrovel-ai-thinking__text\">Hledám v dokumentech…</span></div>");
        }

        builder.CloseElement();
    }

    private void RenderError(RenderTreeBuilder builder)
    {
        // A whitespace-only ErrorMessage counts as no error, and no banner is rendered.
        if (string.IsNullOrWhiteSpace(ErrorMessage))
        {
            return;
        }

        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "welrovel-ai-error");
        builder.AddAttribute(82, "role", "alert");
        builder.AddMarkupContent(83, "<i class=\"fas fa-exclamation-circle\" aria-hidden=\"true\"></i>");

        builder.OpenElement(84, "span");
        builder.AddContent(85, ErrorMessage);
        builder.CloseElement();

        builder.OpenElement(86, "button");
        builder.AddAttribute(87, "type", "button");
        builder.AddAttribute(88, "aria-label", "Zavřít chybovou zprávu");
        builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearError));
        builder.AddMarkupContent(90, "×");
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderComposer(RenderTreeBuilder builder)
    {
        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "welrovel-ai-composer");
        builder.AddMarkupContent(102, "<label for=\"welrovel-ai-question\">Na co se chcete zeptat?</label>");

        builder.OpenElement(103, "div");
        builder.AddAttribute(104, "class", "welrovel-ai-composer__row");

        builder.OpenElement(105, "textarea");
        builder.AddAttribute(106, "id", "welrovel-ai-question");
        builder.AddAttribute(107, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnComposerKeyDown));
        // The browser limit matches the check in SendAsync, which still tests the trimmed length
        // in case the limit is bypassed.
        builder.AddAttribute(108, "maxlength", "2000");
        builder.AddAttribute(109, "rows", "3");
        builder.AddAttribute(110, "disabled", IsBusy);
        builder.AddAttribute(111, "placeholder", "Například: Jaké je doporučené použití přípravku?");
        builder.AddAttribute(112, "aria-describedby", "welrovel-ai-composer-help");
        // The value attribute, the oninput binder and SetUpdatesAttributeName together give
        // two-way binding on every keystroke. The character counter and the send button state
        // therefore update live.
        builder.AddAttribute(113, "value", BindConverter.FormatValue(Question));
        builder.AddAttribute(114, "oninput",
            EventCallback.Factory.CreateBinder(this, value => Question = value!, Question));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();

        builder.OpenElement(115, "button");
        builder.AddAttribute(116, "class", "welrovel-ai-send");
        builder.AddAttribute(117, "type", "button");
        // Disabled while busy or while the draft is blank, mirroring the first guard in SendAsync.
        builder.AddAttribute(118, "disabled", IsBusy || string.IsNullOrWhiteSpace(Question));
        builder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendAsync));
        builder.AddMarkupContent(120, "<i class=\"fas fa-paper-plane\" aria-hidden=\"true\"></i> ");
        builder.AddMarkupContent(121, "<span>Odeslat</span>");
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(122, "div");
        builder.AddAttribute(123, "class", "welrovel-ai-composer__meta");
        builder.AddAttribute(124, "id", "welrovel-ai-composer-help");
        builder.AddMarkupContent(125, "<span>Enter odešle · Shift+Enter vloží nový řádek</span>");
        builder.OpenElement(126, "span");
        // Counts the untrimmed draft, so leading and trailing spaces are included here.
        builder.AddContent(127, Question.Length);
        builder.AddContent(128, " / 2000");
        builder.CloseElement();
        builder.CloseElement();

        // Shown only during a request; it only triggers cancellation, and SendAsync handles the
        // aftermath.
        if (IsBusy)
        {
            builder.OpenElement(129, "button");
            builder.AddAttribute(130, "class", "welrovel-ai-cancel");
            builder.AddAttribute(131, "type", "button");
            builder.AddAttribute(132, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelRequest));
            builder.AddMarkupContent(133, "Zrušit dotaz");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderAside(RenderTreeBuilder builder)
    {
        builder.OpenElement(150, "aside");
        builder.AddAttribute(151, "class", "welrovel-ai-aside");
        builder.AddAttribute(152, "aria-label", "Nápověda k AI poradně");

        builder.OpenElement(153, "section");
        builder.AddAttribute(154, "class", "welrovel-ai-card");
        builder.AddMarkupContent(155, "<span class=\"welrovel-ai-eyebrow\">Jak se ptát</span>");
        builder.AddMarkupContent(156, "<h2>Zkuste konkrétní dotaz</h2>");

        builder.OpenElement(157, "div");
        builder.AddAttribute(158, "class", "welrovel-ai-suggestions");

        foreach (var suggestion in Suggestions)
        {
            builder.OpenElement(159, "button");
            builder.AddAttribute(160, "type", "button");
            builder.AddAttribute(161, "disabled", IsBusy);
            // Each iteration of foreach has its own suggestion variable, so every button sends its
            // own text.
            builder.AddAttribute(162, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => AskSuggestionAsync(suggestion)));
            builder.AddMarkupContent(163, "<i class=\"fas fa-arrow-right\" aria-hidden=\"true\"></i> ");
            builder.OpenElement(164, "span");
            builder.AddContent(165, suggestion);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(166,
            "<section class=\"welrovel-ai-card welrovel-ai-card--notice\">" +
            "<div class=\"welrovel-ai-card__icon\" aria-hidden=\"true\"><i class=\"fas fa-shield-alt\"></i></div>" +
            "<div><h2>Důležité</h2>" +
            "<p>Odpověď vychází z dokumentů dostupných na serveru. U bezpečnostních, registračních a právně závazných údajů vždy ověřte aktuální originální dokument.</p></div></section>");

        builder.CloseElement();
    }

    /// <summary>
    /// Runs once per component instance, so the greeting is the first entry.
    /// </summary>
    protected override void OnInitialized()
    {
        AddWelcomeMessage();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs after every render but acts only when a change asked for a scroll. The flag is
        // reset before awaiting, so one change yields one scroll.
        if (!ScrollPending)
        {
            return;
        }

        ScrollPending = false;

        try
        {
            // The module is imported on first use and cached; a failed import leaves AiJs null, so
            // the next scroll tries again.
            AiJs ??= await JS.InvokeAsync<IJSObjectReference>(
                "import",
                "/scripts/aiAssistant.js");
            // Failures reported as JSException are swallowed, leaving the list unscrolled but
            // usable.
            await AiJs.InvokeVoidAsync("scrollToBottom", MessagesHost);
        }
        catch (JSException)
        {
            // The chat remains usable even when the browser cannot animate scrolling.
        }
    }

    /// <summary>
    /// Shared by the send button, the Enter key and the suggestion buttons.
    /// </summary>
    private async Task SendAsync()
    {
        var safeQuestion = Question.Trim();
        // Re-entrancy guard: returns silently while a request runs or when the draft is empty
        // after trimming.
        if (IsBusy || safeQuestion.Length == 0)
        {
            return;
        }

        // Length is measured after trimming. For example, 2005 characters including 10 surrounding
        // spaces give 1995 and are accepted.
        if (safeQuestion.Length > 2000)
        {
            ErrorMessage = "Otázka může mít nejvýše 2 000 znaků.";
            return;
        }

        // History is taken before the new question is appended, so it holds only earlier turns;
        // the question travels separately. For example, with the welcome plus 10 exchanged
        // messages, the welcome is filtered out and the last 8 of the 10 are sent.
        var conversation = Messages
            .Where(message => !message.IsWelcome)
            .TakeLast(8)
            .Select(message => new WelrovelAiConversationTurn
            {
                Role = message.Role,
                Content = message.Content
            })
            .ToList();

        // The question is shown at once and stays in the log even if the call then fails.
        Messages.Add(new AiMessage("user", safeQuestion));
        Question = string.Empty;
        ErrorMessage = string.Empty;
        IsBusy = true;
        ScrollPending = true;

        // Any earlier source is cancelled and disposed before it is replaced.
        CurrentRequest?.Cancel();
        CurrentRequest?.Dispose();
        // The 125-second timeout and a user cancel both surface as OperationCanceledException and
        // give the same message.
        var request = new CancellationTokenSource(TimeSpan.FromSeconds(125));
        CurrentRequest = request;

        try
        {
            var response = await SignalRService.AskWelrovelAiAsync(
                safeQuestion,
                conversation,
                request.Token);

            // If StartNewConversation cleared CurrentRequest during the await, the reply is
            // dropped so it never lands in the new conversation.
            if (!ReferenceEquals(CurrentRequest, request))
            {
                return;
            }

            // Failure is a non-OK result, a null payload or a blank answer. The service message is
            // shown if present, otherwise a generic text.
            if (response.Result != ReturnValues.ResultEnum__OK_Error.OK ||
                response.OkObject == null ||
                string.IsNullOrWhiteSpace(response.OkObject.Answer))
            {
                ErrorMessage = string.IsNullOrWhiteSpace(response.Message)
                    ? "AI poradna nyní nemůže odpovědět. Zkuste to prosím znovu."
                    : response.Message;
                return;
            }

            // Null becomes empty, blanks are dropped, names are trimmed, and duplicates are
            // removed case-insensitively under the current culture. For example, ["a.pdf", " A.pdf
            // ", ""] becomes ["a.pdf"].
            var sources = (response.OkObject.Sources ?? [])
                .Where(static source => !string.IsNullOrWhiteSpace(source))
                .Select(static source => source.Trim())
                .Distinct(StringComparer.CurrentCultureIgnoreCase)
                .ToArray();

            Messages.Add(new AiMessage(
                "assistant",
                response.OkObject.Answer.Trim(),
                sources));
            ScrollPending = true;
        }
        catch (OperationCanceledException)
        {
            // A request abandoned by a reset ends silently, because only the current one reports
            // cancellation.
            if (ReferenceEquals(CurrentRequest, request))
            {
                ErrorMessage = "Dotaz byl zrušen nebo vypršel časový limit.";
            }
        }
        finally
        {
            // Only the current request clears the busy state and disposes its source; a replaced
            // one was already disposed by StartNewConversation.
            if (ReferenceEquals(CurrentRequest, request))
            {
                CurrentRequest = null;
                IsBusy = false;
                request.Dispose();
            }

            // Set on every path, so an answer, an error or a cancellation is scrolled into view.
            ScrollPending = true;
        }
    }

    private async Task AskSuggestionAsync(string suggestion)
    {
        // Overwrites any typed draft; if a request is running, SendAsync returns and the
        // suggestion stays in the box.
        Question = suggestion;
        await SendAsync();
    }

    private async Task OnComposerKeyDown(KeyboardEventArgs args)
    {
        // Plain Enter sends the question; Shift+Enter falls through, so the textarea keeps the
        // newline.
        if (args.Key == "Enter" && !args.ShiftKey)
        {
            await SendAsync();
        }
    }

    private void CancelRequest()
    {
        // Only signals the token; the message and cleanup come from the catch and finally blocks
        // in SendAsync.
        CurrentRequest?.Cancel();
    }

    /// <summary>
    /// Nulling CurrentRequest marks any pending SendAsync as stale, so its reply, error and cleanup
    /// are skipped.
    /// </summary>
    private void StartNewConversation()
    {
        CurrentRequest?.Cancel();
        CurrentRequest?.Dispose();
        CurrentRequest = null;

        Messages.Clear();
        AddWelcomeMessage();
        Question = string.Empty;
        ErrorMessage = string.Empty;
        IsBusy = false;
        ScrollPending = true;
    }

    private void AddWelcomeMessage()
    {
        Messages.Add(new AiMessage(
            "assistant",
            WelcomeText,
            IsWelcome: true));
    }

    private void ClearError()
    {
        ErrorMessage = string.Empty;
    }

    /// <summary>
    /// Cancels any pending request, then releases the JS module, ignoring the error raised when the
    /// circuit is already gone.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        CurrentRequest?.Cancel();
        CurrentRequest?.Dispose();

        if (AiJs != null)
        {
            try
            {
                await AiJs.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
                // The page already disconnected.
            }
        }
    }

    /// <summary>
    /// Immutable chat bubble exchanged with the portal view. The public service
    /// request deliberately accepts only role and content, never source metadata.
    /// </summary>
    /// <param name="Role">Message author: <c>user</c> or <c>assistant</c>.</param>
    /// <param name="Content">Plain-text message content displayed in the chat.</param>
    /// <param name="SourceItems">Document filenames returned with an assistant answer.</param>
    /// <param name="IsWelcome">Marks the local greeting, which is never sent to the service.</param>
    private sealed record AiMessage(
        string Role,
        string Content,
        IReadOnlyList<string>? SourceItems = null,
        bool IsWelcome = false)
    {
        /// <summary>True when the message belongs to the signed-in user's composer.</summary>
        public bool IsUser => string.Equals(Role, "user", StringComparison.OrdinalIgnoreCase);

        /// <summary>Normalised document list; never null, so rendering code is simple.</summary>
        public IReadOnlyList<string> Sources { get; } = SourceItems ?? [];
    }
}
