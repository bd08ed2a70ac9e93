/*
 * Lays out Table and TR structure elements for a sheet's rows, numbering rows from DefaultPort and
 * tables from LoadedState. InsertClient files cell ranges under a 1-based row. ReadEvent writes
 * each row with its ranges as kids, and each table with its rows as kids. JsonpItem caps the rows
 * per table at 8000 when IsEditable is set; otherwise every row's parent is the first table.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class TreeHelper
	{
		public readonly int LoadedState;
		public readonly int TryHarder;
		public readonly int DefaultPort;
		private readonly List<ConfigLog>[] FamORAssem;
		public readonly int JsonpItem;

		public TreeHelper(int Percent, int MinRange, int LastYYValue, int RemovedItems, bool IsEditable)
		{
			LoadedState = Percent;
			TryHarder = MinRange;
			DefaultPort = LastYYValue;
			FamORAssem = new List<ConfigLog>[RemovedItems];
			JsonpItem = GetTagsFull(IsEditable);
		}

		internal void ReadEvent(int WriteWindow, IPdfTagger DumbName)
		{
			int Length = IsHtmlResponse();

			for (int i = 0; i < Length; i++)
			{
				// Row i's parent is table i / JsonpItem, so with 8000, rows 8000 to 15999 go under
				// LoadedState + 1.
				DumbName.AddStructTag(DefaultPort + i, LoadedState + i / JsonpItem, this.MoreSpecific(i), "TR", null);
			}

			for (int i = 0; i < TryHarder; i++)
			{
				DumbName.AddStructTag(LoadedState + i, WriteWindow, this.GetLocalized(Length, i), "Table", null);
			}
		}

		private int IsHtmlResponse()
		{
			return FamORAssem.Length;
		}

		private IEnumerable<int> MoreSpecific(int StringB)
		{
			List<ConfigLog> b = FamORAssem[StringB];
			if (b == null) yield break;
			foreach (ConfigLog SmartHaving in b)
			{
				for (int i = 0; i < SmartHaving.Retargetable; i++) yield return SmartHaving.OctalInteger + i;
			}
		}

		private IEnumerable<int> GetLocalized(int ListItemText, int SmartInterior)
		{
			int xMaxRow = (SmartInterior + 1) * JsonpItem;
			if (xMaxRow > ListItemText) xMaxRow = ListItemText;
			// Yields the rows of table SmartInterior, cut off at the row count: with 20000 rows,
			// table 2 gets rows 16000 to 19999.
			for (int i = SmartInterior * JsonpItem; i < xMaxRow; i++) yield return DefaultPort + i;
		}

		internal void InsertClient(int Translation, int Hierarchical, int NonSerialized)
		{
			if (FamORAssem[Hierarchical - 1] == null) FamORAssem[Hierarchical - 1] = [];
			FamORAssem[Hierarchical - 1].Add(new(Translation, NonSerialized));
		}

		internal static int GetTagsFull(bool InStream)
		{
			return InStream ? 8000 : int.MaxValue;
		}
	}
}
