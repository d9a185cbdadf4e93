using System.Resources;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor;
using Syncfusion.Blazor.InteractiveChat;

namespace Program.Tests;

/// <summary>The chat library (002) driven through its components: chat, AI assist view, inline assist.</summary>
public class InteractiveChatTests : BunitContext
{
    private static readonly UserModel Me = new() { ID = "me", User = "Jana Nováková" };
    private static readonly UserModel Agronomist = new() { ID = "agro", User = "Petr Agronom" };

    public InteractiveChatTests()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<int>("sfBlazor.ChatUI.initialize", _ => true).SetResult(600);
        Services.AddSyncfusionBlazor();
        // Every key gives null. The assertions below expect the library's English default texts.
        Services.AddSingleton<ISyncfusionStringLocalizer>(new NoTexts());
    }

    [Fact]
    public void Sending_a_chat_message_adds_it_to_the_list_and_raises_MessageSend()
    {
        ChatMessageSendEventArgs? sent = null;
        var messages = new List<ChatMessage>();
        // The component reads the textarea through this call, so the Enter key sends this text.
        JSInterop.Setup<string>("sfBlazor.ChatUI.syncFooterNow", _ => true).SetResult("Seed order for Monday");
        var cut = Render<SfChatUI>(p => p.Add(c => c.User, Me).Add(c => c.Messages, messages).Add(c => c.MessageSend, a => sent = a));

        cut.Find(".e-chat-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" });

        Assert.Equal("Seed order for Monday", sent?.Message.Text);
        // The component adds the message to the passed list itself.
        Assert.Equal(Me, Assert.Single(messages).Author);
        // The list change alone does not re-render the chat.
        cut.Render(); // the host re-renders after its handler, as a page does
        cut.WaitForAssertion(() => Assert.Contains("Seed order for Monday", cut.Find(".e-message-group.e-right .e-text").TextContent));
    }

    [Fact]
    public void A_send_cancelled_by_MessageSend_is_not_kept_and_the_next_send_goes_out()
    {
        var sent = new List<string>();
        var messages = new List<ChatMessage>();
        JSInterop.Setup<string>("sfBlazor.ChatUI.syncFooterNow", _ => true).SetResult("Seed order for Monday");
        // Cancel is read before Add, so only the first send is cancelled.
        var cut = Render<SfChatUI>(p => p.Add(c => c.User, Me).Add(c => c.Messages, messages).Add(c => c.MessageSend, a => { a.Cancel = sent.Count == 0; sent.Add(a.Message.Text); }));

        cut.Find(".e-chat-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" });
        cut.Find(".e-chat-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" });

        Assert.Equal(2, sent.Count);
        Assert.Equal("Seed order for Monday", Assert.Single(messages).Text);
    }

    [Fact]
    public void A_prompt_in_the_assist_view_raises_PromptRequested_and_shows_the_response()
    {
        string? asked = null;
        var cut = Render<SfAIAssistView>(p => p.Add(c => c.PromptRequested, a => { asked = a.Prompt; a.Response = "Answer to " + a.Prompt; }));

        // Puts the prompt into the footer, which the Enter key then submits.
        cut.InvokeAsync(() => cut.Instance.UpdateFooterState("Rye seeding rate?", false, false, true)).GetAwaiter().GetResult();
        cut.Find(".e-assist-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" });

        Assert.Equal("Rye seeding rate?", asked);
        cut.WaitForAssertion(() =>
        {
            Assert.Contains("Rye seeding rate?", cut.Find(".e-prompt-text").TextContent);
            Assert.Contains("Answer to Rye seeding rate?", cut.Find(".e-output").TextContent);
        });
    }

    [Fact]
    public void An_inline_assist_command_reaches_its_handler_and_asks_its_prompt()
    {
        CommandItem? chosen = null;
        var prompts = new List<string>();
        var summarize = new CommandItem { Label = "Summarize", Prompt = "Summarize the offer" };
        var cut = Render<SfInlineAIAssist>(p => p
            .Add(c => c.PromptRequested, a => prompts.Add(a.Prompt))
            .AddChildContent<CommandMenu>(m => m.Add(c => c.Commands, new List<CommandItem> { summarize }).Add(c => c.ItemSelect, a => chosen = a.Command)));

        cut.InvokeAsync(() => cut.Instance.OnPopupOpenAsync()).GetAwaiter().GetResult();
        cut.InvokeAsync(() => cut.Instance.ShowPopupAsync()).GetAwaiter().GetResult();
        // The popup's id is built from the component's ID.
        cut.WaitForElement("#command-mention-" + cut.Instance.ID + "_popup li").Click();

        Assert.Same(summarize, chosen);
        Assert.Equal(new[] { "Summarize the offer" }, prompts);
    }

    /// <summary>
    /// One break before the first message, then one per change of day. {0,0,2} gives 2. Adding i
    /// minutes keeps each day's messages in order.
    /// </summary>
    [Theory]
    [InlineData(new[] { 0, 0, 0 }, 1)]
    [InlineData(new[] { 0, 1, 1 }, 2)]
    [InlineData(new[] { 0, 1, 2 }, 3)]
    [InlineData(new[] { 0, 0, 2 }, 2)]
    public void A_time_break_opens_the_list_and_each_new_day(int[] days, int breaks)
    {
        var start = new DateTime(2025, 3, 10, 9, 0, 0);
        var messages = days.Select((d, i) => new ChatMessage { ID = "m" + i, Text = "Message " + i, Author = i % 2 == 0 ? Agronomist : Me, Timestamp = start.AddDays(d).AddMinutes(i) }).ToList();

        var cut = Render<SfChatUI>(p => p.Add(c => c.User, Me).Add(c => c.Messages, messages).Add(c => c.ShowTimeBreak, true));

        cut.WaitForAssertion(() => Assert.Equal(breaks, cut.FindAll(".e-timebreak").Count));
    }

    /// <summary>
    /// Extensions match regardless of case. MaxFileSize is 1000 bytes: the 5000-byte pdf stays
    /// listed but raises the size alert.
    /// </summary>
    [Theory]
    [InlineData("offer.pdf", 100, true, false)]
    [InlineData("notes.TXT", 100, true, false)]
    [InlineData("setup.exe", 100, false, false)]
    [InlineData("scan.pdf", 5000, true, true)]
    public void Attachments_are_checked_for_extension_and_size(string name, int size, bool listed, bool sizeAlert)
    {
        var cut = Render<SfChatUI>(p => p.Add(c => c.User, Me)
            .AddChildContent<ChatUIAttachment>(a => a.Add(c => c.Enable, true).Add(c => c.AllowedFileTypes, ".pdf,.txt").Add(c => c.MaxFileSize, 1000)));

        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[size], name));

        cut.WaitForAssertion(() => Assert.Equal(listed, cut.FindAll(".e-chat-uploaded-file-item .e-chat-file-name").Any(e => e.TextContent == name)));
        Assert.Equal(sizeAlert, cut.FindAll(".e-upload-failure-alert").Any(e => e.TextContent.Contains("Upload failed: 1 file size is too large")));
    }

    [Fact]
    public void A_header_toolbar_item_click_reaches_ItemClicked_with_the_item()
    {
        ChatToolbarItemClickedEventArgs? clicked = null;
        var cut = Render<SfChatUI>(p => p.Add(c => c.User, Me)
            .AddChildContent<HeaderToolbar>(t => t.Add(c => c.ItemClicked, a => clicked = a)
                .AddChildContent<HeaderToolbarItem>(i => i.Add(c => c.Text, "Refresh").Add(c => c.IconCss, "e-icons e-refresh"))));

        cut.WaitForElement(".e-chat-header button").Click();

        Assert.Equal("Refresh", clicked?.Item?.Text);
        Assert.Equal("e-icons e-refresh", clicked?.Item?.IconCss);
    }

    /// <summary>
    /// Like sets true, and a second like clears it to null. A click on the other button switches
    /// the rating.
    /// </summary>
    [Theory]
    [InlineData("like", true)]
    [InlineData("dislike", false)]
    [InlineData("like,like", null)]
    [InlineData("dislike,like", true)]
    [InlineData("like,dislike,dislike", null)]
    public void Like_and_dislike_on_a_response_set_and_clear_its_rating(string clicks, bool? helpful)
    {
        var prompts = new List<AssistViewPrompt> { new() { Prompt = "Rye seeding rate?", Response = "About 180 kg per hectare." } };
        var cut = Render<SfAIAssistView>(p => p.Add(c => c.Prompts, prompts));

        foreach (var click in clicks.Split(','))
        {
            // After a click the icon class changes to its "-filled" form, so both forms are
            // matched.
            cut.WaitForElement(".e-output-container").QuerySelectorAll("button")
                .First(b => b.InnerHtml.Contains("e-assist-" + click + "\"") || b.InnerHtml.Contains("e-assist-" + click + "-filled")).Click();
        }

        Assert.Equal(helpful, prompts[0].IsResponseHelpful);
    }

    private sealed class NoTexts : ISyncfusionStringLocalizer
    {
        public string? GetText(string key) => null;
        public ResourceManager ResourceManager => null!;
    }
}
