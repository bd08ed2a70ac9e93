/*
 * Owns a MemoryStream created in the constructor. It exposes the stream and its length, and
 * Dispose closes it.
 */
using System;
using System.IO;
namespace FlexCel.Pdf
{
	internal sealed class NestedEnum: IDisposable
	{
		private readonly MemoryStream WordNavigator;
		internal NestedEnum()
		{
			WordNavigator = new MemoryStream();
		}

		internal MemoryStream PrimitiveValue => WordNavigator;

		internal long AddinManager => WordNavigator.Length;

		public void Dispose()
		{
			WordNavigator.Close();
			GC.SuppressFinalize(this);
		}
	}
}
