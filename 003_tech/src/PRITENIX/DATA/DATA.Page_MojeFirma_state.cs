/*
 * Holds editable and read-only company record fields for a page built on the shared info page
 * state, as plain strings and flags. Only TextovaAdresa raises a change notification when set.
 * Every other property is a bare auto-property, so views bound to them are not told when they
 * change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Text.Json;
#pragma warning disable CS8618 // Non-nullable property must contain a non-null value when exiting constructor. Consider declaring as nullable.
namespace PRITENIX.DATA
{
    public class Page_CompanyData_State : DATA_Page_default_info_State, IPage_MojeFirma_State
    {
        // FIREMNI UDAJE (AKTIVNI/MOZNO EDITOVAT v BLOKU SALY OZ)
        public string Firma { get; set; } = string.Empty;
        public string Jmeno { get; set; } = string.Empty;
        public string Ulice { get; set; } = string.Empty;
        public string Obec { get; set; } = string.Empty;
        public string PSC { get; set; } = string.Empty;
        public string Telefon { get; set; } = string.Empty;
        public string IC { get; set; } = string.Empty;
        public string DIC { get; set; } = string.Empty;

        // FIREMNI UDAJE (PASIVNI v BLOKU SALY OZ)
        public string KomiseText { get; set; } = string.Empty;
        /// <summary>
        /// The three bool flags default to false, and their text partners default to an empty
        /// string.
        /// </summary>
        public bool KomiseLog { get; set; }
        public string VydejkyText { get; set; } = string.Empty;
        public bool VydejkyLog { get; set; }
        public string PokusyText { get; set; } = string.Empty;
        public bool PokusyLog { get; set; }
        
        private string textovaAdresa = string.Empty;
        public string TextovaAdresa
        {
            get => textovaAdresa;
            // This notifies on every assignment, even when the value is unchanged. The name is
            // passed as a literal, so it must match the property name exactly.
            set
            {
                textovaAdresa = value;
                OnPropertyChanged("TextovaAdresa");
            }
        }

        public string IndiPodm { get; set; } = string.Empty;

        /// <summary>
        /// There is no initializer, so this is null until assigned.
        /// </summary>
        public string DismissedInfoSignature { get; set; }

        public string Email { get; set; } = string.Empty;

        public string Zastupce_Name { get; set; } = string.Empty;
        public string Zastupce_Email { get; set; } = string.Empty;
        public string Zastupce_Phone { get; set; } = string.Empty;
    }
}
