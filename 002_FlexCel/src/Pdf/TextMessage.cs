/*
 * Describes rows grouped into tables and emits their structure tags. FindInContext attaches runs
 * of content ids to a row. OnKeyInputEnd then tags each row with its runs under its table, and
 * each table with its rows under SettingName.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf;

internal class TextMessage
{
	public readonly int ShowPrevious;

	public readonly int SchemaName;

	public readonly int BestFitEnabled;

	private readonly List<StateMachine>[] TimeoutState;

	public readonly int TableNameRegex;

	public TextMessage(int FirstName, int DefaultPoint, int IsNull, int FilteredItems, bool SubType)
	{
		ShowPrevious = FirstName;
		SchemaName = DefaultPoint;
		BestFitEnabled = IsNull;
		TimeoutState = new List<StateMachine>[FilteredItems];
		// Rows per table: 8000 when SubType is set, otherwise all rows go in one table. E.g. 20000
		// rows give tables of rows 0-7999, 8000-15999 and 16000-19999, and SchemaName must count
		// those tables.
		TableNameRegex = FloatToString(SubType);
	}

	internal void OnKeyInputEnd(int SettingName, IPdfTagger Editing)
	{
		int num = MoveToElement();
		for (int i = 0; i < num; i++)
		{
			Editing.AddStructTag(BestFitEnabled + i, ShowPrevious + i / TableNameRegex, ClampToByte(i), "TR", null);
		}
		for (int j = 0; j < SchemaName; j++)
		{
			Editing.AddStructTag(ShowPrevious + j, SettingName, MatchArguments(num, j), "Table", null);
		}
	}

	private int MoveToElement()
	{
		return TimeoutState.Length;
	}

	private IEnumerable<int> ClampToByte(int Producttitle)
	{
		List<StateMachine> list = TimeoutState[Producttitle];
		if (list == null)
		{
			yield break;
		}
		foreach (StateMachine item in list)
		{
			for (int Local_i = 0; Local_i < item.SlotAttribute; Local_i++)
			{
				yield return item.EndTime + Local_i;
			}
		}
	}

	private IEnumerable<int> MatchArguments(int Combiner, int NancyEngine)
	{
		// The end is clamped so the last table takes only the remaining rows.
		int Local_xMaxRow = (NancyEngine + 1) * TableNameRegex;
		if (Local_xMaxRow > Combiner)
		{
			Local_xMaxRow = Combiner;
		}
		for (int Local_i = NancyEngine * TableNameRegex; Local_i < Local_xMaxRow; Local_i++)
		{
			yield return BestFitEnabled + Local_i;
		}
	}

	internal void FindInContext(int DeleteEmails, int Rulers, int ServicePoint)
	{
		// Rulers is 1-based, and a row's list is created on its first run.
		if (TimeoutState[Rulers - 1] == null)
		{
			TimeoutState[Rulers - 1] = new List<StateMachine>();
		}
		TimeoutState[Rulers - 1].Add(new StateMachine(DeleteEmails, ServicePoint));
	}

	internal static int FloatToString(bool MINUTE)
	{
		if (MINUTE)
		{
			return 8000;
		}
		return int.MaxValue;
	}
}
