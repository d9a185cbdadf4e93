/*
 * Plain company record of four string fields, each defaulting to an empty string so none is null
 * after construction.
 */
namespace PRITENIX.HUB;

public class CompanyInfo()
{
    public string ObchodniJmeno { get; set; } = String.Empty;
    public string Ico { get; set; } = String.Empty;
    public string Dic { get; set; } = String.Empty;
    public string TextovaAdresa { get; set; } = String.Empty;
}
