/*
 * Passes show and hide requests to whichever component subscribes to its two events, without
 * displaying anything itself.
 */
#nullable enable

namespace PRITENIX.Service;

public sealed class FileViewerService
{
    public event Func<FileViewerRequest, Task>? ShowRequested;
    public event Func<Task>? HideRequested;

    public Task ShowAsync(
        byte[] bytes,
        string title,
        string? mimeType = null,
        double pdfScale = 1.25,
        string? basePath = null)
    {
        // Null or empty content, like a missing subscriber, completes at once without raising the
        // event.
        if (bytes is null || bytes.Length == 0)
        {
            return Task.CompletedTask;
        }

        // With several subscribers, only the last handler's task is returned.
        return ShowRequested is null
            ? Task.CompletedTask
            : ShowRequested(new FileViewerRequest(bytes, title, mimeType, pdfScale, basePath));
    }

    public Task HideAsync()
    {
        return HideRequested?.Invoke() ?? Task.CompletedTask;
    }
}

public sealed record FileViewerRequest(
    byte[] Bytes,
    string Title,
    string? MimeType,
    double PdfScale,
    string? BasePath);
