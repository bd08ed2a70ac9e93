/*
 * Resolves references of the form dataset<separator>column into nodes that read a data set field
 * during evaluation. MapWithRemap3 splits the tag text into data set name, column name and
 * optional parameter text. GetRegister finds the data set by walking the MiniObject chain through
 * ValueOne, falling back to BuildMap and, when allowed, to a newly created MiniObject. It then
 * chooses a BoundedCache, a HeadResponse carrying a column index or special code, or a
 * VariableSlot when the column is unknown but parameter text exists. TestUnion reads the stored
 * index from the data set into the result.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
internal class HeadResponse: ChromeNode
{
	/// <summary>
	/// Data set the value is read from; MatchStFld returns it and LineNumbers reports its
	/// ContentMd5.
	/// </summary>
	private MiniObject GlobalCounter;
	/// <summary>
	/// Column index, or -1 for the row count, or -2 for the row position; 0 is stored for a full
	/// data set.
	/// </summary>
	private int CaseSym;

	private HeadResponse(string IsAsync, TOneCellValue MinHistory, MiniObject PaddingTop, int IsReusable, int Selectors, TValueType IsPolymorphic):
		base (IsAsync, IsPolymorphic, Selectors)
	{
		GlobalCounter = PaddingTop;
		CaseSym = IsReusable;
	}

	/// <summary>
	/// Returns the first StoreColor entry that has a HandlerEnd and whose TriggerKey matches,
	/// ignoring case in the current culture. Returns null when the object, its list or every match
	/// is missing.
	/// </summary>
	internal static MiniObject BuildMap(MiniObject ForeignKeysSql, string UnexpectedType)
	{
		if (ForeignKeysSql == null || ForeignKeysSql.StoreColor == null) return null;

		for (int i = 0; i < ForeignKeysSql.StoreColor.SecondId; i++)
		{
			MiniObject ds = ForeignKeysSql.StoreColor[i];
			if (ds != null && ds.HandlerEnd != null && String.Equals(ds.TriggerKey, UnexpectedType, StringComparison.CurrentCultureIgnoreCase))
				return ds;
		}

		return null;
	}

	/// <summary>
	/// Example: for "Orders&lt;sep&gt;Total&lt;delim&gt;x" the outputs are "Orders", "Total" and
	/// the rich substring "x". LongPrimitiveN is cut from IndentChars, not from s, so it keeps its
	/// rich formatting. Each +1 steps over one character, for the separator and for the delimiter.
	/// </summary>
	internal static void MapWithRemap3(TRichString IndentChars, out string Metrics, out string WorkersHandler, out TRichString LongPrimitiveN, bool ToolLayer)
	{
		string s = IndentChars.ToString();
		int i = s.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

		if (i < 0)
		{
			// With no separator the call throws unless ToolLayer is set; in that case the whole
			// text becomes the data set name and the other outputs are null.
			if (!ToolLayer)	FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, s);
			Metrics = s;
			WorkersHandler = null;
			LongPrimitiveN = null;
			return;
		}

		Metrics = s.Substring(0, i);
		string s1 = s.Substring(i + 1);
		int j = s1.IndexOf(ReportTag.ParamDelim);
		WorkersHandler = j < 0 ? s1 : s1.Substring(0, j);
		LongPrimitiveN = j < 0 ? null : IndentChars.Substring(i + 1 + j + 1);
	}

	internal static ChromeNode GetRegister(ExcelFile WordNavigator, DebugLogger PostProperty, int ColumnNumber, TOneCellValue ADateTime, TRichString SomeProp, MiniObject PadCharacter, int AutoReload, FlexCelReport BodyHandler, bool ReaderStrategy)
	{
		string name = SomeProp.ToString();
		string ds; string col;
		TRichString row;
		MapWithRemap3(SomeProp, out ds, out col, out row, false);

		// Full captions are handled before any data set lookup.
		if (String.Equals(col, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
			return new BoundedCache(name, ADateTime, ds, AutoReload, BodyHandler);

		MiniObject dss = PadCharacter;
		// Walks outward from the innermost data set through the ValueOne links until the name
		// matches case-insensitively.
		while (dss != null && !String.Equals(dss.TriggerKey, ds, StringComparison.CurrentCultureIgnoreCase))
			dss = dss.ValueOne;

		if (String.Equals(col, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
		{

			// For the row count the code first tries BuildMap. It then creates a 1x1 vertical
			// MiniObject from ValidateTag and registers it in StoreColor, so later BuildMap calls
			// find it.
			if (dss == null || dss.HandlerEnd == null) dss = BuildMap(PadCharacter, ds);
			if (dss == null || dss.HandlerEnd == null)
			{
				ModelObject2 sds = BodyHandler.ValidateTag(ds, name);
				dss = new MiniObject(sds.DoInsert(PadCharacter, BodyHandler.LastTop, BodyHandler.GradientInput), PadCharacter, new TXlsCellRange(1,1,1,1), ds, TableBehaviors.Vertical, false, ds, false);
				PadCharacter.StoreColor.GetPeopleXDoc(dss);
			}
			return new HeadResponse(name, ADateTime, dss, -1, AutoReload, TValueType.DataSet);
		}

		if (dss == null || dss.HandlerEnd == null)
		{
			// ReaderStrategy allows on-demand creation for ordinary columns too; unlike the
			// row-count branch, this one checks PadCharacter for null before registering.
			if (ReaderStrategy)
			{
				ModelObject2 sds = BodyHandler.ValidateTag(ds, name);
				dss = new MiniObject(sds.DoInsert(PadCharacter, BodyHandler.LastTop, BodyHandler.GradientInput), PadCharacter, new TXlsCellRange(1,1,1,1), ds, TableBehaviors.Vertical, false, ds, false);
				if (PadCharacter != null) PadCharacter.StoreColor.GetPeopleXDoc(dss);
			}
		}


		bool position = String.Equals(col, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
		bool wholeds = String.Equals(col, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);
		
		int colIx = -1;
		if (dss != null && dss.HandlerEnd != null)colIx = dss.HandlerEnd.CreateIsFalse(col);
		// Reached when the data set is missing or has no HandlerEnd, or the column is unknown and
		// not a special name. With parameter text the reference becomes an expression; without it,
		// the most specific error is thrown.
		if (dss == null || dss.HandlerEnd == null || (colIx < 0 && !position && !wholeds))
		{
			if (row == null)
			{
				if (dss == null)FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, ds, name);
				if (dss.HandlerEnd == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, name);
				FlxMessages.ThrowException(FlxErr.ErrColumNotFound, col, dss.HandlerEnd.TypeIsArray);
			}
			// GetAction advances ColumnNumber by ref before SetupBase reads it.
			return new VariableSlot(name, ADateTime, PutUserData.SetupBase(PutUserData.GetAction(WordNavigator, row, ref ColumnNumber), WordNavigator, PostProperty, ColumnNumber, PadCharacter, BodyHandler), AutoReload);
		}

		if (position) return new HeadResponse(name, ADateTime, dss, -2, AutoReload, TValueType.DataSet);
		if (wholeds) return new HeadResponse(name, ADateTime, dss, 0, AutoReload, TValueType.FullDataSet);

		return new HeadResponse(name, ADateTime, dss, colIx, AutoReload, TValueType.DataSet);
	}

	protected override void TestUnion(int GotoToken, int ConnectionPool, int CodeMappings, int AsLocalTime, FloatConstant PathInfo)
	{
		// Example: CaseSym 3 with AllFactories 10 reads index 13; the negative codes -1 and -2 are
		// passed unchanged.
		int colIx = CaseSym < 0 ? CaseSym : CaseSym + PathInfo.AllFactories;

		object v = GlobalCounter.HandlerEnd.CreateSibling(colIx);
		if (v is string) //Replace carriage returns with spaces.
		{
			string s = v as string;
			if (s.IndexOf('\r') >= 0)
				v = s.Replace('\r', ' ');
		}

		// Only a full data set also copies IsCData into Deactivated.
		if(NicknameRow == TValueType.FullDataSet) PathInfo.Deactivated = GlobalCounter.HandlerEnd.IsCData;
		PathInfo.TypeRole = v;
		PathInfo.BusyWorkers = NicknameRow;

	}

	internal override int LineNumbers()
	{
		return GlobalCounter.ContentMd5;
	}

	internal override MiniObject MatchStFld()
	{
		return GlobalCounter;
	}

}
}
