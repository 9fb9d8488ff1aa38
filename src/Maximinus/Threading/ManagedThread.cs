using System.Collections.Generic;
using System.Threading;

namespace Maximinus.Threading
{
	/// <summary>
	/// A worker that runs its tasks one after the other.
	/// </summary>
	public class ManagedThread
	{
		Queue<ThreadTask> tasks = new Queue<ThreadTask>();
		bool killed;
		bool killedImmediately;

		/// <summary>
		/// core is the hardware thread asked for on the console; a PC thread runs on any core.
		/// </summary>
		public ManagedThread(int core, ThreadPriority priority)
		{
			Thread thread = new Thread(Run);
			thread.Priority = priority;
			thread.IsBackground = true;
			thread.Start();
		}

		public void AddTask(ThreadTask task)
		{
			lock (tasks)
			{
				tasks.Enqueue(task);
				Monitor.Pulse(tasks);
			}
		}

		/// <summary>
		/// The worker ends once its tasks are done. It does not wait, so a task may call it.
		/// </summary>
		public void Kill()
		{
			lock (tasks)
			{
				killed = true;
				Monitor.Pulse(tasks);
			}
		}

		/// <summary>
		/// The worker ends after the task that it is running, leaving the others.
		/// </summary>
		public void KillImmediately()
		{
			lock (tasks)
			{
				killedImmediately = true;
				tasks.Clear();
				Monitor.Pulse(tasks);
			}
		}

		void Run()
		{
			while (true)
			{
				ThreadTask task;
				lock (tasks)
				{
					while (tasks.Count == 0 && !killed && !killedImmediately)
					{
						Monitor.Wait(tasks);
					}
					if (tasks.Count == 0)
					{
						return;
					}
					task = tasks.Dequeue();
				}
				task.Run();
			}
		}
	}
}
