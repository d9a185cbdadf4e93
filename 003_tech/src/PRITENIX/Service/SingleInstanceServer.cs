using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PRITENIX.Service
{
	/// <summary>
	/// Single instance server (pipe + mutex) – volně bindovaný na konkrétní aplikaci přes uniqueName.
	/// </summary>
	public sealed class SingleInstanceServer : IDisposable
	{
		/// <summary>
		/// Both names are derived from uniqueName, so processes that use the same uniqueName find
		/// each other's mutex and pipe.
		/// </summary>
		private readonly string _mutexName;
		private readonly string _pipeName;

		private Mutex? _mutex;
		private bool _disposed;

		public event Action<string>? OnNewInstanceMessage;

		/// <summary>
		/// Je aktuální proces první instance aplikace?
		/// </summary>
		public bool IsFirstInstance { get; private set; }

		/// <summary>
		/// Název pipu (pro diagnostiku).
		/// </summary>
		public string PipeName => _pipeName;

		/// <summary>
		/// Název mutexu (pro diagnostiku).
		/// </summary>
		public string MutexName => _mutexName;

		/// <summary>
		/// Jedinečné jméno – volně bindované na specifickou aplikaci.
		/// </summary>
		public SingleInstanceServer(string uniqueName)
		{
			_mutexName = uniqueName + "_MUTEX";
			_pipeName = uniqueName + "_PIPE";
		}

		/// <summary>
		/// Zkusí získat mutex. Pokud se povede, jsme první instance. Co to je mutex?
		/// https://msdn.microsoft.com/en-us/library/system.threading.mutex(v=vs.110).aspx
		/// </summary>
		public bool InitializeAsSingleInstance()
		{
			// With initiallyOwned true, only the process that creates the name owns the mutex. If
			// the name already exists, a Mutex is still returned, but it is not owned and
			// isCreatedNew is false.
			_mutex = new Mutex(true, _mutexName, out bool isCreatedNew);
			IsFirstInstance = isCreatedNew;
			return isCreatedNew;
		}

		/// <summary>
		/// 🔥 Bezpečné poslání argumentů z druhé instance do první.
		/// Nepředpokládá, že první instance čte asynchronně.
		/// </summary>
		public async Task<bool> SendArgsToMainInstanceAsync(
			string argsLine,
			int timeoutMs = 4000,
			CancellationToken ct = default)
		{
			try
			{
				// ✅ stejné jméno pipe jako na serveru,to bude binding jen pro specifickou aplikaci
				using var client = new NamedPipeClientStream(
					serverName: ".",                     // local computer
					pipeName: _pipeName,                 // ✅ exactly same as server
					direction: PipeDirection.Out,
					options: PipeOptions.Asynchronous);

				// The connect is ended by either the caller's token or the timeout, which is 4000
				// ms by default.
				using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
				cts.CancelAfter(timeoutMs);

				await client.ConnectAsync(cts.Token).ConfigureAwait(false);
				// No newline or length prefix is written. The reader sees the end of the message
				// when disposal closes the pipe.
				using var writer = new StreamWriter(client, Encoding.UTF8) { AutoFlush = true };

				await writer.WriteAsync(argsLine ?? string.Empty).ConfigureAwait(false);
				return true;
			}
			catch (OperationCanceledException)
			{
				// Every failure becomes false, so callers never get an exception from this method.
				return false;
				// timeout / cancel
			}
			catch (IOException)
			{
				// typicky: no server, pipe busy, etc.
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Uvolní mutex a jeho zdroje.
		/// </summary>
		public void Dispose()
		{
			// A second Dispose returns immediately.
			if (_disposed) return;
			try
			{
				// Only the first instance owns the mutex. A release from a thread that doesn't own
				// it throws; the error is swallowed so the mutex is still disposed.
				if (IsFirstInstance && _mutex is not null)
				{
					try
					{
						_mutex.ReleaseMutex();
					}
					catch
					{
					}
				}

				_mutex?.Dispose();
			}
			finally
			{
				_disposed = true;
				GC.SuppressFinalize(this);
			}
		}
	}
}
