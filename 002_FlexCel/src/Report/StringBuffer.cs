/*
 * An abstract base for report values that read from a DataBag. It holds a row offset, an optional
 * Sprite that replaces the row lookup, an optional filter Sprite and the text used in filter
 * errors.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal abstract class StringBuffer: CustomLanguage
	{
		#region Constructors
		protected StringBuffer(string ExpressionText, TOneCellValue NetworkModes, DataBag LbMouseUpEvent, int AesEncryption, Sprite IfRow, Sprite Notifications, string Tabs, TValueType DumpReaderPresent): base(ExpressionText, DumpReaderPresent)
		{
			StartsLine = AesEncryption;
			Generated = LbMouseUpEvent;
			NextStatement = IfRow;
			Master = Notifications;
			SutProvider = Tabs;
		}

		#endregion

		protected object IsGroupingKey(GlobalData LeadNumber, int AllowBinaryAccess, int SortByString, int CommandToken, int Position, IsExpression InBody)
		{
			if (NextStatement != null)
				return NextStatement.GetTableOk(AllowBinaryAccess, SortByString, CommandToken, Position, InBody.MinLine, InBody.ProjectionId);
			else
			{
				int row = OnPaste(InBody);
				return LeadNumber.ProcessQueue(row);
			}
		}

		protected int OnPaste(IsExpression FName)
		{
            // A negative StartsLine is returned unchanged; otherwise ProjectionId is added, so 2
            // with ProjectionId 5 gives 7.
            return (StartsLine < 0 ? StartsLine : StartsLine + FName.ProjectionId);
		}

		protected bool PrePost(GlobalData DirectorySep, int ResponseText, int SomeError, int WeakKey, int WriterValues, IsExpression ApplicationId)
		{
			if (Master == null) return false;
			object log = Master.GetTableOk(ResponseText, SomeError, WeakKey, WriterValues, ApplicationId.MinLine, ApplicationId.ProjectionId);

			bool IsAuto;
			// The filter result must convert to a boolean and the method returns its negation, so
			// a filter giving true yields false. Any other value raises the error below.
			if (InputBehavior.InsertMany(log, out IsAuto)) return !IsAuto;

			FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, SutProvider);
			return false;
		}
		
		protected DataBag Generated;
		protected int StartsLine;
		protected Sprite NextStatement;
		protected Sprite Master;
		protected string SutProvider;
	}
}
