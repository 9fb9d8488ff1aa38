using System;

namespace Maximinus.Threading
{
	/// <summary>
	/// A piece of work for a ManagedThread, and what to call with the task's id once it is done.
	/// </summary>
	public class ThreadTask
	{
		static int lastId;

		int id;
		Action work;
		Action<int> callback;

		public ThreadTask(Action work, Action<int> callback)
		{
			this.work = work;
			this.callback = callback;
			id = System.Threading.Interlocked.Increment(ref lastId);
		}

		public void Run()
		{
			work();
			callback(id);
		}
	}
}
