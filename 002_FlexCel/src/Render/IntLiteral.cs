/*
 * Small render helpers: one supplies a client rectangle fixed at construction, one carries flags
 * with a jagged point array and reports whether it holds any points, and one pairs a JsonContract
 * with an integer.
 */
using FlexCel.Core;
namespace FlexCel.Render
{
	#region Internal Classes


	internal class IntLiteral: WindowsLive
	{
		private readonly TUIRectangle FClientBounds;

		public IntLiteral(TUIRectangle aRect, double aRenderFlatten)
		{
            // Only the size is scaled; X and Y are kept, so a 100 by 40 rectangle with factor 0.5
            // becomes 50 by 20 at the same origin.
            if (aRenderFlatten == 1)
            {
                FClientBounds = aRect;
            }
            else
            {
                FClientBounds = new TUIRectangle(aRect.X, aRect.Y, aRect.Width * aRenderFlatten, aRect.Height * aRenderFlatten);
            }
		}

		/// <summary>
		/// Ignores all three arguments and returns the rectangle fixed in the constructor.
		/// </summary>
		public TUIRectangle ReadRoles(TXlsCellRange  xlsRect, TUIRectangle  wmfRect, TClientAnchor  anchor)
		{
			return FClientBounds;
		}

		/// <summary>
		/// Leaves both ref rectangles unchanged.
		/// </summary>
		public void SetDocumentId(int aMapMode, int aLogicalVertRes, BehaviorSearch aMapStack, UnassignSeat  aFlat, ref TUIRectangle  aDestRect, ref TUIRectangle  aSourceRect)
		{
		}
	}

	
	
	

	internal struct QueryCriteria
	{
		internal bool  UpdateMode;
		internal bool  Dirty;
		internal bool[]  AtSign;
		internal  TPointF[][]  CommitMap;

		internal QueryCriteria(bool UpdateMode,  bool Dirty)
		{
			this.AtSign = null;
			this.UpdateMode = UpdateMode;
			this.Dirty = Dirty;
			this.CommitMap = null;
		}

		internal bool CanInsert()
		{
			if (CommitMap == null) return false;
			for (int i = 0; i < CommitMap.Length; i++)
			{
				// The first non-null, non-empty inner array gives true, so a null map or one whose
				// rows are all null or empty gives false.
				if (CommitMap[i] != null && CommitMap[i].Length > 0) return true;
			}
			return false;
		}
	}

	#endregion

	#region Internal Classes

	internal class TimeAuto
	{
		internal JsonContract SideNext;
		internal int  GetXmlnsRemap;

		internal TimeAuto(JsonContract wmfObjects,  int  ManualImport)
		{
			this.SideNext = wmfObjects;
			this.GetXmlnsRemap = ManualImport;
		}

	}
	#endregion
		
	
	
}
