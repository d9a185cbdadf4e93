using System.Threading.Tasks;

namespace tech.pritenix.welrovel.portal
{
    public class DialogService
    {
        // Event to handle confirmation request, passing the message to display in the modal
        public event Action<string, Action<bool>> OnConfirmationRequested;

        // This method initiates confirmation modal display with message and resolves after user responds
        public Task<bool> ShowConfirmationAsync(string message)
        {
            var tcs = new TaskCompletionSource<bool>();
            // The task completes only when a handler calls the callback. With no subscriber it
            // never completes. A second call of the callback throws, because SetResult may run
            // only once.
            OnConfirmationRequested?.Invoke(message, confirmed => tcs.SetResult(confirmed));
            return tcs.Task;
        }
    }
}
