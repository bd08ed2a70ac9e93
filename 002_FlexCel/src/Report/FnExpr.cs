/*
 * Holds two whole-number percentages for automatic page breaks, read from up to two tag arguments.
 * GetMotion splits the tag text into arguments, rejects more than two, and passes any missing ones
 * as null. The constructor then defaults them to 20 and 95 and checks the range 0 to 100.
 * RunProcess runs the base step and writes both values to SortDirection.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class FnExpr : FileParameter
	{
		int Singulars;
		int Customizations;
		internal FnExpr(string Flags64, TOneCellValue RequiredList, string RootElement, string Changing): base(Flags64, TValueType.AutoPageBreaks, -1)
		{
			this.Customizations = FnExpr.CreateSibling(RootElement, 20, FlexCel.Core.FlxErr.ErrInvalidAutoPageBreaksPercent);
			this.Singulars = FnExpr.CreateSibling(Changing, 95, FlexCel.Core.FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		/// <summary>
		/// The int cast truncates toward zero, so "45.9" gives 45. Unreadable text leaves val at
		/// -1, which the range check below also rejects.
		/// </summary>
		private static int CreateSibling(string ResourceLoader, int Flushes, FlexCel.Core.FlxErr EventEntryHTML)
		{
			int val = -1;
			if (ResourceLoader == null || ResourceLoader.Length == 0) val = Flushes;
			else 
			{
			    double tmpVal;
                if (FlexCel.Core.ArglistAccess.InsertCalendar(ResourceLoader, System.Globalization.CultureInfo.InvariantCulture, out tmpVal))
			    {
			        val = (int)tmpVal;
			    }
			    else FlexCel.Core.FlxMessages.ThrowException(EventEntryHTML, ResourceLoader);
			}
			if (val < 0 || val > 100) FlexCel.Core.FlxMessages.ThrowException(EventEntryHTML, ResourceLoader);
			return val;
		}

		internal static FnExpr GetMotion(FlexCel.Core.TRichString CompletionData, TOneCellValue TypeNames, FlexCel.Core.TRichString CurrentSchemas)
		{
			List<FlexCel.Core.TRichString> args = new List<FlexCel.Core.TRichString>();
			OutputVisitor.BlockCopyChars(CompletionData, CurrentSchemas, args);
			if (args.Count > 2) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooMuchArgs, CompletionData);
			string val1 = args.Count < 1 ? null : FlexCel.Core.FromDateTime.TestHue(args[0]);
			string val2 = args.Count < 2 ? null : FlexCel.Core.FromDateTime.TestHue(args[1]);
			return new FnExpr(CompletionData.ToString(), TypeNames, val1, val2);
		}

        protected override void RunProcess(int HostName, int County, int Deletetrigger, int Mscorlib, PersonTwo SortDirection)
		{
			base.RunProcess(HostName, County, Deletetrigger, Mscorlib, SortDirection);
			// The first argument (default 20) goes to NumLineNumbers and the second (default 95)
			// to TheCookies.
			SortDirection.NumLineNumbers = this.Customizations;
			SortDirection.TheCookies = this.Singulars;
		}
	}
}
