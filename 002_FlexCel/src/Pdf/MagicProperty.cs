/*
 * Looks up a position adjustment for a pair of glyphs and applies one adjustment to each glyph.
 * When both FooBase maps are set, the two glyphs are mapped to a row and a column of TagExpr.
 * Otherwise the row is the coverage index of the first glyph, and that row is binary-searched for
 * the second glyph. The table is built by MarkLabel, then SetStackTrace once per row.
 */
using System;
using ExtractNum = System.UIntPtr;
using AdjustParamDataType = System.UInt32;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Handles position adjustments in a string. Example, in pairAdjustment contains kerning info.
	/// </summary>
	/// <remarks>
	/// ApplyBidiAlgorithmSubstitutions are done for one character, adjustments are affected by pairs of characters, thus the lookup table is bigger.
	/// </remarks>
	internal class MagicProperty: DerivedNew
	{
		public AuthInfo[][] TagExpr;

		#region ApplyBidiAlgorithmSubstitutions

        private FooBase IdMemberMap;
		private FooBase JobExecDates;
		internal void MarkLabel(int AsString)
		{
			TagExpr = new AuthInfo[AsString][];
		}

		internal void SetStackTrace(int CacheHits, int NameSuffix)
		{
			TagExpr[CacheHits] = new AuthInfo[NameSuffix];
		}

		internal void TestLinqCount(FooBase TokenIssuer)
		{
			IdMemberMap = TokenIssuer;
		}

		/// <summary>
		/// TestLinqCount and DockTarget must both be set, since once IdMemberMap is set,
		/// JobExecDates is used without a null check.
		/// </summary>
		internal void DockTarget(FooBase VerifyMD5)
		{
			JobExecDates = VerifyMD5;
		}

        private bool FormsAuth(int HasOverloads, ushort Decimal2, ushort JsonConvert, out AuthInfo RouteLength)
		{
			if (IdMemberMap != null)
			{
				int first = IdMemberMap.ItemStar1(Decimal2);
				int second = JobExecDates.ItemStar1(JsonConvert);

				// Columns are checked only against the length of row 0, so every row is taken to
				// have the same width.
				if (TagExpr.Length < 1 || first < 0 || first >= TagExpr.Length || second < 0 || second >= TagExpr[0].Length)
				{
                    RouteLength = new AuthInfo();
					return false;
				}

				RouteLength = TagExpr[first][second];
				return true;
			}

			AuthInfo Value2 = new AuthInfo();
			Value2.Awaiters = JsonConvert;

			int Index = Array.BinarySearch(TagExpr[HasOverloads], Value2, SparkleUI.TextViewList);
			if (Index < 0)
			{
                RouteLength = new AuthInfo();

				return false;
			}

			RouteLength = TagExpr[HasOverloads][Index];
			return true;
		}

		public override bool SetTimeRange(ModelBind PrecedingQuery, PathSegment QueueEndpoint, int InitialCatalog, int[] OwnerEmail, int InterfaceName, CloudsData SomeString, ushort IsAutoClass)
		{
			int regularCharLine = HostServer.GetLineSpan(PrecedingQuery.GetContexts(0));
			// The row bound is checked here only in search mode; in mapped mode the row comes from
			// IdMemberMap and is checked in FormsAuth.
			if (regularCharLine < 0 || (IdMemberMap == null && regularCharLine >= TagExpr.Length))
				return false;

			int RegularCharPosition;
			if (!PrecedingQuery.AddPartCommand(SomeString, IsAutoClass, out RegularCharPosition))
				return false;

			AuthInfo Values4;
			if (!FormsAuth(regularCharLine, PrecedingQuery.GetContexts(0), PrecedingQuery.GetContexts(RegularCharPosition), out Values4))
				return false;

			Values4.Ldexceptions.RequiresHttps(PrecedingQuery, 0);
			Values4.ArgumentCount.RequiresHttps(PrecedingQuery, RegularCharPosition);
			return true;
		}
		#endregion
	}
}
