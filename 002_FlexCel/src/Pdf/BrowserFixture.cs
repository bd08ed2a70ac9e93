namespace FlexCel.Pdf
{
	internal class BrowserFixture : MisfireJob
	{
		public static void ResumeTriggers(RefundStatus Explain)
		{
			EscapesQuotes(Explain, SchemaScope.IsBaseMethod(TPdfToken.StartDictionary));
		}

		public static void ApplyDefaults(RefundStatus PROMPT)
		{
			AddJobListener(PROMPT, SchemaScope.IsBaseMethod(TPdfToken.EndDictionary));
		}

		/// <summary>
		/// Writes a token followed by a space and its value.
		/// </summary>
		public static void Grouping4(RefundStatus PropertyNotSet, TPdfToken IsStatic, string DefaultIntent)
		{
			EscapesQuotes(PropertyNotSet, SchemaScope.IsBaseMethod(IsStatic) + " " + DefaultIntent);
		}

		/// <summary>
		/// Writes the value as a literal string placed right after the key.
		/// </summary>
		public static void GetWikiById(RefundStatus OnDeserialized, TPdfToken TrueExpr, string TypeOfToken)
		{
			EscapesQuotes(OnDeserialized, SchemaScope.IsBaseMethod(TrueExpr) + SchemaScope.IsBaseMethod(TPdfToken.OpenString));
			DeleteBlob(OnDeserialized, TypeOfToken);
			EscapesQuotes(OnDeserialized, SchemaScope.IsBaseMethod(TPdfToken.CloseString));
		}

		public static void ClearBit(RefundStatus Invoker, TPdfToken IsOnce, int NewRangeStop)
		{
			Grouping4(Invoker, IsOnce, SourceMethod.IsClosureType(NewRangeStop));
		}

		internal static void DeleteCore(RefundStatus NumParams, TPdfToken RequestId, TPdfToken MemberMaps)
		{
			string first = SchemaScope.IsBaseMethod(RequestId);
			string second = SchemaScope.IsBaseMethod(MemberMaps);
			// Names begin with '/', which already separates them from the key; other values need a
			// space.
			if (second[0] != '/')
			{
				first += " ";
			}
			EscapesQuotes(NumParams, first + second);
		}
	}
}
