/*
 * Opens an outbound named pipe on the local machine, waits without a timeout until a server
 * accepts, writes the message as UTF-8, and closes the pipe on disposal.
 */
using System.IO.Pipes;
using System.Text;

namespace PRITENIX.Service
{
    public class PipeClientService
    {
        public async Task SendMessageToPipeAsync(string pipeName, string message)
        {
            using var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out);
            await client.ConnectAsync();

            using var writer = new StreamWriter(client, Encoding.UTF8) { AutoFlush = true };
            await writer.WriteAsync(message);
        }
    }
}
