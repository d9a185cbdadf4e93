/*
 * Shows a full-screen update prompt driven by the state of an injected update service, and reads
 * that state again on every render. A required update gets a non-dismissable alert dialog with
 * update and retry buttons. A recommended update gets a dialog with update and snooze buttons. A
 * first check that hasn't finished gets a static checking overlay, and any other state renders
 * nothing. After the first render the component asks the service to check, then listens to
 * StateChanged to re-render and to move focus when the status changes; Dispose unhooks that
 * handler and cancels pending service calls through one shared token source.
 */
#nullable enable

using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using PRITENIX.AppUpdates;

namespace tech.pritenix.portal.Components.Shared
{
    /// <summary>
    /// Implementing IDisposable lets the renderer's disposal unhook the StateChanged handler and
    /// cancel service calls still in flight.
    /// </summary>
    public class MobileAppUpdateGate : ComponentBase, IDisposable
    {

        /// <summary>
        /// Added as a bare attribute to each element built in code, and also written by hand into
        /// every literal markup string, so the two places must always match.
        /// </summary>
        private const string Scope = "b-bxoembs67z";

        [Inject]
        private IMobileAppUpdateService UpdateService { get; set; } = null!;

        /// <summary>
        /// One token covers the component's whole life and is passed to every service call. Dispose
        /// cancels it, and the handlers' filtered catch blocks then end those calls without showing
        /// an error.
        /// </summary>
        private readonly CancellationTokenSource _lifetime = new();
        /// <summary>
        /// The Guid suffixes make these ids unique per instance, so aria-labelledby and
        /// aria-describedby point at this gate's own heading and description.
        /// </summary>
        private readonly string _titleId = $"mobile-update-title-{Guid.NewGuid():N}";
        private readonly string _descriptionId = $"mobile-update-description-{Guid.NewGuid():N}";

        /// <summary>
        /// Captured from whichever gate div rendered last. It stays default while no gate is shown,
        /// which is why focus is only requested for visible statuses.
        /// </summary>
        private ElementReference _gateElement;
        /// <summary>
        /// The last status seen by OnStateChanged. Only a real change of status clears the local
        /// error and requests focus; repeated events with the same status just re-render.
        /// </summary>
        private MobileAppUpdateStatus _observedStatus;
        /// <summary>
        /// Error text set by this component's own handlers; ErrorMessage shows it in preference to
        /// the service's error.
        /// </summary>
        private string? _localError;
        /// <summary>
        /// Set when a gate becomes visible and consumed by the next OnAfterRenderAsync, so focus
        /// moves once each time a gate appears rather than on every render.
        /// </summary>
        private bool _focusPrimaryAction;
        /// <summary>
        /// Busy flags for the two user actions. Together with the service's IsChecking they make up
        /// IsBusy, which disables the buttons and makes the handlers return early.
        /// </summary>
        private bool _isOpeningStore;
        private bool _isSnoozing;
        private bool _disposed;

        /// <summary>
        /// Read from the service on every access; nothing is cached here.
        /// </summary>
        private MobileAppUpdateState State => UpdateService.State;

        private bool IsBusy => State.IsChecking || _isOpeningStore || _isSnoozing;

        /// <summary>
        /// Blank local text counts as absent. For example, local null with a service error
        /// "Timeout" shows "Timeout", while any non-blank local text is shown instead of the
        /// service error.
        /// </summary>
        private string? ErrorMessage => string.IsNullOrWhiteSpace(_localError) ? State.ErrorMessage : _localError;

        /// <summary>
        /// Falls back to the built-in text when the service message is null, empty or whitespace;
        /// the null-forgiving operator is only reached after that check.
        /// </summary>
        private string RequiredMessage => string.IsNullOrWhiteSpace(State.Message)
            ? "Tato verze aplikace už není podporovaná. Pro bezpečné a správné fungování je potřeba nainstalovat novou verzi."
            : State.Message!;

        private string RecommendedMessage => string.IsNullOrWhiteSpace(State.Message)
            ? "Doporučujeme nainstalovat nejnovější verzi aplikace. Aktualizaci můžete nyní odložit."
            : State.Message!;

