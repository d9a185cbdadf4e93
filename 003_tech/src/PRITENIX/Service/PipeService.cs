/*
 * Runs a named-pipe server loop that accepts one client at a time and reads everything that client
 * writes until it closes its end. It then raises MessageReceived with that text and disconnects,
 * and a fresh server is created for the next client. The loop ends once the token is cancelled; a
 * cancelled wait for a connection throws OperationCanceledException.
 */
using System.IO.Pipes;
using System.Threading;

namespace PRITENIX.Service
{
	public class PipeService
	{
        public event Func<string, Task>? MessageReceived;
        public async Task StartNamedPipeServerLoopAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                using var server = new NamedPipeServerStream(
                    "WELROVEL portál",
                    PipeDirection.InOut,
                    1,
                    OperatingSystem.IsWindows() ? PipeTransmissionMode.Message : PipeTransmissionMode.Byte, // Message jen na Windows
                    PipeOptions.Asynchronous);

                Console.WriteLine("Waiting for a connection...");
                await server.WaitForConnectionAsync(token);

                using var reader = new StreamReader(server, System.Text.Encoding.UTF8);
                var message = await reader.ReadToEndAsync();
                MessageReceived?.Invoke(message);
                Console.WriteLine("Received: " + message);

                server.Disconnect();
            }
        }
    }
}
