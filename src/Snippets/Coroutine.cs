using System.Collections.Generic;

namespace Snippets
{
	/// <summary>
	/// Runs an iterator one step at a time, e.g. one loading step per drawn frame.
	/// </summary>
	public class Coroutine<T>
	{
		IEnumerator<T> steps;

		public Coroutine(IEnumerable<T> steps)
		{
			this.steps = steps.GetEnumerator();
		}

		/// <summary>
		/// Runs the next step; false once the iterator has finished.
		/// </summary>
		public bool executeStep()
		{
			return steps.MoveNext();
		}
	}
}
