/*
 * Returns the value at a given row and column of a named dataset. CollapseLines parses four parts
 * (dataset name, optional row expression, required column expression and optional fallback text)
 * and finds the dataset by name. ReadXmlString evaluates the row and column and converts them to
 * indexes. It then reads the cell, or returns the fallback text when either index falls outside
 * the dataset.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Holds a list aggregate reference.
	/// </summary>
	internal class ServiceRemoved: ReadIndexStats
	{
		[Borrower]
		protected PullOperation TheEncoding;

		protected DialogTrace TokenCache;

		protected DialogTrace PropertyPtr;

		private readonly TRichString SequencePoint;
		

		protected ServiceRemoved(string OpenIdChannel, TOneCellValue RenderContext, PullOperation TheCookie, DialogTrace OtherId, DialogTrace LayoutNames, TRichString RouteName, TValueType TrueStatement)
			:	base(OpenIdChannel, TrueStatement, -1)
		{
			this.TheEncoding=TheCookie;
			this.TokenCache=LayoutNames;
			this.PropertyPtr = OtherId;
			this.SequencePoint = RouteName;
		}

		internal static ReadIndexStats CollapseLines(ExcelFile ShowTitleBar, SetterBinder RegisterValue, int Dependency, TOneCellValue DefaultLocale, TRichString AccessorFirst, TRichString ReadEmailIndex, PullOperation Producers, FlexCelReport DomainWildcard)
		{
			TRichString[] InvalidReason=new TRichString[4];
			RecType.ListTemplates(AccessorFirst, ReadEmailIndex, InvalidReason, true);

			// The first three parts must exist, and the dataset name and the column part must not
			// be blank; the row part may be blank.
			if (InvalidReason[0] == null || InvalidReason[1] == null || InvalidReason[2] == null) 
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs,AccessorFirst.ToString());

			string AggregatedDataset=InvalidReason[0].ToString().Trim();
			string ColumnResult=InvalidReason[1].ToString().Trim();
			string ColumnError=InvalidReason[2].ToString().Trim();

			if (AggregatedDataset.Length==0 || ColumnError.Length==0) 
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs,AccessorFirst.ToString());
				
			PullOperation EventHandler= Producers;
			while (EventHandler!=null && !string.Equals(EventHandler.FubuRequest, AggregatedDataset, StringComparison.OrdinalIgnoreCase)) EventHandler=EventHandler.Converted;
	
			if (EventHandler==null || EventHandler.ModeKind==null)
				EventHandler=DomainWildcard.BeforeScenario(Producers, AggregatedDataset, (string)AccessorFirst);


            // Both expressions are built against the chain passed in, not the dataset found above;
            // the second part becomes the row expression and the third the column expression.
            DialogTrace JoinStringExpression = string.IsNullOrEmpty(ColumnResult) ? null : new DialogTrace(ColumnResult, ShowTitleBar, Producers, DomainWildcard, RegisterValue);
            DialogTrace FilterExp = new DialogTrace(ColumnError, ShowTitleBar, Producers, DomainWildcard, RegisterValue);

			return new ServiceRemoved(Convert.ToString((string)AccessorFirst, CultureInfo.CurrentCulture), DefaultLocale, 
				EventHandler, 
				JoinStringExpression, FilterExp, 
				InvalidReason[3],
				TValueType.Aggregate);
		}
		protected override void  ReadXmlString(int Rectangle, int Dockerfile, int ColumnTemplate, int ButtonToolTip, UpdateHelper IsConditional)
		{
			IsConditional.NodeFactory=this.LockSlim;
            EventModel RecordSetNest = this.TheEncoding.ModeKind;

            object o;

            // Without a row expression, the dataset's AutoDetect value is the row. The row must
            // evaluate to a double, and Convert.ToInt32 rounds halves to even, so 2.5 gives row 2.
            o = (this.PropertyPtr == null ? (object)(double)this.TheEncoding.ModeKind.AutoDetect : this.PropertyPtr.WriteHeaders(Rectangle, Dockerfile, ColumnTemplate, ButtonToolTip, IsConditional.WriterSource, IsConditional.ExtraMembers));
            if (!(o is double))
                FlxMessages.ThrowException(FlxErr.ErrInvalidRow, FlexCel.Core.Logger.MakeResult(o)); //invalid row

			int TheRow=System.Convert.ToInt32(o, CultureInfo.CurrentCulture);

			int FieldIndex=-1;
			o=this.TokenCache.WriteHeaders(Rectangle, Dockerfile, ColumnTemplate, ButtonToolTip, IsConditional.WriterSource, IsConditional.ExtraMembers);
			// A numeric column is taken as an index; anything else is turned into text and looked
			// up by name with ReadKey.
			if (o is double)
			{
				FieldIndex=System.Convert.ToInt32(o, CultureInfo.CurrentCulture);
			}
            else
            {
                FieldIndex = RecordSetNest.ReadKey(FlexCel.Core.Logger.MakeResult(o));
            }

            // Valid rows run from 0 to CurrentPC - 1 and fields from 0 to CreateStream - 1. With
            // CurrentPC 10, row 10 is out of range, and the fallback text is returned when one was
            // given.
            if (TheRow < 0 || TheRow >= RecordSetNest.CurrentPC || FieldIndex < 0 || FieldIndex >= RecordSetNest.CreateStream)
            {
                if (this.SequencePoint != null)
                {
                    IsConditional.FdReservedMask = this.SequencePoint;
                    return;
                }
            }
            IsConditional.FdReservedMask = RecordSetNest.CombinePath(TheRow, FieldIndex);
		}
	}
}
