using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Markdown;

namespace Syncfusion.Blazor.InteractiveChat
{
    public partial class SfAIAssistView
    {
        #region Contents

        /// <summary>
        /// Builds the final HTML markup for an AI response, including the original content plus all appended
        /// attachment blocks. Each attachment (image, audio, map, etc.) is escaped, converted via Markdown,
        /// normalized, and then concatenated to the base response. Returns the extended HTML string.
        /// </summary>
        private async Task<string> GetContentHTML(
            string content,
            Action<Action> invokeAsync,
            bool isStreamChunk = false,
            JsonElement attachments = default)
        {
            // Attachment markup is computed first so that both the truncated and the full return
            // paths append it.
            var attachmentsHtml = GetAttachmentHTML(attachments, invokeAsync);
            // -1 means no stream index is set yet. It then points at the last prompt, so Prompts
            // must not be empty.
            if (currentStreamIndex == -1)
            {
                currentStreamIndex = Prompts.Count - 1;
            }

            // Only the first large call for a prompt truncates. It stores the full text in
            // ContentBuffer and marks the prompt stripped, so later calls for the same prompt skip
            // this branch and return the full content.
            if (IsLargeContent(content) && !Prompts[currentStreamIndex].IsContentStripped)
            {
                if (!Prompts[currentStreamIndex].IsContentStripped)
                {
                    Prompts[currentStreamIndex].ContentBuffer = content;
                    Prompts[currentStreamIndex].IsContentStripped = true;
                }

                // IsLargeContent guarantees Length >= TempStoreRowCount, so Substring stays in
                // range. With a threshold of 500 and 800 characters, the first 500 are returned,
                // followed by the marker and the attachments.
                return content.Substring(0, TempStoreRowCount) + "<br>(more content available)" + attachmentsHtml;
            }

            // The timing and batch values are written through invokeAsync, and the index check
            // repeats inside the delegate.
            await Extensions.BlazorExtensions.ExecuteActionAsync(invokeAsync, delegate
            {
                if (currentStreamIndex == -1)
                {
                    currentStreamIndex = Prompts.Count - 1;
                }
                // A stripped prompt always uses the fastest settings: 4 ms timeout and throttle,
                // with batches of 50.
                if (Prompts[currentStreamIndex].IsContentStripped)
                {
                    timeOutMilliseconds = 4;
                    throttleDelay = 4;
                    renderBatchSize = 50;
                    return;
                }

                double contentLength = content.Length;
                // Longer content gets shorter delays: 700 characters gives 8 ms and 1200 gives 4
                // ms. Exactly 1000 still gives 8 ms because the test is strict.
                timeOutMilliseconds = contentLength > 1000 ? 4 : (contentLength > 500 ? 8 : 16);
                throttleDelay = contentLength > 1000 ? 4 : (contentLength > 500 ? 8 : 16);
                // Batch size grows with length: 2500 characters gives 75, 1300 gives 50, and
                // exactly 1200 gives 40.
                renderBatchSize = contentLength > 3000 ? 100 : contentLength > 2000 ? 75 : contentLength > 1200 ? 50 : 40;
            });
            return content + attachmentsHtml;
        }

        /// <summary>
        /// Determines whether the given content exceeds the allowed preview buffer size. If the input is null
        /// or shorter than the configured row-count threshold, the content is considered not “large.” Returns
        /// true when the content is long enough to trigger large-content optimizations.
        /// </summary>
        private bool IsLargeContent(string content)
        {
            // Null is never large, and a length equal to TempStoreRowCount already counts as
            // large.
            return content == null || content.Length < TempStoreRowCount ? false : true;
        }

        /// <summary>
        /// Returns true if the content (default checks last 10 chars) contains common
        /// TTS markdown markers such as **, *, _, or __.
        /// </summary>
        private bool ContainsSpeechMarkdownMarkers(string content, int tailLength = 10)
        {
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }
            int len = content.Length;
            // Only the last tailLength characters are inspected. With 25 characters and the
            // default of 10, the check starts at index 15, and shorter strings are checked whole.
            int start = len > tailLength ? len - tailLength : 0;
            string segment = content.Substring(start);
            // Testing single '*' and '_' also covers the doubled forms.
            return segment.Contains("*") || segment.Contains("_");
        }

        /// <summary>
        /// Strips Markdown/TTS symbols (**, __, *, _) from content.
        /// </summary>
        private string StripSpeechMarkdown(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            // Every '*' and '_' is removed, including underscores inside words such as file_name.
            return content.Replace("**", "").Replace("__", "").Replace("*", "").Replace("_", "");
        }

