/*
 * Holds flat bool, string and long fields plus four reference fields, and produces a copy whose
 * reference fields are filled by calling OnDragEnter or Clone on the source's values.
 */
using System;
using System.Drawing.Drawing2D;
using FlexCel.Core;
using STM = FlexCel.Core.ThreadingTasks;

namespace FlexCel.XlsAdapter
{
	#region Undo
	internal class ActionOption 
	{

		#region Inherited
		internal bool Directories;
		internal bool S2dLookupX;
		internal string MetadataName;
		internal bool StubFullUrl;
		internal bool Vertical;
		internal string CurLineEnd;
		internal TDrawingHyperlink KeywordTable;
		internal TDrawingHyperlink CompileTasks;
		internal string LayoutEnglish;
		internal bool LuisAction;
		internal string ServerError;
		internal string ResultsBox;
		internal long UrlSuffix;
		internal TClientAnchor HandCursor;
		internal TShapeFont DevOpsScope;
		#endregion

		#region ICloneable Members

		/// <summary>
		/// MemberwiseClone already copies every field, so the bool, string and long fields need no
		/// more work. Each of the four reference fields is then reassigned from OnDragEnter or
		/// Clone on the original's value, and a null one stays null in the copy.
		/// </summary>
		internal ActionOption CallInGuard()
		{
			ActionOption du = (ActionOption)base.MemberwiseClone();
			if (KeywordTable != null)
				du.KeywordTable = KeywordTable.OnDragEnter();
			if (CompileTasks != null)
				du.CompileTasks = CompileTasks.OnDragEnter();
			if (HandCursor != null)
				du.HandCursor = (TClientAnchor)HandCursor.Clone();
			if (DevOpsScope != null)
				du.DevOpsScope = DevOpsScope.Clone();
			return du;
		}
		#endregion
	}
	#endregion
}
