/*
 * Extends DoubleParser with an optional CustomMap, which the copy gets through ClearTypeMap.
 */
namespace FlexCel.XlsAdapter
{
	internal class ToplevelBlock:DoubleParser
	{
		internal CustomMap CbOldLines = null;

		#region IDeepCloneable Members
		internal ToplevelBlock GetService()
		{
			ToplevelBlock Result =new ToplevelBlock();
			DeferPaging(Result);
			if (this.CbOldLines != null)
				Result.CbOldLines = CbOldLines.ClearTypeMap();

			return Result;
		}

			/// <summary>
			/// Sends the base copy call to GetService.
			/// </summary>
			internal override DoubleParser IsMemberMatch()
			{
			return GetService();
		}

		#endregion

	}
}
