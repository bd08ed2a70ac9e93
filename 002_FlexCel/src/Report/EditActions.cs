/*
 * Calls a user-defined function with arguments parsed from the tag parameters. GetInputQueue
 * parses each parameter into a cell value, and the constructor refuses a missing function.
 * ReadXmlString evaluates every argument in order, passes the resulting object array to the
 * function's Evaluate, and stores its return as the result.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;
#region Interop
#endregion
namespace FlexCel.Report
{
	internal class EditActions: ReadIndexStats
	{
		[Borrower]
		internal TFlexCelUserFunction Normalize;
		internal TOneCellValue[] OriginalValue;

		internal EditActions(string NamespaceToken, TOneCellValue ReplicaSetName, TFlexCelUserFunction Heading, TOneCellValue[] AlsoInPath, int AsBsonMinKey): base(NamespaceToken, TValueType.Array,AsBsonMinKey)
		{
			// A null function throws at construction, so every built instance has a function to
			// call in ReadXmlString.
			if (Heading==null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
			Normalize = Heading; OriginalValue = AlsoInPath;
		}

		internal static EditActions GetInputQueue(ExcelFile TotalBytesSent, SetterBinder Probability, PullOperation Anchor, FlexCelReport StringA, TFlexCelUserFunction AsObjectId, TOneCellValue Iteration, TRichString TooltipText, TRichString PrivateWrite, int DefaultTag)
		{
			List<TRichString> UserDifferentFromOwner=new List<TRichString>();
			int ActualParams=-1;
			RecType.AddPutRoute(TooltipText, PrivateWrite, UserDifferentFromOwner);

			TOneCellValue[] Parsed=new TOneCellValue[UserDifferentFromOwner.Count];

			for (int i=0; i<Parsed.Length; i++)
			{
				Parsed[i]=RecType.GetInterceptor(RecType.LengthIs60(TotalBytesSent, UserDifferentFromOwner[i], ref ActualParams), TotalBytesSent, Probability, ActualParams, Anchor, StringA);
			}

			return new EditActions(TooltipText.ToString(), Iteration, AsObjectId, Parsed,DefaultTag);
		}

		protected override void  Dispose(bool RunTicks)
		{
			try
			{
				if (RunTicks)
				{
					// Arguments are disposed only on explicit disposal; base.Dispose runs in
					// finally even if one of them throws.
					foreach(TOneCellValue t in OriginalValue)
						if (t!=null) t.Dispose();
				}
			}
			finally
			{
				base.Dispose(RunTicks);
			}
		}

		protected override void  ReadXmlString(int  multiset, int  extern_methods, int  EventBusTransformationProvider, int  Usec1, UpdateHelper text_extractor)
		{
			object[] values= new object[OriginalValue.Length];
			UpdateHelper p=new UpdateHelper();

			for (int i=0; i<values.Length; i++)
			{
				p.EnsureIsZero();
				// Each argument starts from a reset helper that carries the caller's Correct,
				// ExtraMembers and WriterSource.
				p.Correct=text_extractor.Correct;
				p.ExtraMembers = text_extractor.ExtraMembers;
				p.WriterSource=text_extractor.WriterSource;
				this.OriginalValue[i].AndTest(multiset, extern_methods, EventBusTransformationProvider, Usec1, p);
				values[i]=p.FdReservedMask;
				
				// When an argument leaves Correct above zero, Correct and ExtraMembers are copied
				// back to the caller, so the following arguments and the caller see the updated
				// values.
				if (p.Correct>0)
				{
					text_extractor.Correct=p.Correct;
					text_extractor.ExtraMembers = p.ExtraMembers;
				}
			}

			text_extractor.FdReservedMask=this.Normalize.Evaluate(values);
			text_extractor.NodeFactory=this.LockSlim;
		}
	}
}
