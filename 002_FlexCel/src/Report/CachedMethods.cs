/*
 * Holds a TValueType.AutoPageBreaks value made of two whole-number percentages. KeyDown2 splits
 * the tag text into at most two arguments, the constructor checks each through SwitchMode7, and
 * TraceTest copies both into the CaseStatement after the base class has filled it.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CachedMethods: MarshalInfo
	{
		private readonly int TooMany;
		private readonly int NoContent204;
		internal CachedMethods(string RealObject, TOneCellValue Mapped1, string NullOne, string MainBundlePath)
			: base(RealObject, TValueType.AutoPageBreaks, -1)
		{
			// An empty first argument defaults to 20 and an empty second to 95; each argument has
			// its own error code.
			NoContent204 = SwitchMode7(NullOne, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			TooMany = SwitchMode7(MainBundlePath, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		/// <summary>
		/// Null or empty text gives ExitFlag; otherwise the parsed double is truncated by the int
		/// cast, so "45.9" gives 45. Text that does not parse, or any result below 0 or above 100,
		/// is passed to ThrowException with RankCode.
		/// </summary>
		private static int SwitchMode7(string PrimalityTest, int ExitFlag, FlxErr RankCode)
		{
			int Result = -1;
			if (PrimalityTest == null || PrimalityTest.Length == 0) Result = ExitFlag;
			else
			{
				double dvalue;
				if (UrlNewTarget.SimplifyMacros(PrimalityTest, CultureInfo.InvariantCulture, out dvalue)) Result = (int)dvalue;
				else FlxMessages.ThrowException(RankCode, PrimalityTest);
			}
			if (Result < 0 || Result > 100) FlxMessages.ThrowException(RankCode, PrimalityTest);
			return Result;
		}

		internal static CachedMethods KeyDown2(TRichString InnerScheduler, TOneCellValue RangeStart, TRichString HasNext)
		{
			List<TRichString> all = new List<TRichString>();
			Js1Exception.CreateComplete(InnerScheduler, HasNext, all);
			// Missing arguments become empty strings and so take the defaults; more than two is an
			// error.
			if (all.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, InnerScheduler);

			string VertexOffset;
			if (all.Count < 1) VertexOffset = "";
			else VertexOffset = JsonException.IdentityTest1(all[0]);

			string Args4;
			if (all.Count < 2) Args4 = "";
			else Args4 = JsonException.IdentityTest1(all[1]);

			return new CachedMethods(InnerScheduler.ToString(), RangeStart, VertexOffset, Args4);
		}

		protected override void TraceTest(int Conferences, int IsManaged, int RouteLength, int IndexBounds, CaseStatement SerializedData)
		{
			base.TraceTest(Conferences, IsManaged, RouteLength, IndexBounds, SerializedData);
			SerializedData.VarName = NoContent204;
			SerializedData.Ldnull = TooMany;
		}
	}
}
