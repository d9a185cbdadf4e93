/*
 * Holds the per-instance state of a generic product page component, whose page-state type must
 * derive from the default product base, covering search cancellation, the grid, pending desktop
 * detail restoration and the mobile detail view. Nullable context is enabled, so the fields marked
 * with ? may be null.
 */
#nullable enable

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using PRITENIX.DATA;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Notifications;

using PageState_default_product_base = PRITENIX.DATA.IPage_default_product_base;
using tech.pritenix.portal.Components.Layout;
using tech.pritenix.portal;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class COMPONENT_ProductPageV9<TPageState> : ProductFunctionsComponentWithUnitChange, IDisposable
        where TPageState : PageState_default_product_base
    {
        private bool _disposed;
        private INotifyPropertyChanged? _infoState;
        private string? _dismissedInfoSignature;

        /// <summary>
        /// Null until a source is created; cancelling it signals any work holding its token to
        /// stop.
        /// </summary>
        private CancellationTokenSource? _searchCts;
        private int _searchSeq = 0;
        private IJSObjectReference? _cryptoJs;
        /// <summary>
        /// The default! initializer only silences the nullable warning, so the field stays null
        /// until assigned, and member access before then throws.
        /// </summary>
        private SfGrid<ProductItem> GRID_List = default!;
        private SfTextBox? searchBoxRef;
        private const int MobileBatchSize = 30;
        private const int DesktopBatchSize = 50;
        /// <summary>
        /// Nullable, so null can mean no details are pending restoration.
        /// </summary>
        private IReadOnlyList<ProductItem>? _desktopDetailsPendingRestore;
        private bool _suppressDesktopDetailEvents;
        private bool _restoringDesktopDetails;
        private bool _isDesktopGridReady;
        private ProductItem? _mobileDetailItem;
        private bool _mobileDetailVisible;
        private int _mobileDetailVersion;
        private bool _searchFocusedOnce;
        
        const int WasmChunkSize = 400;
    }
}
