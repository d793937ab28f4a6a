/*
 * Fire-and-forget helpers for running work off the calling thread. Parallel starts one
 * asynchronous delegate call per index, item or action and returns without waiting. Task queues an
 * action on the thread pool. Task<T> runs a function asynchronously, stores its result and sets a
 * completion flag, which ContinueWith waits on before handing the task to a callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SolraDex.Framework.Threading.Tasks
{
    public class Parallel
    {
        public static void For(int fromInclusive, int toExclusive, Action<int> action)
        {
            for (int i = fromInclusive; i < toExclusive; i++)
            {
                // BeginInvoke returns at once and EndInvoke is not called here, so the caller
                // neither waits for the calls nor sees their exceptions, and the order in which
                // they finish is not defined.
                action.BeginInvoke(i, null, null);
            }
        }

        public static void ForEach(System.Collections.IEnumerable source, Action<Object> action)
        {
            foreach (var item in source)
            {
                action.BeginInvoke(item, null, null);
            }
        }

        public static void ForEach<T>(System.Collections.Generic.IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action.BeginInvoke(item, null, null);
            }
        }

        public static void Invoke(params Action[] actions)
        {
            foreach (var action in actions)
            {
                action.BeginInvoke(null, null);
            }
        }
    }

    public class Task
    {
        public Task(Action action)
        {
            // Wraps the parameterless action so both constructors store the same Action<Object>
            // that Start queues. The pool passes null as state, and this wrapper ignores it.
            Action<Object> waitCallback = (obj) => { action(); };
            _waitCallback = waitCallback;
        }

        private Action<Object> _waitCallback = null;

        public Task(Action<Object> action)
        {
            _waitCallback = action;
        }

        public void Start()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(_waitCallback.Invoke));
        }
    }

    public class Task<T>
    {
        private Func<T> _waitCallback = null;
        /// <summary>
        /// Volatile, so the loop in ContinueWith sees the flag written on the pool thread after
        /// _result is set.
        /// </summary>
        private volatile bool _isComplete = false;
        private T _result;

        public Task(Func<T> action)
        {
            _waitCallback = action;
        }

        public void Start()
        {
            _waitCallback.BeginInvoke(new AsyncCallback(AsyncCallback), null);
        }

        private void AsyncCallback(IAsyncResult result)
        {
            if (result.IsCompleted)
            {
                // EndInvoke rethrows, on the pool thread, any exception the function threw. In
                // that case the exception is caught, Result stays default(T) and the task completes.
                try
                {
                    _result=_waitCallback.EndInvoke(result);
                }
                catch (Exception)
                {
                }
                _isComplete = true;
            }
        }

        public void ContinueWith(Action<Task<T>> action)
        {
            // Holds the calling thread in a busy loop until the function finishes, then invokes
            // action asynchronously with this task so that Result can be read inside it.
            while (true)
            {
                if (_isComplete)
                {
                    action.BeginInvoke(this, (result) =>
                    {
                        action.EndInvoke(result);
                    }, null);
                    break;
                }
            }
        }

        public T Result
        {
            get
            {
                return _result;
            }
        }
    }
}