        /// <summary>
        /// Branch order matters: Status is tested before HasCompletedCheck, so a Required or
        /// Recommended status shows its gate even while the check flag is still false. Nothing
        /// renders when the service is unsupported, or when the check has finished with any other
        /// status.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!UpdateService.IsSupported)
            {
                return;
            }

            if (State.Status == MobileAppUpdateStatus.Required)
            {
                BuildRequiredGate(builder);
            }
            else if (State.Status == MobileAppUpdateStatus.Recommended)
            {
                BuildRecommendedGate(builder);
            }
            else if (!State.HasCompletedCheck)
            {
                // Sequence 159 lies outside the ranges used by the two gates (0–86 and 87–158), so
                // the renderer's diff never matches this static overlay against a gate frame.
                builder.AddMarkupContent(159, "<div class=\"mobile-update-gate mobile-update-gate--required mobile-update-gate--checking\" role=\"status\" aria-live=\"polite\" aria-busy=\"true\" b-bxoembs67z><section class=\"mobile-update-card\" b-bxoembs67z><div class=\"mobile-update-card__hero\" aria-hidden=\"true\" b-bxoembs67z><span class=\"mobile-update-card__hero-ring\" b-bxoembs67z><i class=\"fas fa-sync-alt is-spinning\" b-bxoembs67z></i></span></div>\n\n            <div class=\"mobile-update-card__content\" b-bxoembs67z><p class=\"mobile-update-card__eyebrow\" b-bxoembs67z>Kontrola verze</p>\n                <h1 b-bxoembs67z>Ověřuji aktualizace…</h1>\n                <p class=\"mobile-update-card__description\" b-bxoembs67z>\n                    Kontrola potrvá jen okamžik.\n                </p></div></section></div>");
            }
        }

        /// <summary>
        /// Builds the required gate from sequences 0 to 86. The user can only open the store or
        /// re-run the check. Sequence numbers must stay fixed per call site, so new elements need
        /// fresh numbers that don't collide with the ranges handed to the helpers below.
        /// </summary>
        private void BuildRequiredGate(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mobile-update-gate mobile-update-gate--required");
            builder.AddAttribute(2, "role", "alertdialog");
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "aria-modal", "true");
            builder.AddAttribute(5, "aria-labelledby", _titleId);
            builder.AddAttribute(6, "aria-describedby", _descriptionId);
            builder.AddAttribute(7, "aria-busy", IsBusy);
            builder.AddAttribute(8, Scope);
            // Keys the gate root by the status it shows. The reference to the element is captured
            // right after, so _gateElement points at the gate for the current status.
            builder.SetKey(State.Status);
            builder.AddElementReferenceCapture(9, element => _gateElement = element);

