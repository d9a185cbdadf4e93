/*
 * Shows the app only after the mobile update check allows it, and re-renders when the update
 * service reports a change; OnInitialized subscribes and Dispose unsubscribes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using tech.pritenix.portal.Components.Layout;

namespace tech.pritenix.portal.Components
{
    public partial class Routes : ComponentBase, IDisposable
    {
        [Inject] private PRITENIX.AppUpdates.IMobileAppUpdateService UpdateService { get; set; } = null!;
        private bool _disposed;

        /// <summary>
        /// True when update checks are unsupported, or when a check has finished with any status
        /// other than Required.
        /// </summary>
        private bool CanRenderApplication
            => !UpdateService.IsSupported ||
               (UpdateService.State.HasCompletedCheck && UpdateService.State.Status != PRITENIX.AppUpdates.MobileAppUpdateStatus.Required);

        protected override void OnInitialized()
        {
            UpdateService.StateChanged += OnUpdateStateChanged;
        }

        private void OnUpdateStateChanged(object? sender, EventArgs args)
        {
            if (_disposed)
            {
                return;
            }

            // The event may fire off the renderer's thread, so the re-render goes through
            // InvokeAsync and disposal is checked again inside.
            _ = InvokeAsync(() =>
            {
                if (!_disposed)
                {
                    StateHasChanged();
                }
            });
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // Set before unsubscribing so that a callback already queued skips rendering.
            _disposed = true;
            UpdateService.StateChanged -= OnUpdateStateChanged;
        }
    }
}
