/*
 * A single shared instance of a two-argument matcher that reports TooFarBack and accepts values of
 * zero or below.
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Schema;

namespace FlexCel.Core
{
	internal sealed class MockBuilder: PathIsEmpty
	{
		private MockBuilder(): base(2) { }
        internal static readonly MockBuilder CatchUpError = new MockBuilder();
		#region TMatcher Members

		internal override OperationType StrictMode { get{ return OperationType.TooFarBack; } }
		protected override bool TypeListEquals(int ServerHi)
		{
			// 0 and -3 match; 1 does not.
			return ServerHi<=0;
		}
		#endregion
	}
}
