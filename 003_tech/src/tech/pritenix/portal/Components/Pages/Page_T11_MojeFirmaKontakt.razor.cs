/*
 * Code-behind that takes its page-state object from the injected GlobalData and re-renders
 * whenever that state raises PropertyChanged. Dispose detaches the handler.
 */
using PRITENIX.HUB;
using System.ComponentModel;
using System.Net.Mail;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T11_MojeFirmaKontakt : ComponentBase, IDisposable
    {
        [Inject] private GlobalData _globalData { get; set; } = default!;

        private IPage_MojeFirma_State _PageState = default!;

        protected override void OnInitialized()
        {
            _PageState = _globalData._Page_MojeFirma_State;
            _PageState.PropertyChanged += OnPageStateChanged;
        }

        /// <summary>
        /// InvokeAsync marshals the re-render onto the component's dispatcher, whatever thread
        /// raised the change, and the task is discarded.
        /// </summary>
        private void OnPageStateChanged(object? sender, PropertyChangedEventArgs e) => _ = InvokeAsync(StateHasChanged);

        public void Dispose() => _PageState.PropertyChanged -= OnPageStateChanged;
    }
}
