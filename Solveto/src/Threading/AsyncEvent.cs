/*
 * Defers invoking an EventHandler so the caller does not wait for its subscribers. The public
 * FireAsync overloads pack handler, sender and arguments into a private instance, then queue it to
 * the given SynchronizationContext through Post or, when none is given, to the thread pool. The
 * queued worker casts the state back and calls the handler, logging any exception instead of
 * letting it leave the worker.
 */
using System;
using System.Threading;
using System.ComponentModel;

namespace Solveto.Threading
{
	public class AsyncEvent
	{
		private readonly EventHandler _Handler;
		private readonly object _Sender;
		private readonly EventArgs _EventArgs;

		/// <summary>
		/// All three arguments are required; a null one throws ArgumentNullException in the
		/// caller's thread, before anything is queued.
		/// </summary>
		private AsyncEvent(EventHandler handler, object sender, EventArgs e)
		{
			if(handler == null)
				throw new ArgumentNullException("handler");

			_Handler = handler;

			if(sender == null)
				throw new ArgumentNullException("sender");

			_Sender = sender;

			if(e == null)
				throw new ArgumentNullException("e");

			_EventArgs = e;
		}

		private void Fire()
		{
			_Handler(_Sender, _EventArgs);
		}

		public static void FireAsync(EventHandlerList handlers, string eventName, SynchronizationContext context, object sender, EventArgs e)
		{
			Delegate handler = handlers[eventName];
			// A name with no subscribers gives null, so nothing is queued.
			if(handler == null)
				return;//イベントハンドラ未登録

			EventHandler eh = handler as EventHandler;
			if(eh == null)
			{
				Logging.Fail("Events[{0}]={1}", eventName, handler);
				return;
			}

			FireAsync(eh, context, sender, e);
		}

		public static void FireAsync(EventHandler handler, SynchronizationContext context, object sender, EventArgs e)
		{
			AsyncEvent ae = new AsyncEvent(handler, sender, e);
			if(context != null)
			{
				Logging.Verbose("AsyncEvent.FireAsync: SynchronizationContext={0}", context);
				context.Post(FireAsyncWorker, ae);
			}
			else
			{
				Logging.Verbose("AsyncEvent.FireAsync: ThreadPool");
				ThreadPool.QueueUserWorkItem(FireAsyncWorker, ae);
			}
		}

		private static void FireAsyncWorker(object state)
		{
			try
			{
				Logging.Verbose("AsyncEvent.FireAsyncWorker: state={0}", state);
				Logging.Assert(state != null && state is AsyncEvent, "State={0}", state);//オブジェクトが引き渡されたこと
				AsyncEvent ae = (AsyncEvent)state;
				ae.Fire();
			}
			catch(Exception ex)
			{
				Logging.Fail(ex);
			}
		}
	}
}
