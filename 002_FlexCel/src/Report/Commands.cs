/*
 * WriteEvents bundles the four values parsed from an image-position tag: vertical position,
 * horizontal alignment and two cell expressions. InvocableRule passes a cell value straight to
 * FloodTool.InsertAddEnd. RouteCache pairs an object list with the count handed to GetSystemStats.
 */
using FlexCel.Core;

using FlexCel.Render;

 
namespace FlexCel.Report
{
	#region CImgEvents
	internal class WriteEvents
	{
		#region Fields
		internal ParamProps ImagePosition;
		internal ColType ImageAlign;
		internal TOneCellValue ImageJump;
		internal TOneCellValue ImgClick;
		#endregion

		#region Constructors
		internal WriteEvents(ParamProps imagePosition, ColType imageAlign, TOneCellValue imageJump, TOneCellValue imgClick)
		{
			ImagePosition = imagePosition;
			ImageAlign = imageAlign;
			ImageJump = imageJump;
			ImgClick = imgClick;
		}
		#endregion

		#region Methods
		internal static double InvocableRule(ExcelFile xls, TOneCellValue value)
		{
			return FloodTool.InsertAddEnd(xls, value);
		}
		#endregion
	}
	#endregion

	#region EvCache
	/// <summary>
	/// Being a struct, default(RouteCache) leaves Cache null, so GetParentList needs an instance
	/// built through the constructor.
	/// </summary>
	internal struct RouteCache
	{
		internal int Size;
		internal TExcelObjectList Cache;

		#region Constructors
		internal RouteCache(int size)
		{
			Size = 0;
			Cache = new TExcelObjectList(true);
		}
		#endregion

		#region Methods
		internal long[] GetParentList()
		{
			return Cache.GetSystemStats(Size);
		}
		#endregion
	}
	#endregion
}
