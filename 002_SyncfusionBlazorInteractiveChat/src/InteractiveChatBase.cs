using System.Net;
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Shared rendering helpers of the chat components.
    /// </summary>
    internal class InteractiveChatBase
    {
        /// <summary>
        /// Returns a file icon labelled with the file's extension, e.g. "PDF" for "offer.pdf".
        /// </summary>
        internal MarkupString RenderFileTypeSvg(string fileName)
        {
            string name = fileName ?? string.Empty;
            int dot = name.LastIndexOf('.');
            string ext = dot >= 0 && dot < name.Length - 1 ? name.Substring(dot + 1).ToUpperInvariant() : "FILE";
            if (ext.Length > 4) ext = ext.Substring(0, 4);
            return new MarkupString("<svg class=\"e-file-type-icon\" width=\"24\" height=\"28\" viewBox=\"0 0 24 28\"><path d=\"M1 1h15l7 7v19H1z\" fill=\"none\" stroke=\"currentColor\"/>"
                + "<text x=\"12\" y=\"21\" font-size=\"6\" text-anchor=\"middle\" fill=\"currentColor\">" + WebUtility.HtmlEncode(ext) + "</text></svg>");
        }
    }
}
