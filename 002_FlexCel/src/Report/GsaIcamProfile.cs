namespace FlexCel.Report
{
	/// <summary>
	/// Formula node that sets OnSuccess on the result before the base evaluation; the constructor
	/// ignores its second argument.
	/// </summary>
	internal class GsaIcamProfile: NodeList
	{
		internal GsaIcamProfile(string value, TOneCellValue YearOfConstruction) : base(value, TValueType.Formula, -1)
		{
		}
        
		protected override void MarkAsChanged(int row, int column, int level, int HLR, IndexedNode C1)
		{            
			C1.OnSuccess = true;
			base.MarkAsChanged(row, column, level, HLR, C1);
		}
	}
}
