/*
 * Dispose pattern base: both Dispose() and the finalizer route to the virtual Dispose(bool), which
 * subclasses override.
 */
using System;

namespace Solveto
{
	public class DisposableObject : IDisposable
	{
		~DisposableObject()
		{
			this.Dispose(false);
		}
		
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
