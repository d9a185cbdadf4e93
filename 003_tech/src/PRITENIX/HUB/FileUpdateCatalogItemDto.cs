namespace PRITENIX.HUB;

/// <summary>
/// One file offered for update, with its version, extension, SHA-256 and size.
/// </summary>
public class FileUpdateCatalogItemDto
{
	public string ArtifactId { get; set; } = string.Empty;
	public string VersionId { get; set; } = string.Empty;
	public string Extension { get; set; } = string.Empty;
	public string Sha256 { get; set; } = string.Empty;
	public long SizeBytes { get; set; }
}
