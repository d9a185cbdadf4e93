/*
 * Declares the fields of the Blazor page component routed at /poweruser, which also implements
 * IDisposable. They hold references to a Syncfusion grid, search box and note text area, flags for
 * grid and search-focus state, search debounce bookkeeping with a 300 ms delay, a sort comparer,
 * and a pending company switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using PRITENIX.DATA;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;


namespace tech.pritenix.portal.Components.Pages
{
    [Route("/poweruser")]
    public partial class Page_T02_PowerUser : ProductFunctionsComponent, IDisposable
    {

        SfGrid<CompanyItem> GRID_List;
        IPage_PowerUser_State _PageState;
        bool _isRefreshingCustomers;
        private bool _isCustomerGridReady;
        private bool _isCustomerLayoutChanging;
        private SfTextBox searchBoxRef;
        bool bShowSpinnerInUserGrid;
        /// <summary>
        /// Token source, with the two sequence counters, for cancelling search work.
        /// </summary>
        private System.Threading.CancellationTokenSource _searchCts;
        private long _debounceSeq;
        private long _applySeq;
        private const int SearchDebounceMs = 300;
        private bool _focusSearchRequested;
        private int _focusRetries;
        private SfTextArea internalNoteInputRef;
        private IComparer<object> _roleAwareSortComparer;
        private const int CriticalAgeDays = 7;
        /// <summary>
        /// These three fields together record a requested company switch: the target company, a URL
        /// and a flag.
        /// </summary>
        private CompanyItem _pendingSwitchCompany;
        private string _pendingSwitchUrl;
        private bool _pendingSwitchRequested;

    }
}
