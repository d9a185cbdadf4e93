using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Service;
using Syncfusion.Blazor;
using tech.pritenix.portal;
using tech.pritenix.portal.Components.Pages;

namespace Program.Tests;

/// <summary>The chat page (COMPONENT_Chat with SfChatUI) and the AI assistant page, against the stand-in hub.</summary>
[Collection("App")]
public class ChatAndAiTests : BunitContext, IClassFixture<HubFixture>
{
	/// <summary>
	/// Thread the hub fixture already holds, with earlier messages ("stihnete dodání", "expedujeme
	/// v týdnu") that the tests below rely on.
	/// </summary>
	private const string OrderThread = "c1001-obj2025001";
	private readonly HubFixture _hub;

	public ChatAndAiTests(HubFixture hub)
	{
		_hub = hub;
		// Loose mode answers JS calls that have no setup with defaults, so only the chat calls
		// whose results matter are set up.
		JSInterop.Mode = JSRuntimeMode.Loose;
		JSInterop.Setup<int>("sfBlazor.ChatUI.initialize", _ => true).SetResult(600);
		Services.AddSyncfusionBlazor();
		Services.AddSingleton<ISyncfusionStringLocalizer, SyncfusionLocalizer>();
	}

	/// <summary>
	/// bUnit refuses new registrations once a service has been resolved, so call this once per
	/// test, before anything is rendered.
	/// </summary>
	private IRenderedComponent<T> RenderWith<T>(GlobalData gd, SignalRService sr) where T : IComponent
	{
		Services.AddSingleton(gd);
		Services.AddSingleton(sr);
		return Render<T>();
	}

	private static ChatMessage_DTO FromKarel(string thread, string text) =>
		new() { ThreadId = thread, ThreadName = "Objednávka OBJ2025001", SenderId = "OZ01", SenderName = "Karel Obchodník", Text = text };

	[Fact]
	public async Task A_message_sent_on_the_chat_page_reaches_the_hub_and_shows_in_the_thread()
	{
		// Jana drives the page and Karel's client reads what the hub stored, from the other side
		// of the thread.
		await using var jana = await HubClient.StartAsync(_hub.Url, code: "JANA");
		await using var karel = await HubClient.StartAsync(_hub.Url, code: "OZ01");
		jana.Gd.CHAT_State.CurrentChatId = OrderThread;
		var cut = RenderWith<COMPONENT_Chat>(jana.Gd, jana.Hub);
		var text = "Pošlete prosím i etiketu " + Guid.NewGuid();
		// The component reads the textarea through this call, so the text to send is supplied here
		// rather than typed.
		JSInterop.Setup<string>("sfBlazor.ChatUI.syncFooterNow", _ => true).SetResult(text);

		cut.WaitForElement(".e-chat-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" });

