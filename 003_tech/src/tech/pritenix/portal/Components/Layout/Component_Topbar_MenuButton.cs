using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Layout;

/// <summary>Tlačítko horní lišty s odznakem (košík: položky, chat: nepřečtené zprávy); klik naviguje na URL.</summary>
public class Component_Topbar_MenuButton : ComponentBase, IDisposable
{
	[Inject] private GlobalData _globalData { get; set; } = default!;
	[Inject] private IPage_ObjednavkaPoptavkaNabidka_State _orderState { get; set; } = default!;

	[Parameter] public object? ContentCacheKey { get; set; }
	[Parameter] public object? StateChangeKey { get; set; }
	[Parameter] public string LABEL { get; set; } = string.Empty;
	[Parameter] public string? URL { get; set; }
	[Parameter] public string IconCss { get; set; } = string.Empty;
	[Parameter] public string BaseCssClass { get; set; } = string.Empty;
	[Parameter] public string CssClass { get; set; } = string.Empty;
	[Parameter] public string TopDividerLineCss { get; set; } = string.Empty;
	[Parameter] public string BadgeCssClass { get; set; } = string.Empty;
	[Parameter] public bool Active { get; set; }
	[Parameter] public bool TopDividerLine { get; set; }
	[Parameter] public bool TopDividerLineVisible { get; set; }

	public bool ENABLED => true;
	public bool VISIBLE => true;
	public bool ACTIVE => Active;

	/// <summary>
	/// Public wrappers over the protected base members let code holding a Sender reference refresh
	/// the button.
	/// </summary>
	public new Task InvokeAsync(Action action) => base.InvokeAsync(action);
	public new void StateHasChanged() => base.StateHasChanged();

	// the cart badge follows the order state (the layout hands the button no parameter that changes with it)
	protected override void OnInitialized() => _orderState.PropertyChanged += OnOrderStateChanged;
	/// <summary>
	/// PropertyChanged may be raised outside the renderer's sync context, so the re-render goes
	/// through InvokeAsync.
	/// </summary>
	private void OnOrderStateChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => _ = InvokeAsync(StateHasChanged);
	/// <summary>
	/// Unsubscribing is required, or the state object keeps calling into this component after
	/// disposal.
	/// </summary>
	public void Dispose() => _orderState.PropertyChanged -= OnOrderStateChanged;

	/// <summary>
	/// URL is matched by exact string, slashes included. Any other URL shows no badge.
	/// </summary>
	private int Badge => URL == "/objednavka/" ? _orderState.OBJEDNAVKAPOPTAVKA_Count + _orderState.NABIDKA_CountNakup
		: URL == "zalvovik-chat/" ? _globalData.CHAT_UnreadMessageCount : 0;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// The divider is drawn only when both flags are set.
		if (TopDividerLine && TopDividerLineVisible)
			builder.AddMarkupContent(0, $"<span class=\"{TopDividerLineCss}\" aria-hidden=\"true\"></span>");
		// Sequence numbers are fixed per source position, as render diffing expects. Keep them
		// unique and unchanged when editing, including the 0 used in the divider branch.
		builder.OpenElement(1, "button");
		builder.AddAttribute(2, "type", "button");
		builder.AddAttribute(3, "class", $"e-btn e-link {BaseCssClass} {CssClass}{(Active ? " is-active" : "")}");
		// A null URL makes the click a no-op.
		builder.AddAttribute(4, "onclick", EventCallback.Factory.Create(this, () => { if (URL != null) _globalData.NavigateToUrl(URL); }));
		builder.AddMarkupContent(5, $"<span class=\"topnav-item-icon\" aria-hidden=\"true\"><i class=\"{IconCss}\"></i></span>");
		builder.OpenElement(6, "span");
		builder.AddAttribute(7, "class", "topnav-item-label");
		builder.AddContent(8, LABEL);
		builder.CloseElement();
		// A count of zero or less renders no badge span.
		if (Badge > 0)
		{
			builder.OpenElement(9, "span");
			builder.AddAttribute(10, "class", BadgeCssClass);
			builder.AddContent(11, Badge);
			builder.CloseElement();
		}
		builder.CloseElement();
	}
}

/// <summary>Oznámení o změně tlačítka horní lišty.</summary>
public class TopbarButtonChangeEventArgs : EventArgs
{
	public bool Finished { get; set; }
	public bool NotifyPC { get; set; }
	public bool NotifyContentChange { get; set; }
	public Component_Topbar_MenuButton? Sender { get; set; }
}
