/*
 * Builds the chat component's whole Blazor render tree by hand with RenderTreeBuilder.
 * BuildRenderTree emits a style provider and a CascadingValue that carries the component, and the
 * local function RenderChatContainer supplies the cascading value's child content. That function
 * lays out the container and calls local helpers in document order: header and toolbar, pinned
 * message, message list with its shared options toolbar and preview overlay, typing indicator with
 * scroll button and suggestions, upload-failure alert, and footer composer. Each helper reads
 * component fields and parameters directly and routes DOM and child-component events back to
 * handler methods through EventCallback.Factory, so state those handlers change shows up on the
 * next render. Some ids link parts of the tree: the footer id becomes the uploader's drop-area
 * selector, and the editable text container's id is the mention popup's target.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.InteractiveChat.Internal;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Spinner;
using NavigationToolbar = Syncfusion.Blazor.Navigations.SfToolbar;
using NavigationToolbarItem = Syncfusion.Blazor.Navigations.ToolbarItem;
using NavigationToolbarItems = Syncfusion.Blazor.Navigations.ToolbarItems;
using ToolbarClickEventArgs = Syncfusion.Blazor.Navigations.ClickEventArgs;
using DropDownMenuEventArgs = Syncfusion.Blazor.SplitButtons.MenuEventArgs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the ChatUI component. It builds the chat surface — header and toolbar, the pinned
    /// message, the message list, the file-preview overlay, typing indicators, suggestions, the
    /// scroll-down button and the footer composer with attachment uploader and mentions.
    /// </summary>
    /// <example>
    /// The following example shows how to initialize the ChatUI component.
    /// <code lang="cshtml">
    /// &lt;SfChatUI Messages="groupMessage" TypingUsers="typingUsers1" HeaderText="Chat" ShowFileAttachment="true"/&gt;
    /// </code>
    /// </example>
    public partial class SfChatUI : SfBaseComponent
    {
        /// <summary>
        /// Entry point of rendering; every helper below is a local function, so each one closes
        /// over the component instance and reads its current field values each time the tree is
        /// rebuilt.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Emitted as a sibling ahead of the chat markup, outside the CascadingValue, so it
            // renders whether or not the chat content below renders anything.
            __builder.OpenComponent<CspStyleSourceProvider>(0);
            __builder.CloseComponent();
            __builder.AddMarkupContent(1, " \n");
            // The component passes itself as the cascading value, so any descendant that declares
            // a cascading parameter of type SfChatUI can receive this instance; the content is the
            // local RenderChatContainer, converted to a RenderFragment delegate.
            __builder.OpenComponent<CascadingValue<SfChatUI>>(2);
            __builder.AddComponentParameter(3, "Value", this);
            __builder.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderChatContainer);
            __builder.CloseComponent();

            void RenderChatContainer(RenderTreeBuilder builder)
            {
                // ChildContent is rendered inside the CascadingValue but before the container div,
                // so its markup appears ahead of the chat surface in the DOM while its components
                // can still receive the cascading instance.
                builder.AddContent(5, ChildContent);
                builder.AddMarkupContent(6, "\n");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "id", ID);
                // When compact mode is off the class string ends in a trailing space, e.g.
                // containerClass followed by " ", which has no effect on matching.
                builder.AddAttribute(9, "class", containerClass + " " + (EnableCompactMode ? "e-compact-mode" : ""));
                // Inline style values go into data-sf-style instead of a style attribute, as with
                // the other styled elements in this tree.
                builder.AddAttribute(10, "data-sf-style", chatUiStyles);
                // The element reference is only assigned after the render completes, so
                // chatUIElementReference holds no usable element until the first render has
                // finished.
                builder.AddElementReferenceCapture(11, reference => chatUIElementReference = reference);
                if (ShowHeader)
                {
                    RenderHeader(builder);
                }
                // Sequence numbers here resume at 51 because the header helper owns the numbers in
                // between; the numbers rise in the order their output appears, which lets the diff
                // line up frames between renders.
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "e-chat-content");
                // With a header the value is just "height: " with nothing after it; without a
                // header the content area gets "height: 100%" to fill the container.
                builder.AddAttribute(53, "data-sf-style", "height: " + (ShowHeader ? "" : "100%"));
                RenderPinnedMessage(builder);
                builder.AddMarkupContent(101, "\n");
                RenderMessageWrapper(builder);
                builder.AddMarkupContent(211, "\n");
                RenderTypingSuggestions(builder);
                // The upload-failure alert sits inside the content area after the typing and
                // suggestions block and before the footer, and renders only while isFileFailure is
                // set.
                if (isFileFailure)
                {
                    RenderUploadFailure(builder);
                }
                if (ShowFooter)
                {
                    RenderFooter(builder);
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // Renders the header bar: optional icon with user-status badge, sanitized header text,
            // and the header toolbar when one is configured.
            void RenderHeader(RenderTreeBuilder builder)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "e-chat-header");
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "e-header");
                // The header icon span, and the status badge nested in it, render only when
                // HeaderIconCss is set; a status icon alone without a header icon renders nothing.
                if (!string.IsNullOrEmpty(HeaderIconCss))
                {
                    builder.OpenElement(16, "span");
                    builder.AddAttribute(17, "class", "e-icons e-header-icon " + HeaderIconCss);
                    if (!string.IsNullOrEmpty(User.StatusIconCss))
                    {
                        builder.OpenElement(18, "span");
                        builder.AddAttribute(19, "class", "e-user-status-icon " + User.StatusIconCss);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "e-header-text");
                // HeaderText is sanitized before GetRawContent receives it, so the content passed
                // on is always the cleaned form of the text.
                builder.AddContent(22, GetRawContent(SanitizeHtmlHelper.Sanitize(HeaderText)));
                builder.CloseElement();
                // The toolbar component is only created when chatHeaderToolbar exists; an existing
                // toolbar with no items still renders, just with empty child content.
                if (chatHeaderToolbar != null)
                {
                    builder.OpenComponent<NavigationToolbar>(23);
                    builder.AddComponentParameter(24, "class", "e-chat-toolbar");
                    // A null or empty Width falls back to "auto"; for example Width "" gives
                    // "auto" and "300px" stays "300px".
                    builder.AddComponentParameter(25, "Width", chatHeaderToolbar == null || string.IsNullOrEmpty(chatHeaderToolbar.Width) ? "auto" : chatHeaderToolbar.Width);
                    builder.AddAttribute(26, "ChildContent", (RenderFragment)(toolbarBuilder =>
                    {
                        if (chatToolbarItems != null && chatToolbarItems.Count > 0)
                        {
                            toolbarBuilder.OpenComponent<NavigationToolbarItems>(27);
                            toolbarBuilder.AddAttribute(28, "ChildContent", (RenderFragment)RenderHeaderToolbarItems);
                            toolbarBuilder.CloseComponent();
                        }
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // Emits one toolbar item per entry in chatToolbarItems; each iteration reuses
            // sequences 29 to 40, and because no key is set the diff matches items by their
            // position.
            void RenderHeaderToolbarItems(RenderTreeBuilder builder)
            {
                for (int index = 0; index < chatToolbarItems.Count; index++)
                {
                    var item = chatToolbarItems[index];
                    // The chat-specific class is always appended: CssClass null gives
                    // "e-chat-ui-toolbar-item", CssClass "danger" gives "danger
                    // e-chat-ui-toolbar-item".
                    string itemCssClass = string.IsNullOrEmpty(item.CssClass) ? "e-chat-ui-toolbar-item" : item.CssClass + " e-chat-ui-toolbar-item";
                    builder.OpenComponent<NavigationToolbarItem>(29);
                    builder.AddComponentParameter(30, "Text", item.Text);
                    builder.AddComponentParameter(31, "PrefixIcon", item.IconCss);
                    builder.AddComponentParameter(32, "Type", item.Type);
                    builder.AddComponentParameter(33, "Visible", item.Visible);
                    builder.AddComponentParameter(34, "Disabled", item.Disabled);
                    builder.AddComponentParameter(35, "TooltipText", item.Tooltip);
                    builder.AddComponentParameter(36, "CssClass", itemCssClass);
                    // Every header item gets the same ChatHeaderToolbarItemClickHandler callback,
                    // so the handler receives the toolbar's click arguments rather than the item
                    // object.
                    builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<ToolbarClickEventArgs>(this, ChatHeaderToolbarItemClickHandler));
                    builder.AddComponentParameter(38, "TabIndex", item.TabIndex);
                    if (item.Template != null)
                    {
                        // item is declared inside the loop body, so each Template closure holds
                        // its own item rather than whichever one the loop ends on.
                        builder.AddAttribute(39, "Template", (RenderFragment)(templateBuilder => templateBuilder.AddContent(40, item.Template)));
                    }
                    builder.CloseComponent();
                }
            }

            // The pinned wrapper and its dropdown are always in the tree; IsPinned only switches
            // display between flex and none, so unpinning hides the markup without removing it.
            void RenderPinnedMessage(RenderTreeBuilder builder)
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "e-pinned-message-wrapper");
                builder.AddAttribute(56, "data-sf-style", "display: " + (IsPinned ? "flex" : "none"));
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "e-pinned-message");
                builder.AddMarkupContent(59, "<span class=\"e-icons e-chat-pin\"></span>\n");
                builder.OpenElement(60, "span");
                builder.AddAttribute(61, "class", "e-pinned-message-text");
                // Three cases: a pinned message with an attachment shows a thumbnail or file icon
                // plus text or file name; a pinned message without attachment shows just its
                // rendered text; no pinned message leaves the text span empty.
                if (PinnedMessageModel?.AttachedFile != null)
                {
                    var attachedFile = PinnedMessageModel.AttachedFile;
                    // Image is tested before video, so a file that IsImageFile accepts never
                    // reaches the video branch.
                    if (IsImageFile(attachedFile))
                    {
                        builder.OpenElement(62, "img");
                        builder.AddAttribute(63, "class", "e-pinned-img-thumb");
                        builder.AddAttribute(64, "src", attachedFile.FileSource);
                        builder.AddAttribute(65, "alt", attachedFile.Name);
                        builder.CloseElement();
                    }
                    else if (IsVideoFile(attachedFile))
                    {
                        // The video thumbnail has no controls or autoplay; playsinline and
                        // disablepictureinpicture keep it as a static inline preview.
                        builder.OpenElement(66, "video");
                        builder.AddAttribute(67, "class", "e-pinned-img-thumb");
                        builder.AddAttribute(68, "src", attachedFile.FileSource);
                        builder.AddAttribute(69, "alt", attachedFile.Name);
                        builder.AddAttribute(70, "disablepictureinpicture", "true");
                        builder.AddAttribute(71, "playsinline", "true");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(72, "div");
                        builder.AddAttribute(73, "class", "e-chat-file-icon-svg");
                        // Neither image nor video: the icon comes from
                        // interactiveChatBase.RenderFileTypeSvg, chosen from the file name.
                        builder.AddContent(74, interactiveChatBase.RenderFileTypeSvg(attachedFile.Name));
                        builder.CloseElement();
                    }
                    // Text wins over the file name; only a pinned attachment without text shows
                    // the name, with the same name in title for a hover tooltip.
                    if (!string.IsNullOrEmpty(PinnedMessageModel.Text))
                    {
                        builder.OpenElement(75, "span");
                        builder.AddAttribute(76, "class", "e-pinned-message-content");
                        builder.AddContent(77, GetMessageRenderFragment(PinnedMessageModel, null));
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(78, "span");
                        builder.AddAttribute(79, "class", "e-pinned-file-name");
                        builder.AddAttribute(80, "title", attachedFile.Name);
                        builder.AddContent(81, attachedFile.Name);
                        builder.CloseElement();
                    }
                }
                else if (PinnedMessageModel != null)
                {
                    builder.AddContent(82, GetMessageRenderFragment(PinnedMessageModel, null));
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(83, "\n");
                // The options dropdown follows the text span inside the wrapper, so it is hidden
                // together with the pinned message.
                builder.OpenComponent<SfDropDownButton>(84);
                builder.AddComponentParameter(85, "id", "pinnedMessageDropdown");
                builder.AddComponentParameter(86, "CssClass", "e-pinned-dropdown-popup e-caret-hide");
                builder.AddComponentParameter(87, "IconCss", "e-icons e-more-vertical-1");
                // The child content carries both the event binding and the menu; any selected item
                // is reported to PinnedDropdownSelected.
                builder.AddAttribute(88, "ChildContent", (RenderFragment)(dropDownBuilder =>
                {
                    dropDownBuilder.OpenComponent<DropDownButtonEvents>(89);
                    dropDownBuilder.AddComponentParameter(90, "ItemSelected", EventCallback.Factory.Create<DropDownMenuEventArgs>(this, PinnedDropdownSelected));
                    dropDownBuilder.CloseComponent();
                    dropDownBuilder.AddMarkupContent(91, "\n");
                    dropDownBuilder.OpenComponent<DropDownMenuItems>(92);
                    dropDownBuilder.AddAttribute(93, "ChildContent", (RenderFragment)(itemsBuilder =>
                    {
                        itemsBuilder.OpenComponent<DropDownMenuItem>(94);
                        // Both menu texts are fixed literals here and do not go through the
                        // Localizer like the other labels in this tree.
                        itemsBuilder.AddComponentParameter(95, "Text", "View in Chat");
                        itemsBuilder.AddComponentParameter(96, "IconCss", "e-icons e-chat-view");
                        itemsBuilder.CloseComponent();
                        itemsBuilder.AddMarkupContent(97, "\n");
                        itemsBuilder.OpenComponent<DropDownMenuItem>(98);
                        itemsBuilder.AddComponentParameter(99, "Text", "Unpin");
                        itemsBuilder.AddComponentParameter(100, "IconCss", "e-icons e-chat-unpin");
                        itemsBuilder.CloseComponent();
                    }));
                    dropDownBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                // Closes the wrapper opened at the start of this helper; the dropdown sits inside
                // it.
                builder.CloseElement();
            }

            // Renders the scrollable message area: spinner, empty template or message groups, the
            // shared message-options toolbar, and the media preview overlay when active.
            void RenderMessageWrapper(RenderTreeBuilder builder)
            {
                builder.OpenElement(102, "div");
                // With LoadOnDemand the class becomes "e-message-wrapper e-load-on-demand";
                // without it a trailing space remains.
                builder.AddAttribute(103, "class", "e-message-wrapper " + (LoadOnDemand ? "e-load-on-demand" : ""));
                // tabindex 0 puts the message area in the tab order so it can take keyboard focus.
                builder.AddAttribute(104, "tabindex", "0");
                builder.OpenComponent<SfSpinner>(105);
                builder.AddComponentParameter(106, "Visible", spinnerVisiblity);
                // VisibleChanged writes the spinner's reported visibility back into
                // spinnerVisiblity, so the field stays in step with changes made inside the
                // spinner and the next render passes the same value back.
                builder.AddComponentParameter(107, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool visible) => { spinnerVisiblity = visible; }));
                builder.CloseComponent();
                // A null list and an empty list are handled alike: only EmptyChatTemplate can
                // render, and with no template the area holds just the spinner and toolbar.
                if (Messages == null || Messages.Count <= 0)
                {
                    if (EmptyChatTemplate != null)
                    {
                        builder.OpenElement(108, "div");
                        builder.AddAttribute(109, "class", "e-empty-chat-template");
                        builder.AddContent(110, EmptyChatTemplate);
                        builder.CloseElement();
                    }
                }
                // This test is the exact complement of the one above, so either the empty template
                // or the groups render, never both.
                if (Messages != null && Messages.Count > 0)
                {
                    if (LoadOnDemand)
                    {
                        // With LoadOnDemand, Virtualize renders only the groups in or near the
                        // viewport; each item is a tuple pairing a message list with a list of
                        // toolbar item lists.
                        builder.OpenComponent<Virtualize<(List<ChatMessage>, List<List<MessageToolbarItem>>)>>(111);
                        builder.AddComponentParameter(112, "Items", LoadingGroupedMessageAndToolbar.Data);
                        // The ItemContent lambda maps one tuple to one ChatMessageGroup: Item1
                        // goes to ChatMessages and Item2 to ToolbarGroups.
                        builder.AddComponentParameter(113, "ItemContent", (RenderFragment<(List<ChatMessage>, List<List<MessageToolbarItem>>)>)(group => groupBuilder =>
                        {
                            groupBuilder.OpenComponent<ChatMessageGroup>(114);
                            groupBuilder.AddComponentParameter(115, "ChatMessages", group.Item1);
                            groupBuilder.AddComponentParameter(116, "ToolbarGroups", group.Item2);
                            groupBuilder.CloseComponent();
                        }));
                        builder.CloseComponent();
                    }
                    else
                    {
                        // Without LoadOnDemand every group in Data is rendered in order, each
                        // reusing sequences 117 to 119.
                        foreach (var messageGroup in LoadingGroupedMessageAndToolbar.Data)
                        {
                            builder.OpenComponent<ChatMessageGroup>(117);
                            builder.AddComponentParameter(118, "ChatMessages", messageGroup.Item1);
                            builder.AddComponentParameter(119, "ToolbarGroups", messageGroup.Item2);
                            builder.CloseComponent();
                        }
                    }
                }
                // One options toolbar is rendered for the whole list rather than one per message;
                // its items and click handling refer to whichever message is hovered.
                builder.OpenComponent<NavigationToolbar>(120);
                builder.AddComponentParameter(121, "CssClass", "e-chat-message-toolbar");
                builder.AddComponentParameter(122, "Width", messageOptionsToolbar == null || string.IsNullOrEmpty(messageOptionsToolbar.Width) ? "auto" : messageOptionsToolbar.Width);
                builder.AddAttribute(123, "ChildContent", (RenderFragment)(toolbarBuilder =>
                {
                    toolbarBuilder.OpenComponent<NavigationToolbarItems>(124);
                    toolbarBuilder.AddAttribute(125, "ChildContent", (RenderFragment)RenderMessageToolbarItems);
                    toolbarBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                // The preview overlay is a child of the message wrapper and exists in the tree
                // only while showMediaPreview is true.
                if (showMediaPreview)
                {
                    RenderMediaPreview(builder);
                }
                builder.CloseElement();
            }

            // Emits the options items for the hovered message from CurrentToolbarItems, leaving
            // out those IsDefaultToolbarItem accepts.
            void RenderMessageToolbarItems(RenderTreeBuilder builder)
            {
                // With no messageOptionsToolbar the items always render; with one, they render
                // only when messageOptionsToolbarItems is non-empty, even though the loop walks
                // CurrentToolbarItems.
                if (messageOptionsToolbar == null || messageOptionsToolbarItems.Count > 0)
                {
                    foreach (var toolbarItem in CurrentToolbarItems)
                    {
                        // Items that IsDefaultToolbarItem accepts get no toolbar item here.
                        if (IsDefaultToolbarItem(toolbarItem))
                        {
                            continue;
                        }
                        builder.OpenComponent<NavigationToolbarItem>(126);
                        builder.AddComponentParameter(127, "Text", toolbarItem.Text);
                        builder.AddComponentParameter(128, "PrefixIcon", toolbarItem.IconCss);
                        builder.AddComponentParameter(129, "Type", toolbarItem.Type);
                        builder.AddComponentParameter(130, "Visible", toolbarItem.Visible);
                        builder.AddComponentParameter(131, "Disabled", toolbarItem.Disabled);
                        builder.AddComponentParameter(132, "TooltipText", toolbarItem.Tooltip);
                        builder.AddComponentParameter(133, "CssClass", toolbarItem.CssClass);
                        builder.AddComponentParameter(134, "TabIndex", toolbarItem.TabIndex);
                        // hoveredMessage is read when the click runs, not when the toolbar is
                        // built, so the action applies to the message hovered at click time;
                        // toolbarItem is the foreach variable, fresh for each iteration.
                        builder.AddComponentParameter(135, "OnClick", EventCallback.Factory.Create<ToolbarClickEventArgs>(this, (ToolbarClickEventArgs args) =>
                        {
                            // The returned task is discarded, so the callback returns before
                            // MessageOptionsToolbarItemClick finishes and its result is not
                            // observed here.
                            _ = MessageOptionsToolbarItemClick(args, hoveredMessage, toolbarItem);
                        }));
                        if (toolbarItem.Template != null)
                        {
                            builder.AddAttribute(136, "Template", (RenderFragment)(templateBuilder => templateBuilder.AddContent(137, toolbarItem.Template)));
                        }
                        builder.CloseComponent();
                    }
                }
            }

            // Renders the full-screen preview for previewingAttachment; a click on the overlay
            // closes it, and inner parts stop click propagation so clicks on them do not reach the
            // overlay.
            void RenderMediaPreview(RenderTreeBuilder builder)
            {
                builder.OpenElement(148, "div");
                builder.AddAttribute(149, "class", "e-preview-overlay");
                // tabindex 0 lets the overlay div take focus, which it needs to receive the
                // keydown events that HandleOverlayKeyDown handles.
                builder.AddAttribute(150, "tabindex", "0");
                builder.AddAttribute(151, "data-sf-style", OverlayStyle);
                builder.AddAttribute(152, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMediaPreview));
                builder.AddAttribute(153, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleOverlayKeyDown));
                // previewElement is assigned after render, so it can only be used once the overlay
                // has rendered at least once.
                builder.AddElementReferenceCapture(154, reference => previewElement = reference);
                // With no attachment set the overlay div still renders, but empty.
                if (previewingAttachment != null)
                {
                    builder.OpenElement(155, "div");
                    builder.AddAttribute(156, "class", "e-preview-header");
                    // Stopping propagation keeps header clicks, such as on the file name, from
                    // reaching the overlay's close handler; the back icon below has its own
                    // CloseMediaPreview handler for that reason.
                    builder.AddEventStopPropagationAttribute(157, "onclick", true);
                    builder.OpenElement(158, "span");
                    builder.AddAttribute(159, "class", "e-chat-back-icon e-icons");
                    // The ?? fallback applies both when Localizer is null and when GetText returns
                    // null.
                    builder.AddAttribute(160, "title", Localizer?.GetText("ChatUI_Close") ?? "Close");
                    builder.AddAttribute(161, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMediaPreview));
                    builder.CloseElement();
                    builder.AddMarkupContent(162, "\n");
                    builder.OpenElement(163, "span");
                    builder.AddAttribute(164, "class", "e-preview-file-name");
                    builder.AddContent(165, previewingAttachment.Name);
                    builder.CloseElement();
                    // The download link is left out when previewFromFooter is set; footer items
                    // open the preview through ShowMediaPreview with true as the last argument.
                    if (!previewFromFooter)
                    {
                        builder.OpenElement(166, "a");
                        builder.AddAttribute(167, "class", "e-chat-download e-icons");
                        builder.AddAttribute(168, "href", previewingAttachment.FileSource);
                        builder.AddAttribute(169, "target", "_blank");
                        builder.AddAttribute(170, "title", Localizer?.GetText("ChatUI_Download") ?? "Download");
                        // download names the saved file after the attachment, and target _blank
                        // opens the link in a new context where the browser does not download it.
                        builder.AddAttribute(171, "download", previewingAttachment.Name);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    // Order of choice: PreviewTemplate when set, then image, then video, then the
                    // generic file card; the template receives the attachment and previewingIndex.
                    if (PreviewTemplate != null)
                    {
                        var ctx = new PreviewTemplateContext
                        {
                            SelectedFile = previewingAttachment,
                            Index = previewingIndex
                        };
                        // This wrapper does not stop click propagation itself, so clicks inside
                        // the template bubble to the overlay unless the template stops them.
                        builder.OpenElement(172, "div");
                        builder.AddAttribute(173, "class", "e-preview-template");
                        builder.AddContent(174, PreviewTemplate(ctx));
                        builder.CloseElement();
                    }
                    else if (IsImageFile(previewingAttachment))
                    {
                        builder.OpenElement(175, "div");
                        builder.AddAttribute(176, "class", "e-media-wrapper");
                        builder.OpenElement(177, "img");
                        builder.AddAttribute(178, "class", "e-image-preview");
                        builder.AddAttribute(179, "src", previewingAttachment.FileSource);
                        builder.AddAttribute(180, "alt", previewingAttachment.Name);
                        // Stopping propagation on the image keeps a click on the picture from
                        // closing the preview; only clicks on the surrounding overlay close it.
                        builder.AddEventStopPropagationAttribute(181, "onclick", true);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else if (IsVideoFile(previewingAttachment))
                    {
                        builder.OpenElement(182, "div");
                        builder.AddAttribute(183, "class", "e-media-wrapper");
                        builder.OpenElement(184, "video");
                        builder.AddAttribute(185, "class", "e-video-preview");
                        // The video starts muted and automatically, shows controls without
                        // download or playback-rate options, and preloads only metadata.
                        builder.AddAttribute(186, "autoplay", "autoplay");
                        builder.AddAttribute(187, "muted", "muted");
                        builder.AddAttribute(188, "controls", "controls");
                        builder.AddAttribute(189, "controlslist", "nodownload noplaybackrate");
                        builder.AddAttribute(190, "disablepictureinpicture", "true");
                        builder.AddAttribute(191, "preload", "metadata");
                        builder.AddAttribute(192, "title", previewingAttachment.Name);
                        builder.AddEventStopPropagationAttribute(193, "onclick", true);
                        // A source child with type set from MimeContentType lets the browser check
                        // the format before loading the file.
                        builder.OpenElement(194, "source");
                        builder.AddAttribute(195, "src", previewingAttachment.FileSource);
                        builder.AddAttribute(196, "type", previewingAttachment.MimeContentType);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(197, "div");
                        builder.AddAttribute(198, "class", "e-file-preview");
                        // The generic card also stops propagation, so only clicks outside it close
                        // the preview.
                        builder.AddEventStopPropagationAttribute(199, "onclick", true);
                        builder.OpenElement(200, "div");
                        builder.AddAttribute(201, "class", "e-chat-file-icon-svg");
                        builder.AddContent(202, interactiveChatBase.RenderFileTypeSvg(previewingAttachment.Name));
                        builder.CloseElement();
                        builder.AddMarkupContent(203, "\n");
                        builder.OpenElement(204, "div");
                        builder.AddAttribute(205, "class", "e-preview-file-text");
                        builder.AddContent(206, Localizer?.GetText("ChatUI_FilePreview") ?? "No Preview Available");
                        builder.CloseElement();
                        builder.AddMarkupContent(207, "\n");
                        builder.OpenElement(208, "div");
                        builder.AddAttribute(209, "class", "e-file-details");
                        // Shows the file type, a dash, and the size as formatted by GetFileSize.
                        builder.AddContent(210, previewingAttachment.Type + " - " + GetFileSize(previewingAttachment.Size));
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
            }

            // Renders the block between messages and footer: typing indicator when someone is
            // typing, the scroll-down button, and the suggestion list when there are suggestions.
            void RenderTypingSuggestions(RenderTreeBuilder builder)
            {
                builder.OpenElement(212, "div");
                builder.AddAttribute(213, "class", "e-typing-suggestions");
                builder.AddAttribute(214, "id", typingSuggestionsID);
                if (TypingUsers != null && TypingUsers.Count > 0)
                {
                    builder.OpenElement(215, "div");
                    // The indicator class is "e-typing-indicator " followed by the
                    // typingUsersTemplate field's value.
                    builder.AddAttribute(216, "class", "e-typing-indicator " + typingUsersTemplate);
                    // A TypingUsersTemplate replaces the avatars, text and animated dots entirely
                    // and receives the whole TypingUsers list.
                    if (TypingUsersTemplate != null)
                    {
                        var ctx = new TypingUsersTemplateContext
                        {
                            Users = TypingUsers,
                        };
                        builder.AddContent(217, TypingUsersTemplate(ctx));
                    }
                    else
                    {
                        // At most three avatars are drawn; with five typing users only the first
                        // three get avatars, while GetTypingUsersText builds the label.
                        for (int count = 0; count < 3 && count < TypingUsers.Count; count++)
                        {
                            var typingUser = TypingUsers[count];
                            // Without a user CssClass the class ends in a trailing space, e.g.
                            // "e-user-icon ".
                            string userIconClass = "e-user-icon " + (!string.IsNullOrEmpty(typingUser.CssClass) ? typingUser.CssClass : "");
                            // The style value always starts with a space; AvatarBgColor "#f00"
                            // gives " background-color: #f00;", no color gives just " ".
                            string userIconStyle = " " + (!string.IsNullOrEmpty(typingUser.AvatarBgColor) ? "background-color: " + typingUser.AvatarBgColor + ";" : "");
                            // An AvatarUrl gives an image; otherwise a span shows the initial
                            // returned by GetInitial for the user name.
                            if (!string.IsNullOrEmpty(typingUser.AvatarUrl))
                            {
                                builder.OpenElement(218, "img");
                                builder.AddAttribute(219, "class", userIconClass);
                                builder.AddAttribute(220, "data-sf-style", userIconStyle);
                                builder.AddAttribute(221, "src", typingUser.AvatarUrl);
                                builder.AddAttribute(222, "alt", typingUser.User);
                                builder.CloseElement();
                            }
                            else
                            {
                                builder.OpenElement(223, "span");
                                builder.AddAttribute(224, "class", userIconClass);
                                builder.AddAttribute(225, "data-sf-style", userIconStyle);
                                builder.AddContent(226, GetInitial(typingUser.User));
                                builder.CloseElement();
                            }
                        }
                        builder.OpenElement(227, "span");
                        builder.AddAttribute(228, "class", "e-user-text");
                        builder.AddContent(229, GetTypingUsersText());
                        builder.CloseElement();
                        builder.AddMarkupContent(230, "\n");
                        builder.OpenElement(231, "div");
                        builder.AddAttribute(232, "class", "e-indicator-wrapper");
                        // Three identical indicator spans are joined into one string and sanitized
                        // before GetRawContent receives them.
                        var indicators = Enumerable.Range(1, 3)
                            .Select(i => "<span class=\"e-indicator\"></span>");
                        builder.AddContent(233, GetRawContent(SanitizeHtmlHelper.Sanitize(string.Join(string.Empty, indicators))));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                // The scroll-down button renders whenever this block does, whether or not anyone
                // is typing, and is placed bottom right relative to fabTargetID.
                builder.OpenComponent<SfFab>(234);
                builder.AddComponentParameter(235, "IconCss", "e-icons e-chat-scroll-down");
                builder.AddComponentParameter(236, "Target", fabTargetID);
                builder.AddComponentParameter(237, "IsPrimary", false);
                builder.AddComponentParameter(238, "CssClass", dropdownButtonClass);
                builder.AddComponentParameter(239, "id", "scrollDownButton");
                builder.AddComponentParameter(240, "Position", FabPosition.BottomRight);
                builder.AddComponentParameter(241, "tabindex", "0");
                builder.CloseComponent();
                // Both null and empty Suggestions skip the list.
                if (Suggestions != null && Suggestions.Count > 0)
                {
                    RenderSuggestions(builder);
                }
                builder.CloseElement();
            }

            // Renders the suggestion list, using SuggestionTemplate per entry when set and plain
            // text otherwise; click and keyboard both pass the suggestion string to their
            // handlers.
            void RenderSuggestions(RenderTreeBuilder builder)
            {
                builder.OpenElement(242, "div");
                // With a template the class is "e-suggestions e-suggestion-item-template " plus
                // suggestionsClass; without one it is "e-suggestions" plus two spaces and
                // suggestionsClass.
                builder.AddAttribute(243, "class", "e-suggestions " + (SuggestionTemplate != null ? "e-suggestion-item-template" : "") + " " + suggestionsClass);
                builder.OpenElement(244, "div");
                builder.AddAttribute(245, "class", "e-suggestion-list");
                builder.OpenElement(246, "ul");
                // tabindex -1 keeps the list itself out of the tab order while each item below has
                // tabindex 0 and can be tabbed to.
                builder.AddAttribute(247, "tabindex", "-1");
                for (var position = 0; position < Suggestions.Count; position++)
                {
                    // The for-loop variable is shared by all iterations, so the index and string
                    // are copied into locals each pass; the click and keydown lambdas capture
                    // these per-pass copies and get the suggestion they were built for.
                    int id = position;
                    string suggestion = Suggestions[id];
                    if (SuggestionTemplate != null)
                    {
                        // The template context carries the index and the string, with the string
                        // under the property named Suggestions.
                        var ctx = new SuggestionTemplateContext
                        {
                            Index = id,
                            Suggestions = suggestion
                        };
                        builder.OpenElement(248, "li");
                        builder.AddAttribute(249, "tabindex", "0");
                        builder.AddAttribute(250, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSuggestionClick(suggestion)));
                        builder.AddAttribute(251, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => HandleSuggestionKeyDown(e, suggestion)));
                        builder.AddContent(252, SuggestionTemplate(ctx));
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(253, "li");
                        builder.AddAttribute(254, "tabindex", "0");
                        builder.AddAttribute(255, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSuggestionClick(suggestion)));
                        builder.AddAttribute(256, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => HandleSuggestionKeyDown(e, suggestion)));
                        builder.AddContent(257, suggestion);
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Renders the upload-failure banner with uploadFailureText and a close icon whose
            // click goes to HandleFileFailureClose.
            void RenderUploadFailure(RenderTreeBuilder builder)
            {
                builder.OpenElement(258, "div");
                builder.AddAttribute(259, "class", "e-upload-failure-alert e-show");
                builder.AddMarkupContent(260, "<span class=\"e-icons e-chat-circle-close\" aria-label=\"Upload failure\"></span>\n");
                builder.OpenElement(261, "div");
                builder.AddAttribute(262, "class", "e-failure-message");
                builder.AddContent(263, uploadFailureText);
                builder.CloseElement();
                builder.AddMarkupContent(264, "\n");
                builder.OpenElement(265, "span");
                builder.AddAttribute(266, "class", "e-icons e-chat-clear-icon");
                builder.AddAttribute(267, "role", "button");
                builder.AddAttribute(268, "tabindex", "0");
                builder.AddAttribute(269, "aria-label", "Close");
                builder.AddAttribute(270, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleFileFailureClose));
                builder.CloseElement();
                builder.CloseElement();
            }

            // Renders the footer: either FooterTemplate alone, or the composer built from reply
            // preview, pending uploads, editable input, mention popup, attachment button and send
            // button.
            void RenderFooter(RenderTreeBuilder builder)
            {
                builder.OpenElement(271, "div");
                builder.AddAttribute(272, "class", FooterClass);
                // This id is reused as the uploader's drop-area selector, "#e-footer-" + ID, so
                // renaming it also changes where files can be dropped.
                builder.AddAttribute(273, "id", "e-footer-" + ID);
                if (FooterTemplate != null)
                {
                    // A FooterTemplate replaces the whole composer, so reply preview, uploads,
                    // input, mentions and send button are all absent.
                    builder.AddContent(274, FooterTemplate);
                }
                else
                {
                    if (isMessageReplied)
                    {
                        // The reply preview for footerRepliedMessage gets RemoveFooterReply as its
                        // remove callback.
                        builder.AddContent(275, RenderReplyUI(footerRepliedMessage, null, EventCallback.Factory.Create(this, RemoveFooterReply)));
                    }
                    // The uploaded-file list renders only when attachment settings exist and are
                    // enabled, the same test that gates the attachment button below.
                    if (chatAttachmentSettings != null && chatAttachmentSettings.Enable)
                    {
                        RenderUploadedFiles(builder);
                    }
                    builder.OpenElement(312, "div");
                    builder.AddAttribute(313, "class", "e-textarea-icons-wrapper");
                    builder.OpenElement(314, "div");
                    // The editable div's id is built from ID; the mention component targets it
                    // with "#" + ID + "-chatTextContainer", so both must change together.
                    builder.AddAttribute(315, "id", ID + "-chatTextContainer");
                    builder.AddAttribute(316, "class", "e-chat-textarea");
                    builder.AddAttribute(317, "contenteditable", "true");
                    builder.AddAttribute(318, "placeholder", Placeholder);
                    builder.AddAttribute(319, "role", "textbox");
                    builder.AddAttribute(320, "aria-multiline", "true");
                    builder.AddAttribute(321, "aria-label", Placeholder);
                    // The same HandleKeyDownAction serves the input and the send icon; the second
                    // argument, "textarea" here and "sendicon" below, tells it where the key came
                    // from.
                    builder.AddAttribute(322, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => HandleKeyDownAction(e, "textarea")));
                    builder.AddAttribute(323, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFooterFocus));
                    builder.AddAttribute(324, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFooterBlur));
                    builder.CloseElement();
                    builder.AddMarkupContent(325, "\n");
                    // A hidden textarea named userPrompt carries textAreaValue next to the
                    // editable div.
                    builder.OpenElement(326, "textarea");
                    builder.AddAttribute(327, "class", "e-hidden-textarea");
                    builder.AddAttribute(328, "name", "userPrompt");
                    builder.AddAttribute(329, "value", textAreaValue);
                    builder.CloseElement();
                    // A null MentionUsers makes the lifted comparison null > 0, which is false, so
                    // no mention popup renders; an empty list also skips it.
                    if (MentionUsers?.Count > 0)
                    {
                        RenderMention(builder);
                    }
                    builder.OpenElement(367, "div");
                    builder.AddAttribute(368, "class", "e-footer-icons-wrapper");
                    if (chatAttachmentSettings != null && chatAttachmentSettings.Enable)
                    {
                        RenderAttachmentUploader(builder);
                    }
                    builder.OpenElement(401, "div");
                    // RecomputeSendEnabled runs on each render and only sets the enabled or
                    // disabled class; the click and keydown handlers are attached in both states.
                    builder.AddAttribute(402, "class", "e-icons e-chat-send " + (RecomputeSendEnabled() ? "enabled" : "disabled"));
                    builder.AddAttribute(403, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MessageSent));
                    builder.AddAttribute(404, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => HandleKeyDownAction(e, "sendicon")));
                    builder.AddAttribute(405, "tabindex", "0");
                    builder.AddAttribute(406, "role", "button");
                    builder.AddAttribute(407, "aria-label", "Submit");
                    builder.AddAttribute(408, "title", Localizer?.GetText("ChatUI_Send") ?? "Send");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Renders one card per entry in UploadedFiles, each opening a preview on click, with a
            // remove icon and a progress bar when progress is known.
            void RenderUploadedFiles(RenderTreeBuilder builder)
            {
                builder.OpenElement(276, "div");
                builder.AddAttribute(277, "class", "e-chat-drop-area");
                for (var index = 0; index < UploadedFiles.Count; index++)
                {
                    var attachment = UploadedFiles[index];
                    // index is the shared for-loop variable, so its value is copied for the
                    // preview lambda; attachment is already a per-pass local.
                    int filePosition = index;
                    // Progress is looked up by attachment id; with no entry the progress bar is
                    // not rendered, and with ProgressPercent 42 the width is "42%".
                    bool hasProgress = attachmentProgressMap.TryGetValue(attachment.Id, out var progress);
                    string progressWidth = !hasProgress ? "0%" : $"{progress?.ProgressPercent}%";
                    // IsFailed true adds e-chat-upload-failed to the fill class; a missing entry
                    // or false keeps the plain fill class.
                    string progressBarClass = progress?.IsFailed == true
                        ? "e-chat-progress-fill e-chat-upload-failed"
                        : "e-chat-progress-fill";
                    builder.OpenElement(278, "div");
                    builder.AddAttribute(279, "class", "e-chat-uploaded-file-item");
                    // Clicking the card opens the preview with true as the last argument, which
                    // the preview overlay above uses to leave out the download link.
                    builder.AddAttribute(280, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowMediaPreview(attachment, filePosition, true)));
                    // AttachmentTemplate replaces the icon and details, receiving the file and its
                    // index; the remove icon and progress bar still render around it.
                    if (chatAttachmentSettings != null && chatAttachmentSettings.AttachmentTemplate != null)
                    {
                        var attachmentCtx = new AttachmentTemplateContext
                        {
                            SelectedFile = attachment,
                            Index = filePosition
                        };
                        builder.OpenElement(281, "div");
                        builder.AddAttribute(282, "class", "e-attachment-template");
                        builder.AddContent(283, chatAttachmentSettings.AttachmentTemplate(attachmentCtx));
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(284, "div");
                        builder.AddAttribute(285, "class", "e-chat-file-icon-svg");
                        builder.AddContent(286, interactiveChatBase.RenderFileTypeSvg(attachment.Name));
                        builder.CloseElement();
                        builder.AddMarkupContent(287, "\n");
                        builder.OpenElement(288, "div");
                        builder.AddAttribute(289, "class", "e-chat-file-details");
                        builder.OpenElement(290, "span");
                        builder.AddAttribute(291, "class", "e-chat-file-name");
                        builder.AddContent(292, attachment.Name);
                        builder.CloseElement();
                        builder.AddMarkupContent(293, "\n");
                        builder.OpenElement(294, "span");
                        builder.AddAttribute(295, "class", "e-chat-file-size");
                        builder.AddContent(296, GetFileSize(attachment.Size));
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.OpenElement(297, "span");
                    builder.AddAttribute(298, "class", "e-icons e-chat-close");
                    builder.AddAttribute(299, "role", "button");
                    builder.AddAttribute(300, "aria-label", "Clear file");
                    // tabindex -1 keeps the remove icon out of the tab order.
                    builder.AddAttribute(301, "tabindex", "-1");
                    builder.AddAttribute(302, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveAttachment(attachment)));
                    // Stopping click, mousedown and touchstart propagation keeps a remove action
                    // from also opening the card's preview.
                    builder.AddEventStopPropagationAttribute(303, "onclick", true);
                    builder.AddEventStopPropagationAttribute(304, "onmousedown", true);
                    builder.AddEventStopPropagationAttribute(305, "ontouchstart", true);
                    builder.CloseElement();
                    if (hasProgress)
                    {
                        builder.OpenElement(306, "div");
                        builder.AddAttribute(307, "class", "e-chat-progress-bar");
                        builder.OpenElement(308, "div");
                        builder.AddAttribute(309, "class", progressBarClass);
                        // Each fill gets an id built from the attachment id, so each pending
                        // file's bar can be told apart.
                        builder.AddAttribute(310, "id", "e-chat-progress-" + attachment.Id);
                        builder.AddAttribute(311, "data-sf-style", "width:" + progressWidth);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Renders the mention popup attached to the editable input, listing MentionUsers by
            // their User field with avatar or initial, and inserting a chip for the chosen user.
            void RenderMention(RenderTreeBuilder builder)
            {
                builder.OpenComponent<SfMention<UserModel>>(330);
                builder.AddComponentParameter(331, "RequireLeadingSpace", false);
                builder.AddComponentParameter(332, "SuffixText", "\u00A0");
                builder.AddComponentParameter(333, "ValueSelecting", EventCallback.Factory.Create<MentionValueSelectingEventArgs<UserModel>>(this, OnMentionValueSelecting));
                builder.AddComponentParameter(334, "ValueSelected", EventCallback.Factory.Create<MentionValueSelectedEventArgs<UserModel>>(this, OnMentionValueSelect));
                builder.AddComponentParameter(335, "PopupHeight", "200px");
                builder.AddComponentParameter(336, "PopupWidth", "250px");
                builder.AddComponentParameter(337, "AllowSpaces", true);
                builder.AddComponentParameter(338, "CssClass", "e-chat-mention");
                // The target selector must match the id given to the editable div in the footer.
                builder.AddComponentParameter(339, "Target", "#" + ID + "-chatTextContainer");
                builder.AddComponentParameter(340, "DataSource", (IEnumerable<UserModel>)MentionUsers);
                builder.AddComponentParameter(341, "MentionChar", MentionChar);
                builder.AddAttribute(342, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    fieldBuilder.OpenComponent<MentionFieldSettings>(343);
                    // Text maps the display field to UserModel's User property, used for matching
                    // and display.
                    fieldBuilder.AddComponentParameter(344, "Text", "User");
                    fieldBuilder.CloseComponent();
                }));
                builder.AddAttribute(345, "NoRecordsTemplate", (RenderFragment)(noRecordsBuilder =>
                {
                    noRecordsBuilder.AddContent(346, Localizer?.GetText("ChatUI_MentionNoRecord") ?? "No records found");
                }));
                builder.AddAttribute(347, "ItemTemplate", (RenderFragment<UserModel>)(mentionUser => itemBuilder =>
                {
                    itemBuilder.OpenElement(348, "div");
                    itemBuilder.AddAttribute(349, "class", "e-chat-mention-item-template");
                    itemBuilder.OpenElement(350, "span");
                    // C# concatenation with a null CssClass yields "e-chat-mention-user-icon ",
                    // and a null AvatarBgColor yields "background-color: ;".
                    itemBuilder.AddAttribute(351, "class", "e-chat-mention-user-icon " + mentionUser.CssClass);
                    itemBuilder.AddAttribute(352, "data-sf-style", "background-color: " + mentionUser.AvatarBgColor + ";");
                    // An AvatarUrl shows an image inside the icon span; otherwise the span holds
                    // the initial from GetInitial.
                    if (!string.IsNullOrEmpty(mentionUser.AvatarUrl))
                    {
                        itemBuilder.OpenElement(353, "img");
                        itemBuilder.AddAttribute(354, "src", mentionUser.AvatarUrl);
                        itemBuilder.AddAttribute(355, "alt", mentionUser.User);
                        itemBuilder.AddAttribute(356, "class", "em-img");
                        itemBuilder.CloseElement();
                    }
                    else
                    {
                        itemBuilder.AddContent(357, GetInitial(mentionUser.User));
                    }
                    itemBuilder.CloseElement();
                    itemBuilder.AddMarkupContent(358, "\n");
                    itemBuilder.OpenElement(359, "div");
                    itemBuilder.AddAttribute(360, "class", "e-chat-mention-user-name");
                    itemBuilder.AddContent(361, mentionUser.User);
                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();
                }));
                builder.AddAttribute(362, "DisplayTemplate", (RenderFragment<UserModel>)(mentionUser => displayBuilder =>
                {
                    displayBuilder.OpenElement(363, "span");
                    displayBuilder.AddAttribute(364, "class", "e-chat-mention-user-chip");
                    // A null ID gives an empty data-user-id, so the attribute is always present on
                    // the inserted chip.
                    displayBuilder.AddAttribute(365, "data-user-id", mentionUser.ID ?? "");
                    displayBuilder.AddContent(366, mentionUser.User);
                    displayBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            // Renders the attachment icon and the uploader whose settings and events come from
            // chatAttachmentSettings; the caller already checked that those settings exist and are
            // enabled.
            void RenderAttachmentUploader(RenderTreeBuilder builder)
            {
                builder.OpenElement(369, "span");
                builder.AddAttribute(370, "id", attachmentID);
                builder.AddAttribute(371, "class", "e-icons e-chat-attachment-icon");
                builder.AddAttribute(372, "role", "button");
                builder.AddAttribute(373, "aria-label", "Attach files");
                builder.AddAttribute(374, "title", Localizer?.GetText("ChatUI_Attachments") ?? "Attach File");
                builder.AddAttribute(375, "tabindex", "0");
                // Click and keydown on the icon go to OnAttachmentClick and
                // HandleAttachmentKeyDownAction.
                builder.AddAttribute(376, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAttachmentClick));
                builder.AddAttribute(377, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => HandleAttachmentKeyDownAction(e)));
                builder.CloseElement();
                builder.AddMarkupContent(378, "\n");
                builder.OpenComponent<SfUploader>(379);
                builder.AddComponentParameter(380, "name", "UploadFiles");
                // With AllowDragAndDrop the drop area is the footer, "#e-footer-" + ID; otherwise
                // an empty string is passed.
                builder.AddComponentParameter(381, "DropArea", chatAttachmentSettings.AllowDragAndDrop ? "#e-footer-" + ID : "");
                // The uploader's own progress bar is off; the uploaded-file list draws bars from
                // attachmentProgressMap instead.
                builder.AddComponentParameter(382, "ShowProgressBar", false);
                builder.AddComponentParameter(383, "CssClass", "e-chat-file-upload");
                builder.AddComponentParameter(384, "ID", ID + "-fileUpload");
                builder.AddComponentParameter(385, "AllowedExtensions", chatAttachmentSettings.AllowedFileTypes);
                builder.AddComponentParameter(386, "MaxFileSize", chatAttachmentSettings.MaxFileSize);
                builder.AddComponentParameter(387, "AllowMultiple", true);
                builder.AddAttribute(388, "ChildContent", (RenderFragment)(uploaderBuilder =>
                {
                    // SaveUrl and RemoveUrl are passed through from the attachment settings.
                    uploaderBuilder.OpenComponent<UploaderAsyncSettings>(389);
                    uploaderBuilder.AddComponentParameter(390, "SaveUrl", chatAttachmentSettings.SaveUrl);
                    uploaderBuilder.AddComponentParameter(391, "RemoveUrl", chatAttachmentSettings.RemoveUrl);
                    uploaderBuilder.CloseComponent();
                    uploaderBuilder.AddMarkupContent(392, "\n");
                    // Selection, success, removal, progress, failure and before-upload events each
                    // go to their own handler on this component.
                    uploaderBuilder.OpenComponent<UploaderEvents>(393);
                    uploaderBuilder.AddComponentParameter(394, "FileSelected", EventCallback.Factory.Create<SelectedEventArgs>(this, OnAttachmentSelected));
                    uploaderBuilder.AddComponentParameter(395, "Success", EventCallback.Factory.Create<SuccessEventArgs>(this, OnUploadSuccess));
                    uploaderBuilder.AddComponentParameter(396, "OnRemove", EventCallback.Factory.Create<RemovingEventArgs>(this, OnAttachmentRemove));
                    uploaderBuilder.AddComponentParameter(397, "Progressing", EventCallback.Factory.Create<Inputs.ProgressEventArgs>(this, OnUploadProgress));
                    uploaderBuilder.AddComponentParameter(398, "OnFailure", EventCallback.Factory.Create<FailureEventArgs>(this, OnUploadFailure));
                    uploaderBuilder.AddComponentParameter(399, "BeforeUpload", EventCallback.Factory.Create<BeforeUploadEventArgs>(this, OnBeforeUploading));
                    uploaderBuilder.CloseComponent();
                }));
                // UploaderInstance is assigned after render, so it stays unset until the uploader
                // has rendered for the first time.
                builder.AddComponentReferenceCapture(400, component => UploaderInstance = (SfUploader)component);
                builder.CloseComponent();
            }
        }
    }
}
