/*
 * Interface with paired calls to start and stop listening for keyboard input.
 */
namespace PRITENIX.keyboardListener
{
    public interface IKeyboardListenerService
    {
        void StartListening();
        void StopListening();
    }
}
