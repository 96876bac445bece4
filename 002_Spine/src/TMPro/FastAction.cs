/*
 * Four classes, for callbacks with zero to three arguments, each keep callbacks in the order they
 * were added, with no duplicates. A linked list holds the order, and a dictionary maps each
 * delegate to its list node, so Add and Remove find the node by lookup instead of scanning the
 * list. Call runs the callbacks from first to last.
 */
using System.Collections.Generic;
using System;
namespace TMPro
{
#region ACTION
	public class FastAction
	{
		/// <summary>
		/// Holds call order. Each node's value is also a key in lookup.
		/// </summary>
		LinkedList<Action> delegates = new LinkedList<Action>();
		/// <summary>
		/// Maps each delegate to its own node, so Remove can unlink it directly.
		/// </summary>
		Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();
		public void Add(Action rhs)
		{

			// Delegates compare by target and method, so adding the same method on the same object
			// again is ignored. A null rhs makes the dictionary throw.
			if(lookup.ContainsKey(rhs)) {
				return;
			}
			// AddLast returns the new node, which is stored so Remove can unlink it later.
			lookup[rhs] = delegates.AddLast(rhs);
		}
		public void Remove(Action rhs)
		{
			LinkedListNode<Action> node;
			if(lookup.TryGetValue(rhs, out node)) {
				// The entry is dropped from both collections together, which keeps them in step.
				// Removing a delegate that was never added does nothing.
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		public void Call()
		{
			// Calls run in the order they were added. Next is read before each call, so a callback
			// that removes itself does not end the loop.
			for (var current = delegates.First; current != null; ) {
				// A callback added during Call goes to the end of the list. If current is already
				// the last node, next is null, so the new callback first runs on the next Call.
				var next = current.Next;
				current.Value();
				current = next;
			}
		}
	}

	/// <summary>
	/// Same as FastAction, with one argument passed to every callback.
	/// </summary>
	public class FastAction<A>
	{
		LinkedList<Action<A>> delegates = new LinkedList<Action<A>>();
		Dictionary<Action<A>, LinkedListNode<Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();
		public void Add(Action<A> rhs)
		{
			
			if(lookup.ContainsKey(rhs)) {
				return;
			}
			lookup[rhs] = delegates.AddLast(rhs);
		}
		public void Remove(Action<A> rhs)
		{
			LinkedListNode<Action<A>> node;
			if(lookup.TryGetValue(rhs, out node)) {
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		public void Call(A a)
		{
			for (var current = delegates.First; current != null; ) {
				var next = current.Next;
				current.Value(a);
				current = next;
			}
		}
	}

	/// <summary>
	/// Same pattern, with two arguments passed to every callback.
	/// </summary>
	public class FastAction<A, B>
	{
		LinkedList<Action<A,B>> delegates = new LinkedList<Action<A, B>>();
		Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>> lookup = new Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>();
		public void Add(Action<A, B> rhs)
		{
			
			if(lookup.ContainsKey(rhs)) {
				return;
			}
			lookup[rhs] = delegates.AddLast(rhs);
		}
		public void Remove(Action<A, B> rhs)
		{
			LinkedListNode<Action<A, B>> node;
			if(lookup.TryGetValue(rhs, out node)) {
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		public void Call(A a, B b)
		{
			for (var current = delegates.First; current != null; ) {
				var next = current.Next;
				current.Value(a, b);
				current = next;
			}
		}
	}

	/// <summary>
	/// Same pattern, with three arguments passed to every callback.
	/// </summary>
	public class FastAction<A,B,C>
	{
		LinkedList<Action<A,B,C>> delegates = new LinkedList<Action<A, B,C>>();
		Dictionary<Action<A, B,C>, LinkedListNode<Action<A, B,C>>> lookup = new Dictionary<Action<A, B,C>, LinkedListNode<Action<A, B,C>>>();
		public void Add(Action<A, B,C> rhs)
		{
			
			if(lookup.ContainsKey(rhs)) {
				return;
			}
			lookup[rhs] = delegates.AddLast(rhs);
		}
		public void Remove(Action<A, B,C> rhs)
		{
			LinkedListNode<Action<A, B,C>> node;
			if(lookup.TryGetValue(rhs, out node)) {
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		public void Call(A a, B b, C c)
		{
			for (var current = delegates.First; current != null; ) {
				var next = current.Next;
				current.Value(a, b, c);
				current = next;
			}
		}
	}
#endregion
}
