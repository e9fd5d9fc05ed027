// Stand-in for the host's priority queue (Sage.PL.Common.Tools.PriorityQueue<T>): a binary heap
// ordered by the items' IComparable order.
using System;
using System.Collections.Generic;

namespace Sage.PL.Common.Tools
{
    /// <summary>
    /// Hands out the smallest item first; equal items come out in the order they were added
    /// (the only order its callers ask for: ascending and stable).
    /// </summary>
    public class PriorityQueue<T> where T : IComparable
    {
        private readonly List<(T Item, long Order)> heap = new List<(T, long)>();
        private long added;

        public PriorityQueue(bool ascending, bool stable)
        {
        }

        public int Count => this.heap.Count;

        public void Add(T item)
        {
            this.heap.Add((item, this.added++));
            for (int i = this.heap.Count - 1; i > 0 && this.Before(i, (i - 1) / 2); i = (i - 1) / 2)
            {
                this.Swap(i, (i - 1) / 2);
            }
        }

        public T Dequeue()
        {
            if (this.heap.Count == 0)
            {
                throw new InvalidOperationException("Kolejka jest pusta");
            }

            T first = this.heap[0].Item;
            this.heap[0] = this.heap[this.heap.Count - 1];
            this.heap.RemoveAt(this.heap.Count - 1);
            for (int i = 0; ;)
            {
                int best = i;
                foreach (int child in new[] { 2 * i + 1, 2 * i + 2 })
                {
                    if (child < this.heap.Count && this.Before(child, best))
                    {
                        best = child;
                    }
                }

                if (best == i)
                {
                    break;
                }

                this.Swap(i, best);
                i = best;
            }

            return first;
        }

        public void Clear() => this.heap.Clear();

        private bool Before(int a, int b)
        {
            int order = this.heap[a].Item.CompareTo(this.heap[b].Item);
            return order < 0 || (order == 0 && this.heap[a].Order < this.heap[b].Order);
        }

        private void Swap(int a, int b) => (this.heap[a], this.heap[b]) = (this.heap[b], this.heap[a]);
    }
}
