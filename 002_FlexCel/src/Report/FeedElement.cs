using FlexCel.Core;
#if (WPF)
using FlexCel.Xaml;
#else
#endif

namespace FlexCel.Report
{
	internal class FeedElement: CustomLanguage
	{
		private MiniNode Styles;

		#region Constructors
		internal FeedElement(string Explain, TOneCellValue flowType, MiniNode SequenceCounter): base(Explain, TValueType.DeleteRow)
		{
			Styles = SequenceCounter;
		}
		
		#endregion

		protected override void OutputToJson(int Sprites, int MotionHandle, int LastContact, int PType, IsExpression ImageLinks)
		{
			if (ImageLinks.FieldRVAs != null)
			{
				MiniNode Orders = new MiniNode(Sprites + 1, Styles.NumberToTake, Styles.Development);
				ImageLinks.FieldRVAs.SetNextNode(Orders);
			}
			base.OutputToJson(Sprites, MotionHandle, LastContact, PType, ImageLinks);
		}
		
	}
}
