using System;

namespace ProLink.Core.Client
{
    /// <summary>
	/// Similar to <see cref="System.Collections.Generic.KeyValuePair{TKey,TValue}"/>, but with added
	/// <see cref="Prio&lt;D&gt;.CompareTo">comparison</see> functionality, for easy
	/// Priority Queue use.
	/// </summary>
	public struct Prio<D> : IComparable<Prio<D>> where D : class
	{
		/// <summary>
		/// A reference to the (external) data that goes with the <see cref="priority">Priority index</see> of this instance.
		/// </summary>
		public readonly D data;
		/// <summary>
		/// The <see cref="IComparable{T}">comparable</see> 'priority index' of this instance.
		/// </summary>
		private readonly int priority;
		/// <summary>
		/// Constructor:  create keyed pair from arguments.
		/// </summary>
		public Prio(D data, int priority) 
		{
			this.data = data;
			this.priority = priority;
		}
		/// <summary>
		/// Comparison function:  compare this instance to another of the same type on the 'Key'.
		/// </summary>
		/// <param name="that">(reference to) another instance to compare</param>
		/// <returns>signum of priority difference, = 0 if equal</returns>
		public int CompareTo(Prio<D> that)
		{
			// A lower priority value sorts first.
			return this.priority.CompareTo(that.priority);
		}
		/// <summary>
		/// Equality test; should be <em>consistent</em> with comparison result sign.
		/// </summary>
		/// <param name="that">(reference to) another instance</param>
		/// <returns>true if this pair is equal to the given instance</returns>
		public bool Equals(Prio<D> that)
		{
			return this.priority == that.priority;
		}
		/// <summary>
		/// Adds (subtracts) a shift amount to this instance, as a static method call.
		/// </summary>
		public static Prio<D> operator +(Prio<D> tp, int delta)
		{
			return new Prio<D>(tp.data, tp.priority + delta);
		}
		public static Prio<D> operator -(Prio<D> tp, int delta)
		{
			return new Prio<D>(tp.data, tp.priority - delta);
		}
		/// <summary>
		/// Convert to text format:  the data followed by the priority in brackets.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}[{1}]", data, priority);
		}
	}
}
