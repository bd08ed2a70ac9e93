/*
 * Asks HZTerms to delete a stored range when its cell is evaluated, then runs the base evaluation.
 */
namespace FlexCel.Report
{
	#region ReportCopy X

	///<summary>
	/// Used to implement DeleteRange.
	///</summary>
	internal class MemberKind : Endpoint
	{
		internal FoldingMargin OrbitalIndices;

		internal MemberKind(string ExpirationDate, TOneCellValue AttendeeCount, FoldingMargin OperationState) : base(ExpirationDate, TValueType.DeleteRange, -1)
		{
			OrbitalIndices = OperationState;
		}

		protected override void CtorNullStore(int IndentChars, int AutoDetect, int Truncated, int ResultPaths, FieldGetter ResponseUri)
		{
            if (ResponseUri.HZTerms != null)
			{
                // Unlike DeviceRequest, the stored range is passed as it is, without being moved
                // to the cell's position.
                ResponseUri.HZTerms.DoSecondPhase(OrbitalIndices);
			}
			base.CtorNullStore(IndentChars, AutoDetect, Truncated, ResultPaths, ResponseUri);
		}
	}
	#endregion

}
