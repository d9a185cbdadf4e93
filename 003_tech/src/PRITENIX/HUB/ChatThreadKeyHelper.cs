/*
 * Encodes a document thread as doc_{type}_{companyId}_{escaped documentId} and parses back either
 * that form or a colon-separated doc:type:companyId:documentId form. The company ID is written and
 * read with invariant culture, so keys do not depend on locale.
 */
using System.Globalization;

namespace PRITENIX.HUB;

// Builds and parses chat thread keys.
public static class ChatThreadKeyHelper
{
    public static string ForObjednavka(int companyId, string documentId)
        => Build("obj", companyId, documentId);

    public static string ForPoptavka(int companyId, string documentId)
        => Build("pop", companyId, documentId);

    public static bool TryParse(string threadId, out string docType, out int companyId, out string documentId)
    {
        docType = string.Empty;
        companyId = 0;
        documentId = string.Empty;

        if (string.IsNullOrWhiteSpace(threadId))
            return false;

        // Splitting into at most four pieces keeps any underscores of the document ID in parts[3].
        // For example, doc_obj_12_A_B gives type obj, company 12 and document A_B.
        var parts = threadId.Split('_', 4, StringSplitOptions.None);
        if (parts.Length == 4 && string.Equals(parts[0], "doc", StringComparison.Ordinal)
            && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out companyId))
        {
            docType = parts[1];
            // Reverses the escaping done in Build, so the ID comes back exactly as it was passed
            // in.
            documentId = Uri.UnescapeDataString(parts[3]);
            return true;
        }

        // This colon form needs exactly four pieces, so a colon inside the document ID makes
        // parsing fail. Its document ID is returned without unescaping.
        parts = threadId.Split(':', StringSplitOptions.None);
        if (parts.Length != 4)
            return false;
        if (!string.Equals(parts[0], "doc", StringComparison.Ordinal))
            return false;
        if (!int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out companyId))
            return false;

        docType = parts[1];
        documentId = parts[3];
        return true;
    }

    private static string Build(string docType, int companyId, string documentId)
        => $"doc_{docType}_{companyId.ToString(CultureInfo.InvariantCulture)}_{Uri.EscapeDataString(documentId ?? string.Empty)}";
}
