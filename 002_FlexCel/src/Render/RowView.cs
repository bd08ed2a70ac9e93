using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Groups the per-render collections. When no parent cache is given, it creates a new one, and
	/// StopReading always comes from whichever cache is kept.
	/// </summary>
	internal class HeightTree
    {
		#region Privates
        internal TimerData Unlimited = new TimerData();
        internal TouchedRange DeltaLineEnd = new TouchedRange();
        internal DocProto AllOperations = new DocProto();
        internal ChromeManager Startpoint = new ChromeManager();
        internal GroupByWrapper CatchUpError = new GroupByWrapper();
		internal NoLRUCache StopReading;
		internal TCssInformation AddAccessor;
		internal TSheetSelector StartOffsets;
		internal IHtmlFontEvent TheData;
		internal TUIColor Isunaligned;
		internal ToolBarSlider BadRequest = new ToolBarSlider();
		internal TShapeRenderer Oldval;
        internal LeafCobol0 StoppingTime;
		#endregion		

		#region Ctor
		public HeightTree(TCssInformation parentCache, TSheetSelector sheetSelector, IHtmlFontEvent fontUtils, TUIColor color)
		{
			this.StartOffsets = sheetSelector;
			TheData = fontUtils;
			if (parentCache == null) this.AddAccessor = new TCssInformation(null, null); else this.AddAccessor = parentCache;
			StopReading = this.AddAccessor.ContactsPhotos;
			this.Isunaligned = color;
		}
		#endregion
	}

	internal class TypeDefProps
    {
		internal readonly int Leased;
        internal readonly int SliceSize;
        internal readonly int MergeFile;
        internal readonly int IsExplicitImpl;
        internal readonly string VarCallsites;
        internal readonly bool BindingMap;
        internal readonly bool ReplyMessage;
        internal readonly int Addend;
        internal readonly TUISize OpenSetType;
        internal readonly TUIRectangle ColumnExtract;
        internal readonly TPointF IpLeft;
        internal readonly string MyBase;
        internal readonly string ProbingMode;
        internal readonly string PopupSupported;
        internal readonly int GroupIncrease;
        internal readonly THtmlImageFormat JoinOuter;
        internal readonly string FirstName;

		internal TypeDefProps(int row, int col, int value1, int value2, string name, bool flag1,
			bool flag2, int value3, TUISize imageSize, TPointF origin, TUIRectangle bounds, string text1,
			string text2, string text3, int index, THtmlImageFormat imageFormat, string id)
		{
			this.Leased = row;
			this.SliceSize = col;
			this.MergeFile = value1;
			this.IsExplicitImpl = value2;
			this.VarCallsites = name;
			this.BindingMap = flag1;
			this.ReplyMessage = flag2;
			this.Addend = value3;
			this.OpenSetType = imageSize;
			this.ColumnExtract = bounds;
			this.IpLeft = origin;
			this.MyBase = text1;
			this.ProbingMode = text2;
			this.PopupSupported = text3;
			this.GroupIncrease = index;
			this.JoinOuter = imageFormat;
			this.FirstName = id;
		}
	}

	/// <summary>
	/// Maps a packed row/column key to every item recorded at that cell, in the order they were
	/// added.
	/// </summary>
	internal class TimerData : Dictionary<long, TypeDefProps[]>
	{
		public void GetFreeMemory(int row, int col, TypeDefProps item)
		{
			long cKey = UriUtil.ConsAddsAtEnd(row, col);
			TypeDefProps[] p;
			if (this.TryGetValue(cKey, out p))
			{
				// Adding to an existing cell copies the array into one that is one element longer.
				TypeDefProps[] newPs = new TypeDefProps[p.Length + 1];
				Array.Copy(p, 0, newPs, 0, p.Length);
				newPs[p.Length] = item;
				p = newPs;
			}
			else
			{
				p = new TypeDefProps[1];
				p[0] = item;
			}

			this[cKey] = p;
		}

		/// <summary>
		/// Collects the entries of the rows×cols block starting at firstRow/firstCol. The result
		/// array is created only on the first hit, so it returns false with a null result when the
		/// block is empty. Otherwise cells with no entries stay null.
		/// </summary>
		public bool TestIsString(int firstRow, int firstCol, int rows, int cols, out TypeDefProps[,][] result)
		{
			result = null;
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < cols; j++)
				{
					TypeDefProps[] val;
					if (this.TryGetValue(UriUtil.ConsAddsAtEnd(firstRow + i, firstCol + j), out val))
					{
						if (result == null) result = new TypeDefProps[rows, cols][];
						result[i, j] = val;
					}
				}
			}

			return result != null;
		}

        public TimerData() { }
    }

	internal class ToolBarSlider
	{
		Dictionary<int, bool> usedRows = new Dictionary<int, bool>();
        
		/// <summary>
		/// Returns true only if every row from row to row+rows-1 is already recorded. The first
		/// missing row gives false, and only a single-row query records that row, so multi-row
		/// checks never add rows.
		/// </summary>
		internal bool ResolveIn(int row, int rows)
        {
            for (int i = 0; i < rows; i++)
            {
                if (!usedRows.ContainsKey(row + i))
                {
                    if (rows == 1) usedRows.Add(row, true);
                    return false;
                }
            }
            return true;
        }

	}

	internal class TouchedRange : List<LazyLogger>
	{
		public TouchedRange(){}
	}
}
