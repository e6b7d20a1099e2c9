// Part of the phone (no Android counterpart as such): the one UI thread. Posted work waits in a queue;
// Run executes an action and then the posted work until no async void operation is outstanding.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.Phone
{
	public sealed class UiThread : SynchronizationContext
	{
		public static UiThread Instance { get; } = new UiThread();

		readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
		int _outstanding;

		UiThread() { }

		public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Current == this) { d(state); return; }
			using (var done = new ManualResetEventSlim())
			{
				Post(s => { try { d(s); } finally { done.Set(); } }, state);
				done.Wait();
			}
		}

		public override SynchronizationContext CreateCopy() => this;

		public override void OperationStarted() => Interlocked.Increment(ref _outstanding);

		public override void OperationCompleted()
		{
			Interlocked.Decrement(ref _outstanding);
			_queue.Add(() => { });
		}

		/// <summary>Runs the work posted meanwhile, the action on this thread, then the posted work until none is queued and no async
		/// void operation is outstanding (or the timeout passes). The first exception ends the run.</summary>
		public void Run(Action action, TimeSpan timeout)
		{
			var previous = Current;
			SetSynchronizationContext(this);
			try
			{
				while (_queue.TryTake(out var pending)) pending();
				action();
				var deadline = DateTime.UtcNow + timeout;
				while (true)
				{
					if (_queue.TryTake(out var work)) { work(); continue; }
					if (Volatile.Read(ref _outstanding) <= 0) break;
					var left = deadline - DateTime.UtcNow;
					if (left <= TimeSpan.Zero) throw new TimeoutException("The app is still busy.");
					if (_queue.TryTake(out work, left)) work();
				}
			}
			finally
			{
				SetSynchronizationContext(previous);
			}
		}

		/// <summary>Drops queued work and outstanding counts (a fresh phone).</summary>
		internal void Reset()
		{
			while (_queue.TryTake(out _)) { }
			_outstanding = 0;
		}
	}
}
