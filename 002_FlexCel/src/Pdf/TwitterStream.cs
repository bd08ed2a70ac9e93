/*
 * Owns a MemoryStream and exposes it along with its current length. Dispose closes the stream,
 * after which neither the stream nor the length should be used.
 */
using System;
using System.IO;

namespace FlexCel.Pdf
{
	internal class TwitterStream :IDisposable
	{
		private readonly MemoryStream CompilePathVar;
		internal TwitterStream()
		{
			CompilePathVar = new MemoryStream();
		}

		internal MemoryStream DurationType
		{
			get {return CompilePathVar;}
		}

		internal long TheProperty
		{
			get { return CompilePathVar.Length; }
		}

		#region IDisposable Members

		public void Dispose()
		{
			CompilePathVar.Close();
			System.GC.SuppressFinalize(this);
		}
		#endregion
	}
}
