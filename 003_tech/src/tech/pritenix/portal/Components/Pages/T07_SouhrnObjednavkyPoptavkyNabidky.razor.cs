/*
 * Holds the state of the page routed at /objednavka: visibility flags for several dialogs, an
 * optional asynchronous action that can be stored and awaited later, confirmation prompt texts,
 * two product grids and the selection used by a note dialog.
 */
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;
using Syncfusion.Blazor.Grids;
using System;
using System.Threading.Tasks;

namespace tech.pritenix.portal.Components.Pages
{
    [Route("/objednavka")]
    public partial class Page_T07_SouhrnObjednavkyPoptavkyNabidky : ProductFunctionsComponentWithUnitChange, IDisposable
    {

        private bool CONFIRMDIALOG_OZ_POPTAVKA_NOVA_VISIBLE = false;
        private bool CONFIRMDIALOG_OZ_POPTAVKA_MODIFIKOVANA_VISIBLE = false;
        private bool CONFIRMDIALOG_OZ_OBJEDNAVKA_NOVA_VISIBLE = false;
        private bool CONFIRMDIALOG_OZ_OBJEDNAVKA_MODIFIKOVANA_VISIBLE = false;
        private bool CONFIRMDIALOG_LOGISTIK_OBJEDNAVKA_NOVA_VISIBLE = false;
        private bool CONFIRMDIALOG_LOGISTIK_OBJEDNAVKA_MODIFIKOVANA_VISIBLE = false;

        private bool isConfirmationDialogVisible = false;

        /// <summary>
        /// Null means no action is stored; as a Func&lt;Task&gt;, it can be awaited when invoked.
        /// </summary>
        private Func<Task>? _pendingActionAsync;
        private const string csUSER_OBJEDNAT = "Opravdu chcete odeslat OBJEDNÁVKU?";
        private const string csUSER_POPTAT = "Opravdu chcete odeslat POPTÁVKU?";
        private const string csDELETE = "Opravdu chcete vymazat rozpracovanou objednávku/poptávku?";
        /// <summary>
        /// The null! initializer only silences the nullable warning, so the field stays null until
        /// assigned and using it earlier throws NullReferenceException.
        /// </summary>
        private SfGrid<ProductItem> GRID_POPTAVKA_LIST = null!;
        private SfGrid<ProductItem> GRID_OBJEDNAVKA_LIST = null!;
        private const string DismissedInfoPreferenceKey = "welrovel.order-summary.dismissed-info-signature";
        private DATA_Page_default_info_State? _infoState;
        private string? _dismissedInfoSignature;
        private bool _disposed;

        private bool IsNoteDialogVisible = false;
        /// <summary>
        /// Null when no product item is selected.
        /// </summary>
        private ProductItem? SelectedProductItemForNote;
        private bool IsOrderNote = false;

    }
}