		// e-right groups hold the user's own messages.
		cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".e-message-group.e-right .e-text"), e => e.TextContent == text));
		var atHub = await karel.Hub.GetActiveChatsAsync("OZ01");
		// The activation code JANA logs in as user U2001, so the stored sender must be that user.
		Assert.Contains(atHub.OkObject.Single(t => t.ThreadId == OrderThread).Messages, m => m.Text == text && m.SenderId == "U2001" && m.SenderName == "Jana Nováková");
	}

	[Fact]
	public async Task A_pushed_message_for_the_open_thread_shows_and_is_read_one_for_another_thread_raises_the_unread_count()
	{
		await using var jana = await HubClient.StartAsync(_hub.Url, code: "JANA");
		await using var karel = await HubClient.StartAsync(_hub.Url, code: "OZ01");
		jana.Gd.CHAT_State.CurrentChatId = OrderThread;
		var cut = RenderWith<COMPONENT_Chat>(jana.Gd, jana.Hub);
		// Wait for the thread's history first, so the pushed message is not raced by the initial
		// load.
		cut.WaitForAssertion(() => Assert.Contains("stihnete dodání", cut.Markup));

		var here = "Expedujeme zítra " + Guid.NewGuid();
		await karel.Hub.SendChatMessageAsync(FromKarel(OrderThread, here));
		cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".e-message-group.e-left .e-text"), e => e.TextContent == here));
		// A message arriving in the open thread counts as read, so the unread count stays at 0.
		cut.WaitForAssertion(() => Assert.Equal(0, jana.Gd.CHAT_UnreadMessageCount));

		var there = "Nová akce na osiva " + Guid.NewGuid();
		// A message for another thread must raise the count and the badge without appearing in the
		// open thread.
		await karel.Hub.SendChatMessageAsync(FromKarel(C_local.GLOBAL_CHAT_ID, there));
		cut.WaitForAssertion(() =>
		{
			Assert.Equal(1, jana.Gd.CHAT_UnreadMessageCount);
			Assert.Contains("topnav-badge\">1<", cut.Find(".welrovel-chat__threads").InnerHtml);
		});
		Assert.DoesNotContain(there, cut.Markup);
	}

	[Fact]
	public async Task Only_ones_own_message_is_deleted_and_a_closed_thread_leaves_the_page_and_the_hubs_list()
	{
		await using var jana = await HubClient.StartAsync(_hub.Url, code: "JANA");
		await using var karel = await HubClient.StartAsync(_hub.Url, code: "OZ01");
		var own = "Omyl " + Guid.NewGuid();
		await jana.Hub.SendChatMessageAsync(new ChatMessage_DTO { ThreadId = OrderThread, ThreadName = "Objednávka OBJ2025001", SenderId = "U2001", SenderName = "Jana Nováková", Text = own });
		jana.Gd.CHAT_State.CurrentChatId = OrderThread;
		var cut = RenderWith<COMPONENT_Chat>(jana.Gd, jana.Hub);

		void Delete(string text)
		{
			// Hovering shows the message toolbar. Single fails if the text matches no message or
			// more than one.
			cut.WaitForAssertion(() => cut.FindAll(".e-message-item").Single(e => e.TextContent.Contains(text)).MouseOver());
			cut.Find(".e-chat-message-toolbar button").Click();
		}
		// Karel's message: deleting someone else's is refused with a note and the message stays.
		Delete("expedujeme v týdnu");
		cut.WaitForAssertion(() => Assert.Contains("Smazat lze jen vlastní zprávu.", cut.Markup));
		Delete(own);
		cut.WaitForAssertion(() => Assert.DoesNotContain(own, cut.Markup));
		Assert.Contains("expedujeme v týdnu", cut.Markup);
		Assert.DoesNotContain((await karel.Hub.GetActiveChatsAsync("OZ01")).OkObject.Single(t => t.ThreadId == OrderThread).Messages, m => m.Text == own);

		// The header button closes the thread. The page falls back to the global thread.
		cut.Find(".e-chat-header button").Click();
		cut.WaitForAssertion(() => Assert.DoesNotContain("Objednávka OBJ2025001", cut.Markup));
		Assert.Equal(C_local.GLOBAL_CHAT_ID, jana.Gd.CHAT_State.CurrentChatId);
		// Closing applies only to the closing user: Jana's list loses the thread, while Karel's
		// keeps it.
		Assert.DoesNotContain((await jana.Hub.GetActiveChatsAsync("U2001")).OkObject, t => t.ThreadId == OrderThread);
		Assert.Contains((await karel.Hub.GetActiveChatsAsync("OZ01")).OkObject, t => t.ThreadId == OrderThread);
		// Reopens the thread for the other tests that share this hub fixture.
		await jana.Hub.SetChatThreadClosedAsync(OrderThread, "U2001", false);
	}

	[Fact]
	public void Opening_the_chat_link_selects_its_thread_on_the_chat_page()
	{
		MauiProgramTests.InstallEssentials();
		var app = MauiProgram.CreateMauiApp().Services;
		_ = app.GetRequiredService<IApplication>();
		var gd = app.GetRequiredService<GlobalData>();
		Services.AddSingleton(gd);
		Services.AddSingleton(app.GetRequiredService<SignalRService>());
		var nav = Services.GetRequiredService<NavigationManager>();
		gd.SetNavigationManager(nav);
		gd.FULL_APP_READY_Keys_data = true;

		// threadName arrives percent-encoded. The thread list and header must show it decoded.
		Assert.True(App.TryHandleAppLink("zalvovik://chat?threadId=doc_obj_1001_501&threadName=Objedn%C3%A1vka%20501"));

		Assert.Equal("doc_obj_1001_501", gd.CHAT_State.CurrentChatId);
		Assert.EndsWith("/zalvovik-chat/", nav.Uri);
		var cut = Render<COMPONENT_Chat>();
		Assert.Equal("Objednávka 501", cut.Find(".welrovel-chat__threads .e-active").TextContent.Trim());
		Assert.Contains("Objednávka 501", cut.Find(".e-chat-header").TextContent);
	}

	[Fact]
	public async Task The_AI_page_sends_the_question_with_the_earlier_turns_and_shows_the_answer()
	{
		await using var karel = await HubClient.StartAsync(_hub.Url, code: "OZ01");
		var scroll = JSInterop.SetupModule("/scripts/aiAssistant.js");
		var cut = RenderWith<Page_T16_AiAssistant>(karel.Gd, karel.Hub);
		void Ask(string question)
		{
			cut.Find("#welrovel-ai-question").Input(question);
			cut.Find("#welrovel-ai-question").KeyDown(new KeyboardEventArgs { Key = "Enter" });
		}

		// A whitespace-only question sends nothing. The one message is the one the page shows from
		// the start.
		Ask("   ");
		Assert.Single(cut.FindAll(".welrovel-ai-message"));
		Ask("Jaké fungicidy máte?");
		// Paragraph 0 belongs to that first message, so 1 is the first answer.
		cut.WaitForAssertion(() => Assert.Contains("Fungisan Top", cut.FindAll(".welrovel-ai-message--assistant p")[1].TextContent));
		Ask("Kolik to stojí?");

		// 5 = the first message + 2 questions + 2 answers.
		cut.WaitForAssertion(() => Assert.Equal(5, cut.FindAll(".welrovel-ai-message").Count));
		var answer = cut.FindAll(".welrovel-ai-message--assistant p")[2].TextContent;
		Assert.Contains("Fungisan Top", answer);
		Assert.Contains("Cena: 1250 Kč/l", answer);
		// "Kolik to stojí?" names no product. Only the earlier turns can tie the price to Fungisan
		// Top.
		Assert.DoesNotContain("Herbistop", answer);
		Assert.NotEmpty(scroll.Invocations["scrollToBottom"]);
	}

	[Fact]
	public async Task The_AI_page_stays_empty_for_a_basic_user()
	{
		await using var jana = await HubClient.StartAsync(_hub.Url, code: "JANA");
		var cut = RenderWith<Page_T16_AiAssistant>(jana.Gd, jana.Hub);
		// A basic user gets no markup at all, not even a notice.
		Assert.Empty(cut.Markup.Trim());
	}
}
