/*
 * Abstract base for data-bound values that carry a source People, a column index, an optional
 * value expression and an optional filter expression. TestSetAliases reads the value from the
 * expression when there is one, otherwise from the column shifted by the node's GitBinPath.
 * GetNextWidth evaluates the filter and returns true when it yields false.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal abstract class LeafBArray : Model3
	{
		protected int RecordCount;
		protected People Ds;
		protected CV_prop Condition;
		protected CV_prop ChangePath;
		protected string ConnectionStringForMessages;

		protected LeafBArray(string Expression, TOneCellValue LogBinpath, People DsName, int ColOffset, CV_prop Cond, CV_prop OrderBy, string CondString, TValueType ResultIsData)
			:base(Expression, ResultIsData, -1)
		{
			RecordCount = ColOffset;
			Ds = DsName;
			Condition = Cond;
			ChangePath = OrderBy;
			ConnectionStringForMessages = CondString;
		}


		protected object TestSetAliases(LinqToMongo Excel, int Size, int HasGroup, int OSizeX, int TwoMachineMode, FieldRVATable NewNode)
		{
			if (Condition != null) 
				return Condition.OnDragLeave(Size, HasGroup, OSizeX, TwoMachineMode, NewNode.DefaultGen, NewNode.GitBinPath);
			else
			{
				int Index = OnBuildToolBar(NewNode);
				return Excel.PerformEnter(Index);
			}
		}

		protected int OnBuildToolBar(FieldRVATable FirstCol)
		{
			// A negative index passes through unchanged. Otherwise it is shifted, so RecordCount 3
			// with GitBinPath 2 gives 5.
			int Index = RecordCount < 0 ? RecordCount : RecordCount + FirstCol.GitBinPath;

			return Index;
		}

		protected bool GetNextWidth(LinqToMongo ItemService, int StartRow, int StartCol, int LastRow, int LastCol, FieldRVATable RemoteJid)
		{
			// With no filter, nothing is excluded.
			if (ChangePath == null) return false;
			object ColLimit = ChangePath.OnDragLeave(StartRow, StartCol, LastRow, LastCol ,RemoteJid.DefaultGen, RemoteJid.GitBinPath);
			bool Result;
			if (TFChunkWriter.HasImage(ColLimit, out Result)) return !Result;
			// A non-boolean filter result throws, quoting ConnectionStringForMessages.
			FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, ConnectionStringForMessages);
			return false;
		}
	}
}
