/*
 * Runs a delegate on each item of a sequence using a fixed number of new threads, which pull items
 * from one shared enumerator under a lock; returns only after every thread ends.
 */
using System.Threading;
using System.Collections.Generic;

namespace garvito.ngp.Common
{
	public sealed class Par
	{
		public delegate void ForeachDelegate<T>(T t);

		public static void Foreach<T>(IEnumerable<T> enu, int threads, ForeachDelegate<T> d)
		{
			object sync = new object();
			IEnumerator<T> e = enu.GetEnumerator();
			// IEnumerator e is never null, even if there are no results.
			Thread[] pool = new Thread[threads];
			
			for (int i = 0; i < threads; i++)
			{
				pool[i] = new Thread(
					delegate()
				{
					while (true)
					{
						T t;
						lock (sync)
						{
							if (e == null) break;
							if (!e.MoveNext())
							{
								e = null;
								break;
							}
							t = e.Current;
						}
						// The delegate runs outside the lock, so items are processed concurrently
						// and in no fixed order.
						d(t);
					}
				});
				pool[i].Start();
			}

			for (int i = 0; i < threads; i++)
				pool[i].Join();
		}

	}

}
