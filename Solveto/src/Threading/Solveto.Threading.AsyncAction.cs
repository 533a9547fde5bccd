/*
 * Packages a handler and its argument so the call can be posted to a SynchronizationContext and
 * run later wherever that context dispatches it. The base stores both and posts a private callback
 * that calls the abstract Fire. AsyncAction<T> implements Fire by invoking an Action<T> with the
 * argument, and its static FireAsync builds and posts one in a single call.
 */
using System;
using System.Threading;

namespace Solveto.Threading
{
    public abstract class AsyncAction<T, THandler>
    {
        private readonly THandler _Handler;
        private readonly T _Argument;

        public abstract void Fire();

        public AsyncAction(THandler handler, T arg)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            _Handler = handler;
            _Argument = arg;
        }

        protected THandler Handler { get { return _Handler; } }

        protected T Argument { get { return _Argument; } }

        public void FireAsync(SynchronizationContext context)
        {
            if (context == null) throw new ArgumentNullException("SynchronizationContext");
            // Post returns without waiting for Fire; the state is null because the callback reads
            // the handler and argument from this instance.
            context.Post(SendOrPostCallback, null);
        }

        private void SendOrPostCallback(object target)
        {
            Fire();
        }
    }

    public class AsyncAction<T> : AsyncAction<T, Action<T>>
    {
        public AsyncAction(Action<T> handler, T arg) : base(handler, arg) { }

        public override void Fire()
        {
            Handler(Argument);
        }

        /// <summary>
        /// Schedules an action to be executed asynchonously time using the given
        /// synchronization context.
        /// </summary>
        /// <typeparam name="T">Handler argument type</typeparam>
        /// <param name="context">Synchronization context.</param>
        /// <param name="handler">Callback action.</param>
        /// <param name="arg">Argument to callback.</param>
        public static void FireAsync(SynchronizationContext context, Action<T> handler, T arg)
        {
            var action = new AsyncAction<T>(handler, arg);
            action.FireAsync(context);
        }
    }
}
