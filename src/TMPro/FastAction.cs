/*
 * Keeps ordered lists of callbacks without duplicates, in four versions for zero to three
 * arguments. The linked list holds the call order, and the dictionary maps each delegate to its
 * node so Remove finds it without a scan. Add appends only delegates not already present by
 * delegate equality, Remove of an absent delegate does nothing, and Call runs the callbacks in
 * insertion order.
 */
using System;
using System.Collections.Generic;

namespace TMPro
{

	public class FastAction
	{
		LinkedList<Action>								delegates = new LinkedList<Action>();
		Dictionary<Action, LinkedListNode<Action>>		lookup = new Dictionary<Action, LinkedListNode<Action>>();
				
		/// <summary>
		/// A duplicate keeps its original position rather than moving to the end. A null delegate
		/// throws from the dictionary lookup.
		/// </summary>
		public void Add(Action rhs)
		{
			if(lookup.ContainsKey(rhs))
				return;

			lookup[rhs] = delegates.AddLast(rhs);
		}
		
		public void Remove(Action rhs)
		{
			LinkedListNode<Action> node = null;
			
			// Both structures are updated together, so they always hold the same delegates.
			if(lookup.TryGetValue(rhs, out node))
			{
				lookup.Remove(rhs);
				delegates.Remove(node);
			} 
		}
		
		/// <summary>
		/// Next is read before the callback runs, so a callback may remove itself. An exception
		/// stops the rest.
		/// </summary>
		public void Call()
		{
			LinkedListNode<Action> node = delegates.First;
			
			while(node != null)
			{
				LinkedListNode<Action> next = node.Next;
				node.Value();
				node = next;
			}
		}
	}

	public class FastAction<A>
	{
		LinkedList<Action<A>>								delegates = new LinkedList<Action<A>>();
		Dictionary<Action<A>, LinkedListNode<Action<A>>>	lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();
				
		public void Add(Action<A> rhs)
		{
			if(lookup.ContainsKey(rhs))
				return;

			lookup[rhs] = delegates.AddLast(rhs);
		}
		
		public void Remove(Action<A> rhs)
		{
			LinkedListNode<Action<A>> node = null;
			
			if(lookup.TryGetValue(rhs, out node))
			{
				lookup.Remove(rhs);
				delegates.Remove(node);
			} 
		}
		
		/// <summary>
		/// Same order and self-removal behaviour as the parameterless Call, passing a to every
		/// callback.
		/// </summary>
		public void Call(A a)
		{
			LinkedListNode<Action<A>> node = delegates.First;
			
			while(node != null)
			{
				LinkedListNode<Action<A>> next = node.Next;
				node.Value(a);
				node = next;
			}	
		}
	}

	public class FastAction<A, B>
	{
		LinkedList<Action<A, B>>						delegates = new LinkedList<Action<A, B>>();
		Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>	lookup = new Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>();
				
		public void Add(Action<A, B> rhs)
		{
			if(lookup.ContainsKey(rhs))
				return;

			lookup[rhs] = delegates.AddLast(rhs);
		}
		
		public void Remove(Action<A, B> rhs)
		{
			LinkedListNode<Action<A, B>> node = null;
			
			if(lookup.TryGetValue(rhs, out node))
			{
				lookup.Remove(rhs);
				delegates.Remove(node);
			} 
		}
		
		/// <summary>
		/// Same pattern, with both arguments passed unchanged to each callback.
		/// </summary>
		public void Call(A a, B b)
		{
			LinkedListNode<Action<A, B>> node = delegates.First;
			
			while(node != null)
			{
				LinkedListNode<Action<A, B>> next = node.Next;
				node.Value(a, b);
				node = next;
			}
		}
	}

	public class FastAction<A, B, C>
	{
		LinkedList<Action<A, B, C>>						delegates = new LinkedList<Action<A, B, C>>();
		Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>>	lookup = new Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>>();
				
		public void Add(Action<A, B, C> rhs)
		{
			if(lookup.ContainsKey(rhs))
				return;

			lookup[rhs] = delegates.AddLast(rhs);
		}
		
		public void Remove(Action<A, B, C> rhs)
		{
			LinkedListNode<Action<A, B, C>> node = null;
			
			if(lookup.TryGetValue(rhs, out node))
			{
				lookup.Remove(rhs);
				delegates.Remove(node);
			} 
		}
		
		/// <summary>
		/// Same pattern, with all three arguments passed unchanged to each callback.
		/// </summary>
		public void Call(A a, B b, C c)
		{
			LinkedListNode<Action<A, B, C>> node = delegates.First;
			
			while(node != null)
			{
				LinkedListNode<Action<A, B, C>> next = node.Next;
				node.Value(a, b, c);
				node = next;
			}	
		}
	}
}
