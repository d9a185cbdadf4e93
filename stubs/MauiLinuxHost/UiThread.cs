// Stand-in for the MAUI UI thread: one thread with a synchronization context, serving MAUI's IDispatcher, MainThread and the Blazor renderer.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace MauiLinuxHost
{
	sealed class UiThread : SynchronizationContext
	{
		readonly BlockingCollection<(SendOrPostCallback, object?)> queue = new();
		readonly Thread thread;
		public UiThread()
		{
			thread = new Thread(() =>
			{
				SetSynchronizationContext(this);
				foreach (var (d, s) in queue.GetConsumingEnumerable())
					try { d(s); } catch (Exception e) { Console.Error.WriteLine($"UI thread: {e}"); }
			}) { Name = "UI", IsBackground = true };
			thread.Start();
		}
		public bool IsCurrent => Thread.CurrentThread == thread;
		public override void Post(SendOrPostCallback d, object? state) => queue.Add((d, state));
		public override void Send(SendOrPostCallback d, object? state) { if (IsCurrent) d(state); else Run(() => { d(state); return Task.FromResult(0); }).GetAwaiter().GetResult(); }
		public override SynchronizationContext CreateCopy() => this;
		public void Post(Action a) => Post(_ => a(), null);

		public Task<T> Run<T>(Func<Task<T>> f)
		{
			if (IsCurrent)
				try { return f(); } catch (Exception e) { return Task.FromException<T>(e); }
			var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			Post(async () => { try { tcs.SetResult(await f()); } catch (Exception e) { tcs.SetException(e); } });
			return tcs.Task;
		}
	}

	sealed class UiDispatcher(UiThread ui) : IDispatcher, IDispatcherProvider
	{
		public bool IsDispatchRequired => !ui.IsCurrent;
		public bool Dispatch(Action action) { ui.Post(action); return true; }
		public bool DispatchDelayed(TimeSpan delay, Action action) { _ = Task.Delay(delay).ContinueWith(_ => ui.Post(action)); return true; }
		public IDispatcherTimer CreateTimer() => new UiTimer(ui);
		public IDispatcher? GetForCurrentThread() => this;
	}

	sealed class UiTimer(UiThread ui) : IDispatcherTimer
	{
		Timer? timer;
		public TimeSpan Interval { get; set; }
		public bool IsRepeating { get; set; } = true;
		public bool IsRunning => timer != null;
		public event EventHandler? Tick;
		public void Start()
		{
			Stop();
			var period = Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
			Timer? t = null;
			t = timer = new Timer(_ => ui.Post(() =>
			{
				if (timer != t) return;
				if (!IsRepeating) Stop();
				Tick?.Invoke(this, EventArgs.Empty);
			}), null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
		}
		public void Stop() { timer?.Dispose(); timer = null; }
	}

	sealed class BlazorUiDispatcher(UiThread ui) : Microsoft.AspNetCore.Components.Dispatcher
	{
		public override bool CheckAccess() => ui.IsCurrent;
		public override Task InvokeAsync(Action workItem) => ui.Run(() => { workItem(); return Task.FromResult(0); });
		public override Task InvokeAsync(Func<Task> workItem) => ui.Run(async () => { await workItem(); return 0; });
		public override Task<TResult> InvokeAsync<TResult>(Func<TResult> workItem) => ui.Run(() => Task.FromResult(workItem()));
		public override Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> workItem) => ui.Run(workItem);
	}
}
