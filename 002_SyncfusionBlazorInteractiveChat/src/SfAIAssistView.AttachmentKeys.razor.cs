using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Members of SfAIAssistView that its attachment list calls.
    /// </summary>
    public partial class SfAIAssistView
    {
        // Bytes per KB: sizes below it show as KB, larger ones are divided by its square to MB.
        private const double AttachmentSizeThreshold = 1024;

        // Enter or Space opens an attachment, or removes it on the remove button.
        private async Task HandleAttachmentKeyDown(KeyboardEventArgs args, Syncfusion.Blazor.Inputs.FileInfo fileData, int index, bool isRemove = false)
        {
            if (args.Key != "Enter" && args.Key != " ")
            {
                return;
            }
            if (isRemove)
            {
                await RemoveFile(fileData).ConfigureAwait(true);
            }
            else
            {
                await HandleAttachmentClick(fileData, index).ConfigureAwait(true);
            }
        }

        // The icon class of a file type, e.g. ".pdf" or "pdf" gives "e-file-pdf-icon".
        private static string FileTypeCssClass(string type) => "e-file-" + type.TrimStart('.').ToLowerInvariant() + "-icon";
    }
}