            builder.OpenElement(10, "section");
            builder.AddAttribute(11, "class", "mobile-update-card");
            builder.AddAttribute(12, Scope);
            builder.AddMarkupContent(13, "<div class=\"mobile-update-card__hero\" aria-hidden=\"true\" b-bxoembs67z><span class=\"mobile-update-card__hero-ring\" b-bxoembs67z><i class=\"fas fa-arrow-up\" b-bxoembs67z></i></span></div>\n\n            ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "mobile-update-card__content");
            builder.AddAttribute(16, Scope);
            builder.AddMarkupContent(17, "<p class=\"mobile-update-card__eyebrow\" b-bxoembs67z>Aktualizace aplikace</p>\n                ");

            builder.OpenElement(18, "h1");
            builder.AddAttribute(19, "id", _titleId);
            builder.AddAttribute(20, Scope);
            builder.AddMarkupContent(21, "Je nutná aktualizace");
            builder.CloseElement();
            builder.AddMarkupContent(22, "\n                ");

            builder.OpenElement(23, "p");
            builder.AddAttribute(24, "id", _descriptionId);
            builder.AddAttribute(25, "class", "mobile-update-card__description");
            builder.AddAttribute(26, Scope);
            // AddContent writes the message as encoded text, so a service message shows as plain
            // text, not markup.
            builder.AddContent(27, RequiredMessage);
            builder.CloseElement();
            builder.AddMarkupContent(28, "\n\n                ");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "mobile-update-versions");
            builder.AddAttribute(31, "aria-label", "Informace o verzi aplikace");
            builder.AddAttribute(32, Scope);

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "mobile-update-version");
            builder.AddAttribute(35, Scope);
            builder.AddMarkupContent(36, "<span b-bxoembs67z>Vaše verze</span>\n                        ");
            builder.OpenElement(37, "strong");
            builder.AddAttribute(38, Scope);
            // A missing version shows the fallback text from VersionOrUnknown rather than an empty
            // strong element.
            builder.AddContent(39, VersionOrUnknown(State.InstalledVersion));
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(40, "\n                    <i class=\"fas fa-chevron-right\" aria-hidden=\"true\" b-bxoembs67z></i>\n                    ");

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "mobile-update-version mobile-update-version--new");
            builder.AddAttribute(43, Scope);
            builder.AddMarkupContent(44, "<span b-bxoembs67z>Nová verze</span>\n                        ");
            builder.OpenElement(45, "strong");
            builder.AddAttribute(46, Scope);
            builder.AddContent(47, VersionOrUnknown(State.LatestVersion));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // BuildError uses sequence up to sequence + 7, here 48 to 55, so the next literal
            // continues at 56. Changing how many frames the helper adds means renumbering here.
            BuildError(builder, 48);

            builder.AddMarkupContent(56, "<p class=\"mobile-update-card__hint\" b-bxoembs67z><i class=\"fas fa-shield-alt\" aria-hidden=\"true\" b-bxoembs67z></i>\n                    <span b-bxoembs67z>Po aktualizaci se vraťte do aplikace. Dostupnost nové verze znovu ověříme.</span></p>");
            builder.CloseElement();
            builder.AddMarkupContent(57, "\n\n            ");

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "mobile-update-actions");
            builder.AddAttribute(60, Scope);

            builder.OpenElement(61, "button");
            builder.AddAttribute(62, "type", "button");
            builder.AddAttribute(63, "class", "mobile-update-button mobile-update-button--primary");
            builder.AddAttribute(64, "disabled", IsBusy);
            builder.AddAttribute(65, "aria-describedby", _descriptionId);
            // The callback's receiver is this component, so it re-renders after the handler
            // completes, on top of the handler's own StateHasChanged call.
            builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenStoreAsync));
            builder.AddAttribute(67, Scope);
            // BuildPrimaryContent takes 68 to 71, hence 72 next.
            BuildPrimaryContent(builder, 68);
            builder.CloseElement();
            builder.AddMarkupContent(72, "\n\n                ");

            builder.OpenElement(73, "button");
            builder.AddAttribute(74, "type", "button");
            builder.AddAttribute(75, "class", "mobile-update-button mobile-update-button--secondary");
            // Disabled whenever IsBusy. RetryAsync itself only skips when a check is already
            // running.
            builder.AddAttribute(76, "disabled", IsBusy);
            builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RetryAsync));
            builder.AddAttribute(78, Scope);
            builder.OpenElement(79, "i");
            // When no check is running, the null adds nothing, leaving "fas fa-sync-alt " with a
            // trailing space.
            builder.AddAttribute(80, "class", "fas fa-sync-alt " + (State.IsChecking ? "is-spinning" : null));
            builder.AddAttribute(81, "aria-hidden", "true");
            builder.AddAttribute(82, Scope);
            builder.CloseElement();
            builder.AddMarkupContent(83, "\n                    ");
            builder.OpenElement(84, "span");
            builder.AddAttribute(85, Scope);
            builder.AddContent(86, State.IsChecking ? "Ověřuji verzi…" : "Zkusit znovu");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the dismissable recommended gate from sequences 87 to 158. It has the same layout
        /// as the required gate, but with an h2 title, a one-line version summary and a snooze
        /// button in place of retry.
        /// </summary>
        private void BuildRecommendedGate(RenderTreeBuilder builder)
        {
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "mobile-update-gate mobile-update-gate--recommended");
            builder.AddAttribute(89, "role", "dialog");
            builder.AddAttribute(90, "tabindex", "-1");
            builder.AddAttribute(91, "aria-modal", "true");
            builder.AddAttribute(92, "aria-labelledby", _titleId);
            builder.AddAttribute(93, "aria-describedby", _descriptionId);
            builder.AddAttribute(94, "aria-busy", IsBusy);
            builder.AddAttribute(95, Scope);
            builder.SetKey(State.Status);
            builder.AddElementReferenceCapture(96, element => _gateElement = element);

            builder.OpenElement(97, "section");
            builder.AddAttribute(98, "class", "mobile-update-card");
            builder.AddAttribute(99, Scope);
            builder.AddMarkupContent(100, "<div class=\"mobile-update-card__recommended-icon\" aria-hidden=\"true\" b-bxoembs67z><i class=\"fas fa-arrow-up\" b-bxoembs67z></i></div>\n\n            ");

            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "mobile-update-card__content");
            builder.AddAttribute(103, Scope);
            builder.AddMarkupContent(104, "<p class=\"mobile-update-card__eyebrow\" b-bxoembs67z>Nová verze</p>\n                ");

            builder.OpenElement(105, "h2");
            builder.AddAttribute(106, "id", _titleId);
            builder.AddAttribute(107, Scope);
            builder.AddMarkupContent(108, "Je dostupná aktualizace");
            builder.CloseElement();
            builder.AddMarkupContent(109, "\n                ");

            builder.OpenElement(110, "p");
            builder.AddAttribute(111, "id", _descriptionId);
            builder.AddAttribute(112, "class", "mobile-update-card__description");
            builder.AddAttribute(113, Scope);
            builder.AddContent(114, RecommendedMessage);
            builder.CloseElement();
            builder.AddMarkupContent(115, "\n\n                ");

            builder.OpenElement(116, "p");
            builder.AddAttribute(117, "class", "mobile-update-card__version-line");
            builder.AddAttribute(118, Scope);
            builder.OpenElement(119, "span");
            builder.AddAttribute(120, Scope);
            builder.AddContent(121, "Verze ");
            builder.AddContent(122, VersionOrUnknown(State.LatestVersion));
            builder.CloseElement();
            // The installed-version part appears only when the service reports one. Sequences 123
            // to 127 stay reserved for it even when it is skipped.
            if (!string.IsNullOrWhiteSpace(State.InstalledVersion))
            {
                builder.AddMarkupContent(123, "<span aria-hidden=\"true\" b-bxoembs67z>·</span>\n                        ");
                builder.OpenElement(124, "span");
                builder.AddAttribute(125, Scope);
                builder.AddMarkupContent(126, "Nyní ");
                builder.AddContent(127, State.InstalledVersion);
                builder.CloseElement();
            }
            builder.CloseElement();

            // The error block takes 128 to 135, so the next literal is 136.
            BuildError(builder, 128);

            builder.CloseElement();
            builder.AddMarkupContent(136, "\n\n            ");

            builder.OpenElement(137, "div");
            builder.AddAttribute(138, "class", "mobile-update-actions");
            builder.AddAttribute(139, Scope);

            builder.OpenElement(140, "button");
            builder.AddAttribute(141, "type", "button");
            builder.AddAttribute(142, "class", "mobile-update-button mobile-update-button--primary");
            builder.AddAttribute(143, "disabled", IsBusy);
            builder.AddAttribute(144, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenStoreAsync));
            builder.AddAttribute(145, Scope);
            // The primary content takes 146 to 149, hence 150 next.
            BuildPrimaryContent(builder, 146);
            builder.CloseElement();
            builder.AddMarkupContent(150, "\n\n                ");

            builder.OpenElement(151, "button");
            builder.AddAttribute(152, "type", "button");
            builder.AddAttribute(153, "class", "mobile-update-button mobile-update-button--quiet");
            builder.AddAttribute(154, "disabled", IsBusy);
            // After snoozing, the gate stays on screen as long as State.Status is still
            // Recommended; it only goes away through a later render with another status.
            builder.AddAttribute(155, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SnoozeAsync));
            builder.AddAttribute(156, Scope);
            builder.AddMarkupContent(157, "<i class=\"far fa-clock\" aria-hidden=\"true\" b-bxoembs67z></i>\n                    ");
            builder.AddMarkupContent(158, "<span b-bxoembs67z>Později</span>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The two branches use different offsets: sequence and +1 for the spinner, +2 and +3 for
        /// the idle icon. Toggling _isOpeningStore therefore swaps the frames outright, and each
        /// caller reserves four numbers, for example 68 to 71.
        /// </summary>
        private void BuildPrimaryContent(RenderTreeBuilder builder, int sequence)
        {
            if (_isOpeningStore)
            {
                builder.AddMarkupContent(sequence, "<span class=\"mobile-update-spinner\" aria-hidden=\"true\" b-bxoembs67z></span>\n                        ");
                builder.AddMarkupContent(sequence + 1, "<span b-bxoembs67z>Otevírám obchod…</span>");
            }
            else
            {
                builder.AddMarkupContent(sequence + 2, "<i class=\"fas fa-download\" aria-hidden=\"true\" b-bxoembs67z></i>\n                        ");
                builder.AddMarkupContent(sequence + 3, "<span b-bxoembs67z>Aktualizovat</span>");
            }
        }

        /// <summary>
        /// Renders nothing when ErrorMessage is blank. Otherwise it renders an alert-role block
        /// using sequence to sequence + 7, for example 128 to 135 in the recommended gate.
        /// </summary>
        private void BuildError(RenderTreeBuilder builder, int sequence)
        {
            if (string.IsNullOrWhiteSpace(ErrorMessage))
            {
                return;
            }

            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "mobile-update-error");
            builder.AddAttribute(sequence + 2, "role", "alert");
            builder.AddAttribute(sequence + 3, Scope);
            builder.AddMarkupContent(sequence + 4, "<i class=\"fas fa-exclamation-triangle\" aria-hidden=\"true\" b-bxoembs67z></i>\n                        ");
            builder.OpenElement(sequence + 5, "span");
            builder.AddAttribute(sequence + 6, Scope);
            builder.AddContent(sequence + 7, ErrorMessage);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Seeds _observedStatus so a later event with the same status doesn't count as a change,
        /// and requests focus when a gate is already visible at start. The subscription here pairs
        /// with the unsubscription in Dispose.
        /// </summary>
        protected override void OnInitialized()
        {
            _observedStatus = State.Status;
            _focusPrimaryAction = IsVisibleStatus(State.Status);
            UpdateService.StateChanged += OnStateChanged;
        }

        /// <summary>
        /// Focus is handled before the initial check, so an already visible gate gets focus without
        /// waiting for the service. The check starts only on the first render, only when the
        /// service is supported, and with force false.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (_focusPrimaryAction)
            {
                // Cleared before the await, so a render that happens during focusing doesn't focus
                // again.
                _focusPrimaryAction = false;
                try
                {
                    // Focuses the gate div itself, which has tabindex -1, not a button;
                    // preventScroll keeps the page from jumping.
                    await _gateElement.FocusAsync(preventScroll: true);
                }
                catch (InvalidOperationException)
                {
                    // The overlay can unmount before a queued focus request executes.
                }
            }

            if (firstRender && UpdateService.IsSupported)
            {
                await CheckAsync(force: false);
            }
        }

        /// <summary>
        /// The service may raise this off the renderer's context, so the work goes through
        /// InvokeAsync. _disposed is checked again inside because disposal can happen between
        /// queueing the work and running it. The returned task is discarded, so nothing here waits
        /// on it.
        /// </summary>
        private void OnStateChanged(object? sender, EventArgs args)
        {
            if (_disposed)
            {
                return;
            }

            _ = InvokeAsync(() =>
            {
                if (_disposed)
                {
                    return;
                }

                var status = State.Status;
                // For example, going from Recommended to Required clears the old dialog's local
                // error and requests focus for the new gate. Going to any status that isn't shown
                // clears the error without requesting focus.
                if (status != _observedStatus)
                {
                    _observedStatus = status;
                    _localError = null;
                    _focusPrimaryAction = IsVisibleStatus(status);
                }

                // Renders on every event, even without a status change, so IsChecking and the
                // messages stay current.
                StateHasChanged();
            });
        }

        /// <summary>
        /// The IsBusy guard stops a second tap arriving before the disabled attribute has rendered.
        /// Cancellation from the component's own token is silent; any other failure, including
        /// cancellation from another token, becomes a local error. The finally block clears the
        /// busy flag on every path, including the early return.
        /// </summary>
        private async Task OpenStoreAsync()
        {
            if (IsBusy)
            {
                return;
            }

            _localError = null;
            _isOpeningStore = true;

            try
            {
                await UpdateService.OpenStoreAsync(_lifetime.Token);
            }
            catch (OperationCanceledException) when (_lifetime.IsCancellationRequested)
            {
                return;
            }
            catch
            {
                _localError = "Obchod s aplikacemi se nepodařilo otevřít. Zkontrolujte připojení a zkuste to znovu.";
            }
            finally
            {
                _isOpeningStore = false;
                if (!_disposed)
                {
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Retry always forces a check, unlike the first-render call, which passes force false.
        /// </summary>
        private Task RetryAsync()
            => CheckAsync(force: true);

        /// <summary>
        /// A retry is skipped while the service is already checking, so a retry tap does not start a
        /// second concurrent check. The first check runs even so: the initial state already reads as
        /// checking, and the service coalesces a check in flight. The component re-renders itself
        /// only on failure; success shows through StateChanged.
        /// </summary>
        private async Task CheckAsync(bool force)
        {
            // The disposed check keeps a call made after Dispose from reading the token of the
            // disposed source.
            if (_disposed || (force && State.IsChecking))
            {
                return;
            }

            // Clearing the old local error only shows on screen at the next render, which after a
            // successful check comes from StateChanged.
            _localError = null;

            try
            {
                await UpdateService.CheckAsync(force, _lifetime.Token);
            }
            catch (OperationCanceledException) when (_lifetime.IsCancellationRequested)
            {
                // The component lifetime ended; nothing else should happen.
            }
            catch
            {
                _localError = "Dostupnost aktualizace se teď nepodařilo ověřit. Zkontrolujte připojení a zkuste to znovu.";
                if (!_disposed)
                {
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as OpenStoreAsync: it is guarded by IsBusy, silent on the
        /// component's own cancellation, and sets a local error on any other failure. Its finally
        /// block clears the busy flag and requests a render while still mounted.
        /// </summary>
        private async Task SnoozeAsync()
        {
            if (IsBusy)
            {
                return;
            }

            _localError = null;
            _isSnoozing = true;

            try
            {
                await UpdateService.SnoozeRecommendedAsync(_lifetime.Token);
            }
            catch (OperationCanceledException) when (_lifetime.IsCancellationRequested)
            {
                return;
            }
            catch
            {
                _localError = "Připomenutí se nepodařilo odložit. Zkuste to prosím znovu.";
            }
            finally
            {
                _isSnoozing = false;
                if (!_disposed)
                {
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Only these two statuses render a gate that can take focus; the checking overlay isn't
        /// counted.
        /// </summary>
        private static bool IsVisibleStatus(MobileAppUpdateStatus status)
            => status is MobileAppUpdateStatus.Required or MobileAppUpdateStatus.Recommended;

        /// <summary>
        /// For example, null, "" or "  " become "neuvedena", while "2.4.1" passes through
        /// unchanged.
        /// </summary>
        private static string VersionOrUnknown(string? version)
            => string.IsNullOrWhiteSpace(version) ? "neuvedena" : version;

        /// <summary>
        /// A second call returns at once. Setting _disposed first makes queued StateChanged work
        /// and the handlers' finally blocks skip rendering. Unsubscribing first means no new event
        /// work starts while the pending calls unwind.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            UpdateService.StateChanged -= OnStateChanged;
            // The source is cancelled before it is disposed, so awaited service calls see
            // cancellation and end through the filtered catches.
            _lifetime.Cancel();
            _lifetime.Dispose();
        }
    }
}