        private void UpdateResponseSpeakToolbarTooltips(int? index)
        {
        }

        /// <summary>
        /// Checks if the provided response contains a BODY tag; if it does, the BODY content is parsed as the active content and pre-processed.
        /// </summary>
        private string CheckForBodyTag(string response)
        {
            // Regular expression to match HTML <body> tags
            var bodyTagRegex = new System.Text.RegularExpressions.Regex("<body.*?>(.*?)</body>", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

            // Check if the response matches the <body> tag pattern
            var bodyTagMatch = bodyTagRegex.Match(response);

            // If a <body> tag is found, use the content inside it
            if (bodyTagMatch.Success && bodyTagMatch.Groups.Count > 1)
            {
                // Extract the content inside the <body> tag
                response = bodyTagMatch.Groups[1].Value.Trim();
            }

            // Without a match the input comes back unchanged. With one, only the trimmed content
            // between the first <body ...> and the next </body> is returned. Regex.Match throws on
            // a null response.
            return response;
        }

        /// <summary>
        /// Converts user-entered Markdown input into HTML for the AI Assist View, normalizes the result, and runs the internal
        /// prompt pre-processing pipeline. Returns the fully processed HTML ready for rendering.
        /// </summary>
        private string? ConvertPromptContent(string content, bool relocateAttachments = true)
        {
            // 1. Convert Markdown → HTML
            string? html = MarkdownConverter.ToHtml(content);

            // 2. Normalize output: add missing spaces in list headers, fix <br> spacing,
            //    and split content that is still inline (e.g. tables emitted as one paragraph).
            html = (!string.IsNullOrEmpty(html)) ? NormalizeOutputHTML(html!) : html;

            // 3. Run prompt-specific pre-processing (attachments injection, etc.)
            string displayHtml = PreProcessPrompt(html!);
            if (relocateAttachments)
            {
                displayHtml = RelocateAttachmentTokensFromHtml(displayHtml);
            }
            return displayHtml;
        }

        /// <summary>
        /// Converts the AI response to HTML and performs post-processing tasks including link attribute binding,
        /// output normalization, and code highlighting. Handles prompt content conversion and speak icon updates.
        /// Returns the processed HTML string.
        /// </summary>
        private async Task<string> ConvertToHTML()
        {
            // Handle prompt content conversion
            string displayHtml =ConvertPromptContent(CurrentPromptContent);
            // The response is stored before the background work starts, and that work reads
            // Prompts.Count - 1 again when it runs.
            Prompts[Prompts.Count - 1].Response = displayHtml;

            // Perform post-processing asynchronously
            _ = Task.Run(async () =>
            {
                // Bind link attributes
                await ExecuteActionAsync(BindLinkAttributes);

                // Normalize output and handle speak icon
                await ExecuteActionAsync(() =>
                {
                    UpdateResponseSpeakToolbarTooltips(Prompts.Count - 1);
                    NormalizeOutputAssistView();
                    StateHasChanged();
                });

                // Apply code highlighting if enabled
                if (EnableCodeHighlighting)
                {
                    // Highlighting starts only after the normalization step and the render request
                    // above have completed.
                    await CreateHighlighting();
                }
            });

            // The background task is not awaited, so this returns before link binding,
            // normalization and highlighting have run.
            return displayHtml;
        }

        /// <summary>
        /// Converts the prompt content into styled HTML and assigns it to the last entry in the Prompts collection for display.
        /// </summary>
        private string ConvertPromptContentToHtml(string content)
        {
            // Convert the prompt content to styled HTML and assign it to the last prompt for display
            Prompts[Prompts.Count - 1].Response = ConvertPromptContent(content);

            // Returns the value just stored on the last prompt.
            return Prompts[Prompts.Count - 1].Response;
        }

        /// <summary>
        /// Checks whether the given prompt content contains attachment tokens such as aai-image, aai-map, aai-youtube, or aai-audio.
        /// Returns true if any of these tags are present, indicating the presence of complex attachment formats.
        /// </summary>
        private bool IsComplexAttachments(string content)
        {
            // These are plain substring checks, so the names match anywhere in the text; iframe
            // tags are not counted.
            return content.Contains("aai-image") || content.Contains("aai-map") ||
                content.Contains("aai-youtube") || content.Contains("aai-audio");
        }

        /// <summary>
        /// Converts parsed attachment JSON elements into HTML blocks and appends them to the provided content string.
        /// Each attachment (map, image, audio, YouTube, or generic iframe) is rendered into a block and separated by <br> elements.
        /// </summary>
        private string GenerateAttachmentHTML(List<JsonElement> attachments, string response, Action<Action> invokeAsync)
        {
            var sb = new StringBuilder();
            int idx = 0;
            string attachmentMarkup = string.Empty;
            foreach (var attachmentElem in attachments)
            {
                // The markup from the previous element is passed back into GetBlock. idx counts
                // every element, including ones whose block is blank.
                attachmentMarkup = GetBlock(attachmentElem, idx++, attachmentMarkup, invokeAsync);
                // Blank blocks add nothing, not even a separator.
                if (string.IsNullOrWhiteSpace(attachmentMarkup)) continue;
                sb.Append(attachmentMarkup);
                // Every kept block is followed by one <br>, so two blocks give "A<br>B<br>".
                sb.Append("<br>");
            }

            if (string.IsNullOrWhiteSpace(response) && sb.Length == 0) return string.Empty;

            return sb.ToString();
        }
        #endregion
        #region Attachment

        /// <summary>
        /// Extracts ordered attachment payloads (aai-* HTML tokens any type) from the provided HTML string by mapping each token to its corresponding
        /// data-aai array entry.
        /// </summary>
        private List<JsonElement> ExtractAttachmentsFromHtml(string html)
        {
            var list = new List<JsonElement>();
            if (string.IsNullOrWhiteSpace(html)) return list;

            // Match each attachment-like HTML tag: aai-map, aai-image, aai-youtube, iframe, etc.
            var pattern = @"<(?<tag>aai-(?<type>map|image|youtube|audio)|iframe)\b[^>]*?(?:data-aai\s*=\s*""(?<dataAai>[^""]*)"")?[^>]*>(?<inner>.*?)</\k<tag>>";
            // The closing tag must repeat the opening name through \k<tag>, so self-closing or
            // unclosed tags are not matched.
            var rx = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var matches = rx.Matches(html);

            // The data-aai values are collected from the whole decoded document and paired with
            // tag matches by position. The nth match takes the nth value, whichever element
            // carries it.
            var dataAaiStrings = WebUtility.HtmlDecode(html).Split("data-aai=\"").Skip(1).Select(segment=>segment.Split("\"")[0]).ToList();

            int index = 0;
            foreach (Match m in matches)
            {
                // When there are fewer data-aai values than matched tags, the later tags get an
                // empty payload.
                var dataAai = index < dataAaiStrings.Count ? dataAaiStrings[index] : string.Empty;
                var typeAttr = m.Groups["type"].Value;
                var innerAttr = m.Groups["inner"].Value;
                var tag = m.Groups["tag"].Value;

                string? attachmentType = null;

                //Handle data-aai payloads for aai-* tokens (including aai-iframe):
                //Decode entities and extract the "type" property to enrich the final JSON.
                if (!string.IsNullOrWhiteSpace(dataAai))
                {
                    // Unparseable JSON leaves attachmentType null, and the tag name then decides
                    // the type.
                    try
                    {
                        using var jd = JsonDocument.Parse(dataAai);
                        var root = jd.RootElement;
                        if (root.ValueKind == JsonValueKind.Object)
                        {
                            // Existing attachment-specific logic
                            if (root.TryGetProperty("type", out var typeProp) && typeProp.ValueKind == JsonValueKind.String)
                            {
                                attachmentType = typeProp.GetString();
                            }
                        }
                        else if (root.ValueKind == JsonValueKind.Array)
                        {
                            // Fallback to original parsing for non-object arrays (defensive)
                            using var itemsDoc = JsonDocument.Parse(dataAai);
                            var items = itemsDoc.RootElement.EnumerateArray().ToList();
                            var item = items.FirstOrDefault();
                            var arrayDict = JsonSerializer.Deserialize<Dictionary<string, JsonElement?>>(dataAai);
                            if (arrayDict.TryGetValue("type", out var typeVal) && typeVal?.ValueKind == JsonValueKind.String)
                            {
                                attachmentType = typeVal?.GetString();
                            }
                        }
                    }
                    catch
                    {
                        //Ignore malformed JSON and continue with the raw extraction.
                    }
                }

                // Try to extract src/url from data-aai="..." first, else from inner content
                string? url = null;
                try
                {
                    var decoded = WebUtility.HtmlDecode(dataAai);
                    // Takes the first string-valued "src" or "url" property, matched
                    // case-insensitively on the decoded payload.
                    var m2 = Regex.Match(decoded, @"""(?:src|url)""\s*:\s*""([^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (m2.Success)
                    {
                        url = m2.Groups[1].Value;
                    }
                }
                catch
                {
                    //Ignore
                }

                // This fallback runs only when no src or url was found. The decoded inner text
                // must itself begin with an http or https URL, so leading whitespace or text
                // prevents a match.
                if (string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(innerAttr))
                {
                    var inner = WebUtility.HtmlDecode(innerAttr);
                    var m3 = Regex.Match(inner, @"^https?://[^\s<]+", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (m3.Success) url = m3.Groups[0].Value;
                }

                // Build a single-source-of-truth JSON for this attachment
                // Start from dataAai if it's an object, otherwise an empty object
                string baseJson = "{}";
                JsonValueKind rootKind;
                using (var docEl = JsonDocument.Parse(string.IsNullOrWhiteSpace(dataAai) ? "{}" : dataAai))
                    rootKind = docEl.RootElement.ValueKind;

                // Arrays or scalars in data-aai are not merged; only an object payload is kept as
                // the base.
                if (rootKind != JsonValueKind.Object)
                    baseJson = "{}";
                else
                    baseJson = dataAai; // serialized JSON object

                // Ensure we have an object to mutate
                Dictionary<string, JsonElement?> dict;
                try
                {
                    dict = JsonSerializer.Deserialize<Dictionary<string, JsonElement?>>(baseJson)
                            ?? new Dictionary<string, JsonElement?>();
                }
                catch
                {
                    dict = new Dictionary<string, JsonElement?>();
                }

                // Inject detected attachment type for all tag kinds
                var injectedType = attachmentType ?? InferTypeFromTagOrType(tag, typeAttr);
                // The type is always set. A string "type" from data-aai takes precedence over the
                // one inferred from the tag, and the Serialize round trip turns the string into a
                // JsonElement.
                dict["type"] = JsonSerializer.Deserialize<JsonElement>(JsonSerializer.Serialize(injectedType));

                // For youtube, prefer aai-youtube id attr last for robustness
                if (string.Equals(tag, "aai-youtube", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(injectedType, "youtube", StringComparison.OrdinalIgnoreCase))
                {
                    var id = TryExtractYoutubeId(dataAai, innerAttr) ?? url;
                    if (!string.IsNullOrWhiteSpace(id))
                    {
                        dict["id"] = JsonSerializer.Deserialize<JsonElement>(JsonSerializer.Serialize(id));
                        // The nulled url and src are dropped by WhenWritingNull below, leaving id
                        // as the only locator for YouTube entries.
                        dict["url"] = null;
                        dict["src"] = null;
                    }
                }

                // Serialize merged JSON object back to a JsonElement array
                var finalJson = JsonSerializer.Serialize(dict, new JsonSerializerOptions
                {
                    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
                });

                using var mergedDoc = JsonDocument.Parse(finalJson);
                // Every list entry is a one-element array wrapping the merged object, so two
                // matched tags give two entries shaped like [{...}].
                var displayArrayJson = JsonSerializer.Serialize(new[] { mergedDoc.RootElement });

                list.Add(JsonSerializer.Deserialize<JsonElement>(displayArrayJson));
                // index advances once per matched tag, so the output list has the same length and
                // order as the matches.
                index++;
            }

            return list;
        }

        /// <summary>
        /// Removes aai-* HTML tokens (and any duplicate <iframe> wrapper) from the provided HTML string and returns the normalized content.
        /// This ensures that custom attachment placeholders are stripped before rendering via Markdown or returning the final response.
        /// </summary>
        private static string StripAttachmentsFromHtml(string html)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                // Null becomes an empty string; whitespace-only input is returned unchanged.
                return html ?? string.Empty;
            }

            // Match bare aai-* attachment tags of any type, clincluding:
            // aai-map, aai-image, aai-youtube, aai-audio, iframe, etc.
            var attachmentTagRegex = new Regex(
                @"<(?<tag>aai-(?:map|image|youtube|audio)|iframe)\b[^>]*?/?>|</(?<endTag>aai-(?:map|image|youtube|audio)|iframe)\s*>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Match HTML at tags <p>, <br>, <div>
            var atHtmlTagRegex = new Regex(@"^<(?<tag>p|br|div)\b[^>]*?Markdown-Temporary-Html-Tag[^>]*?/?>$");

            var attachmentDivRegex = new Regex(
                @"<div\b[^>]*?\baai-(?:map|image|youtube|audio)\b[^>]*(?:>(.*?)</div>|/>)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Regular expression to match HTML tags
            var tagRegex = new Regex(@"</?(?<tag>\w+)[^>]*>"); // Matches both opening and closing tags

            // Use a stack to track unclosed tags
            var tagStack = new Stack<string>();

            // Attachment divs are removed with their contents first. The bare-tag pass after that
            // removes only the aai-* and iframe tags themselves, and any text between them stays.
            var normalized = html;

            // Step 1: it iteratively removes all case-insensitive attachment div blocks (aai-map, aai-image, aai-youtube, aai-audio) from the input HTML.

            int previousLength;
            // Repeats until the length stops changing, so wrapper divs exposed by an earlier
            // removal are removed too. The lazy inner match only reaches the first </div>.
            do
            {
                previousLength = normalized.Length;
                normalized = attachmentDivRegex.Replace(normalized, string.Empty);
            } while (normalized.Length != previousLength);

            // Step 2: It applies the regex to strip <aai-map>..</aai-map>, <aai-image>...</aai-image>, <aai-youtube>...</aai-youtube>, <aai-audio>...</aai-audio> and any <iframe>...</iframe>.
            normalized = attachmentTagRegex.Replace(normalized, string.Empty);

            // Step 3: it removes the special HTML placeholders <br>, <div>, and <p> tags 
            // that contain the custom class "Markdown-Temporary-Html-Tag".

            var builder = new StringBuilder(normalized);

            // 4) Split the input string into at-HTML tags and non-tag segments
            var segments = Regex.Split(builder.ToString(), @"(<[^>]+>)");

            // 5) Walk the segments and drop the atHtmlTagRegex
            var sb = new StringBuilder();
            foreach (var seg in segments)
            {
                // The pattern is anchored and case-sensitive, so only a whole tag carrying the
                // Markdown-Temporary-Html-Tag marker is dropped. Its closing </p> or </div> has no
                // marker and stays.
                if (seg.StartsWith("<") && atHtmlTagRegex.IsMatch(seg))
                {
                    continue;
                }
                sb.Append(seg);
            }
            normalized = sb.ToString();

            // Step 6: Match and process all HTML tags
            var tagMatches = tagRegex.Matches(sb.ToString());

            // A closing tag pops only when it matches the top of the stack; a non-matching closing
            // tag is ignored.
            foreach (Match match in tagMatches)
            {
                var tag = match.Groups["tag"].Value;
                var isClosingTag = match.Value.StartsWith("</");

                if (isClosingTag)
                {
                    // Pop the matching opening tag if found
                    if (tagStack.Count > 0 && tagStack.Peek() == tag)
                    {
                        tagStack.Pop();
                    }
                }
                else if (!match.Value.EndsWith("/>")) // Not a self-closing tag
                {
                    tagStack.Push(tag);
                }
            }

            // Step 7: Append missing closing tags
            while (tagStack.Count > 0)
            {
                // Tags pop innermost first, so "<p><b>x" becomes "<p><b>x</b></p>".
                var unclosedTag = tagStack.Pop();
                normalized = normalized + $"</{unclosedTag}>";
            }

            return normalized == null ? string.Empty : normalized;
        }

        /// <summary>
        /// Parses the provided attachments into structured AIAttachment records used to render downstream action blocks
        /// Handles multiple input formats (array, multi-rooted sequence, single object, or general JsonElement) and gracefully ignores malformed entries.
        /// </summary>
        private List<JsonElement> ParseAttachmentsForActionBlocks(JsonElement attachments)
        {
            var items = new List<JsonElement>();
            if (attachments.ValueKind == JsonValueKind.Array)
            {
                foreach (var elem in attachments.EnumerateArray())
                {
                    items.Add(elem);
                }
            }
            else if (attachments.ValueKind == JsonValueKind.Undefined && Prompts.Last().Attachments != null)
            {
                foreach (var raw in Prompts.Last().Attachments!)
                {
                    // Only non-blank string entries are read; other objects are skipped.
                    if (raw is not string s || string.IsNullOrWhiteSpace(s))
                    {
                        continue;
                    }
                    try
                    {
                        // Wrapping in brackets lets one stored string hold a single object or
                        // several comma-separated ones, so "{..},{..}" yields two items. Strings
                        // that still fail to parse are skipped by the catch.
                        using var docMulti = JsonDocument.Parse("[" + s + "]");
                        var arrEl = docMulti.RootElement;
                        if (arrEl.ValueKind != JsonValueKind.Array)
                        {
                            continue;
                        }
                        foreach (var el in arrEl.EnumerateArray())
                        {
                            // Each element is cloned because docMulti is disposed at the end of
                            // this iteration, and an uncloned JsonElement could no longer be read
                            // once returned.
                            items.Add(el.Clone());
                        }
                    }
                    catch
                    {
                    }
                }

            }
            else
            {
                // Any other kind, including a single object, is returned as one item.
                items.Add(attachments);
            }
            return items;
        }

        /// <summary>
        /// Returns the minimum height style string applied to an output container. 
        /// When isStreaming is true and the given index corresponds to the last item in Prompts, 
        /// returns an empty string; otherwise returns a CSS rule setting min-height to 200px.
        /// </summary>
        private string GetMinHeightStyle(int index)
        {
            return (isStreaming && index == Prompts.Count - 1) ? "" : "min-height: 200px;";
        }

        /// <summary>
        /// Updates the generated response HTML based on the attachment web search status, 
        /// appending or removing a warning note and optionally showing an info banner.
        /// </summary>
        private string SetWebSearchStatus(string? innerHTML)
        {
            // The note is appended for both UnableToFetch and SearchDifferently, while the info
            // warning flag is set only for SearchDifferently.
            bool showDataNote = AttachmentWebSearch == AttachmentWebSearchStatus.UnableToFetch ||
                            AttachmentWebSearch == AttachmentWebSearchStatus.SearchDifferently;
            _showInfoWarning = AttachmentWebSearch == AttachmentWebSearchStatus.SearchDifferently;

            if (showDataNote && innerHTML != null)
            {
                string markdown = AttachmentWebSearch == AttachmentWebSearchStatus.UnableToFetch ? DataNoteMarkdown :
                    SearchDifferentlyNoteMarkdown;
                innerHTML += $"\r\n\r\n{markdown}";
            }
            else if (Prompts[Prompts.Count - 2].Response!.Contains(DataNoteMarkdown) && innerHTML != null)
            {
                // Reached when no note is due but the previous prompt's response carried
                // DataNoteMarkdown, which requires at least two prompts. The two source phrases
                // are removed from the new response.
                innerHTML = innerHTML.Replace("_(using information from web search)_", "")
                    .Replace("_(using only model knowledge provided until your previous conversation)_", "");
            }

            if (!string.IsNullOrEmpty(innerHTML) && !string.IsNullOrEmpty(warningBannerArg?.IconCss) && !string.IsNullOrWhiteSpace(WarningMessage))
            {
                if (warningBannerContainer != null && !string.IsNullOrEmpty(WarningMessage))
                {
                    warningBannerContainer.ShowMessage(WarningMessage);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(innerHTML))
                {
                    // When there is content but no banner to show, the info warning is cleared,
                    // even if it was set above.
                    _showInfoWarning = false;
                }
            }

            return innerHTML ?? "";
        }

        /// <summary>
        /// Handles processing of regenerated responses by updating the specified prompt's Response and Attachments fields.
        /// If the attachments are present and valid, they are stored as a JSON array for later use; otherwise, 
        /// the Attachments field is set to null. This logic ensures that only properly formatted responses with 
        /// valid attachments are retained, maintaining consistency across the response history and its associated metadata.
        /// </summary>
        private void AssignAttachments(int index, string innerHTML, JsonElement attachmentsList)
        {
            // Response is updated only when a non-empty array is passed. Otherwise Attachments is
            // cleared and Response is left as it was.
            if (attachmentsList.ValueKind == JsonValueKind.Array && attachmentsList.GetArrayLength() > 0)
            {
                Prompts[index].Response = innerHTML;

                var attachmentstrings = new List<string>();
                foreach (var element in attachmentsList.EnumerateArray())
                {
                    // Serialize each element to a JSON string
                    string jsonString = JsonSerializer.Serialize(element);
                    attachmentstrings.Add(jsonString);
                }

                Prompts[index].Attachments = attachmentstrings;
            }
            else
            {
                Prompts[index].Attachments = null;
            }
        }

        #endregion
    }
}
