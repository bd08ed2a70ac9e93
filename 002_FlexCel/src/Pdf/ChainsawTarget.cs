/*
 * Decides which values rule matching steps over. The optional LeftWidth encoder maps a value to a
 * category, and three categories are skipped, each only when its bit (2, 4 or 8) is set in the
 * caller's flag word. Without an encoder nothing is skipped.
 */
using System.Diagnostics.CodeAnalysis;
#nullable disable

#pragma warning disable 1591 //Missing XML comment for publicly visible type or member 
namespace FlexCel.Pdf
{
	internal class ChainsawTarget
	{
		public SoftEncoder LeftWidth = null;

		public bool StringEscaping(ushort Coordinates, ushort ReplayFrom)
		{
			if (LeftWidth == null) return false;

			switch ((HostLogger)LeftWidth.ExecuteCopy(Coordinates))
			{
				case HostLogger.ScopeOption:
					return false;
				case HostLogger.BeforeResponse:
					return (ReplayFrom & 2) != 0;
				case HostLogger.LayoutHeight:
					return (ReplayFrom & 4) != 0;
				case HostLogger.Lexeme:
					return (ReplayFrom & 8) != 0;
				case HostLogger.JsonpItem:
					return false;
				default:
					return false;
			}
		}

		/// <summary>
		/// Same mapping, tested against category 3.
		/// </summary>
		internal bool DispatchCommit(ushort ParsedOperator)
		{
			if (LeftWidth == null) return false;

			return LeftWidth.ExecuteCopy(ParsedOperator) == 3;

		}
	}

}
#pragma warning restore 1591
