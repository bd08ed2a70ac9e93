/*
 * Chart format range whose value comes from one stored cell value. Each call evaluates that value
 * into a new result holder seeded with the caller's sheet index, workbook and data context. The
 * value left in the holder is converted by Delete5 and returned.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	/// <summary>
	/// One cell range to define formats on graphs.
	/// </summary>
	internal class DbConnectionEx: OidExtensions
	{
		private TOneCellValue Function;

		internal DbConnectionEx(TOneCellValue NextOne)
            : base(0)
		{
			Function = NextOne;
		}


		internal override ReadDirection Entities
		{
			get { return ReadDirection.All; }
		}

		internal override object GetGraphAsync(FakeResolver CF, CharacterClass TR, Categories VR, AddHtml VC, ActionCallBase EI)
		{
			CanAssignArray rs = new CanAssignArray();

			rs.Analytics = TR.TextBrush;
			rs.VariableName = TR.Placemark;
			rs.SchedThread = TR.CurrentResults;
			Function.Comeback(TR.FromPosition, TR.Ensures, TR.ToDate, TR.InternalTcp, rs);

			return OidExtensions.Delete5(rs.DeftypeSym);
		}

		/// <summary>
		/// This range never reports that it can be merged with another.
		/// </summary>
		internal override bool CanResolve(OidExtensions Job)
		{
			return false;
		}

	}
}
