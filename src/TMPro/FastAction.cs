/*
 * Multicast callback lists for zero, one or two arguments. Each list keeps its delegates in a
 * linked list in the order they were added, plus a dictionary from each delegate to its node. The
 * dictionary lets Add reject duplicates and lets Remove unlink a node without searching the list.
 * Call runs the delegates in list order.
 */
using System;
using System.Collections.Generic;

namespace TMPro
{
    public class FastAction
    {
        /// <summary>
        /// Holds the call order: new delegates are appended at the end.
        /// </summary>
        private LinkedList<Action> delegates = new LinkedList<Action>();

        /// <summary>
        /// Keys use delegate equality, so the same method on the same target counts as a duplicate.
        /// </summary>
        private Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();

        public void Add(Action rhs)
        {
            // Duplicates are ignored, so each distinct delegate runs at most once per Call.
            if (lookup.ContainsKey(rhs))
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action rhs)
        {
            LinkedListNode<Action> node;
            // Removing a delegate that was never added does nothing.
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call()
        {
            // A delegate added during Call is appended and reached in the same pass. A delegate
            // that removes itself leaves its node without a next one, so the next is read first.
            for (LinkedListNode<Action> current = delegates.First, next = null; current != null; current = current.List != null ? current.Next : next)
            {
                next = current.Next;
                current.Value();
            }
        }

    }

    public class FastAction<A>
    {
        private LinkedList<Action<A>> delegates = new LinkedList<Action<A>>();
        private Dictionary<Action<A>, LinkedListNode<Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();

        public void Add(Action<A> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A> rhs)
        {
            LinkedListNode<Action<A>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a)
        {
            // Uses the same traversal as the non-generic Call, so removal and addition during a
            // call behave the same way.
            for (LinkedListNode<Action<A>> current = delegates.First, next = null; current != null; current = current.List != null ? current.Next : next)
            {
                next = current.Next;
                current.Value(a);
            }
        }
    }

    public class FastAction<A, B>
    {
        private LinkedList<Action<A, B>> delegates = new LinkedList<Action<A, B>>();
        private Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>> lookup = new Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>();

        public void Add(Action<A, B> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A, B> rhs)
        {
            LinkedListNode<Action<A, B>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b)
        {
            // Uses the same traversal as the non-generic Call, with both arguments passed to each
            // delegate.
            for (LinkedListNode<Action<A, B>> current = delegates.First, next = null; current != null; current = current.List != null ? current.Next : next)
            {
                next = current.Next;
                current.Value(a, b);
            }
        }
    }
}
