/*
 * Extends DoubleParser with an optional ParseMaster, which the copy gets through StartThread.
 */
namespace FlexCel.XlsAdapter
{
	internal class QSimAssertProb :DoubleParser
	{
		internal ParseMaster Postfixes = null;
		#region IDeepCloneable Members
		internal QSimAssertProb ApplyToAll()
		{
			QSimAssertProb Result =new QSimAssertProb();
			DeferPaging(Result);
			if (this.Postfixes != null)
				Result.Postfixes = Postfixes.StartThread();

			return Result;
		}

			/// <summary>
			/// Sends the base copy call to ApplyToAll.
			/// </summary>
			internal override DoubleParser IsMemberMatch()
			{
			return ApplyToAll();
		}

		#endregion
	}
}
