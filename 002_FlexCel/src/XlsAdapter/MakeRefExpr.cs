/*
 * MakeRefExpr holds numeric and flag settings plus a TypeDefProps. ResetValues returns a copy, and
 * GetTables lets TypeDefProps.GetViewFolder update or replace IEnumerableOfT by ref.
 */
namespace FlexCel.XlsAdapter
{
	#region Used Types
	








	#endregion
	internal class MakeRefExpr
	{
		/// <summary>
		/// This starts at 30 while the other numbers start at 0, and ResetValues carries over its
		/// current value.
		/// </summary>
		internal int TableTriggers = 30;
		internal int Unhandled = 0;
		internal double OuterIndent = 0;
		internal int AlphaChannel = 0;
		internal double InnerObjects = 0;
		internal bool GotoRemoval2 = false;
		public TypeDefProps IEnumerableOfT = null;
		internal MakeRefExpr ResetValues()
		{
			// Every value field is copied directly, and only IEnumerableOfT passes through
			// TypeDefProps.ApplyCondition.
			return new MakeRefExpr()
			{
				Unhandled = this.Unhandled, 
				OuterIndent = this.OuterIndent, 
				AlphaChannel = this.AlphaChannel, 
				InnerObjects = this.InnerObjects, 
				GotoRemoval2 = this.GotoRemoval2, 
				TableTriggers = this.TableTriggers, 
				IEnumerableOfT = TypeDefProps.ApplyCondition(this.IEnumerableOfT), 
				
			};
		}
		internal void GetTables(SparkleFetcher LivePreview)
		{
			TypeDefProps.GetViewFolder(ref this.IEnumerableOfT, LivePreview);
		}
	}
}
