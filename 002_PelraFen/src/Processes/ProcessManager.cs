/*
 * Runs every attached process on each update: processes not yet initialised are initialised first,
 * live ones are updated, and dead ones are removed and replaced by their Next process.
 */
using System.Collections.Generic;

namespace PelraFen.Processes
{
	public static class ProcessManager
	{
		#region Static Fields

		private static readonly List<IProcess> _processes;

		#endregion

		#region Static Constructors

		static ProcessManager()
		{
			_processes = new List<IProcess>();
		}

		#endregion

		#region Public Methods

		public static void Update(int elapsedMilliseconds)
		{
			var length = _processes.Count;

			// Walks backwards from the count taken at the start, so removals do not disturb
			// unvisited entries, and a Next added at the end waits until the following Update.
			for (var i = length - 1; i >= 0; i--)
			{
				var process = _processes[i];

				if (!process.IsInitialized())
				{
					process.Initialize(elapsedMilliseconds);
				}

				if (process.IsDead())
				{
					var child = process.Next;

					if (child != null)
					{
						_processes.Add(child);
					}

					_processes.Remove(process);
					process.OnRemoved();
				}
				else
				{
					process.Update(elapsedMilliseconds);
				}
			}
		}

		public static void Attach(IProcess process)
		{
			_processes.Add(process);
			process.Alive = true;
		}

		#endregion
	}
}
