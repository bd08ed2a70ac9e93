/*
 * Writes pieces of PDF syntax to a JsonLists stream: dictionary open and close markers,
 * token-value pairs, integers and delimited strings. TPdfToken values become text through
 * RunnerForm.GetJobBuilder.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Required : ArrayHelper
	{
		public static void SpecTestDivInt(JsonLists DataStream)
		{
			UpdateVisible(DataStream, RunnerForm.GetJobBuilder(TPdfToken.StartDictionary));
		}

        public static void MixinWithArgs(JsonLists DataStream)
		{
			StartEditing(DataStream, RunnerForm.GetJobBuilder(TPdfToken.EndDictionary));
		}

        public static void RadioToggle(JsonLists DataStream, TPdfToken Token, string Value)
		{
			UpdateVisible(DataStream, RunnerForm.GetJobBuilder(Token) + " " + Value);
		}

        public static void FromPosition(JsonLists DataStream, TPdfToken Token, string Text)
		{
			// The token and the open-string marker come first, then the text through Logical3,
			// then the close marker, so the value sits inside the string delimiters.
			UpdateVisible(DataStream, RunnerForm.GetJobBuilder(Token) + RunnerForm.GetJobBuilder(TPdfToken.OpenString));
			Logical3(DataStream, Text);
			UpdateVisible(DataStream, RunnerForm.GetJobBuilder(TPdfToken.CloseString));
		}

		public static void ReadAssembly(JsonLists DataStream, TPdfToken Token, int Value)
		{
			RadioToggle(DataStream, Token, MessageHeader.Search(Value));
		}

		/// <summary>
		/// Writes a name followed by a value. A space is added between them unless the value starts with "/".
		/// </summary>
		internal static void TestJoin(JsonLists DataStream, TPdfToken Name, TPdfToken Value)
		{
			string n = RunnerForm.GetJobBuilder(Name);
			string v = RunnerForm.GetJobBuilder(Value);
			// Reading v[0] requires that the value token's text is not empty.
			if (v[0] != '/') n += " ";
			UpdateVisible(DataStream, n + v);
		}
	}
}
