/*
 * Wraps a generic Queue so that each read or change runs under one shared lock object, which keeps
 * calls from different threads from interleaving inside the queue.
 */
using System.Collections.Generic;

namespace DeltaDNA
{
    internal class ConcurrentQueue<T>
    {
        private readonly object queueLock = new object();
        private Queue<T> queue = new Queue<T>();

        public ConcurrentQueue()
        {

        }

         public int Count
        {
            get
            {
                lock (queueLock) return queue.Count;
            }
        }

        public T Peek()
        {
            lock (queueLock) return queue.Peek();
        }

        public void Enqueue(T obj)
        {
            lock (queueLock) queue.Enqueue(obj);
        }

        /// <summary>
        /// Like Peek, this throws InvalidOperationException when the queue is empty, as
        /// Queue&lt;T&gt; does.
        /// </summary>
        public T Dequeue()
        {
            lock (queueLock) return queue.Dequeue();
        }

        public void Clear()
        {
            lock (queueLock) queue.Clear();
        }
    }
}
