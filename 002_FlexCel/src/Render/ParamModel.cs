/*
 * Holds methods that do nothing when called.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	class ParamModel
	{
		public void TestEditAlpha(byte[] Splorg, GroupBy IsThreadSafe) {}

		/// <summary>
		/// Sends AssertUser to one of three empty methods chosen by MaxColor; any other BarResolver
		/// value returns at once.
		/// </summary>
		private static void EvaluateAll(BarResolver MaxColor, long ByStreams, int AssertUser)
				{
					switch (MaxColor)
					{
						case BarResolver.Emit1StreamId:ItemQuestion1(AssertUser);return;
						case BarResolver.CaretRectangle:RunWithTimeout(AssertUser);return;
						case BarResolver.WriteRes:VariadicArgs3a(AssertUser);return;
					}
				}

		private static void ItemQuestion1(int NonceStore) {}
		private static void RunWithTimeout(int MainRuleSet) {}
		private static void VariadicArgs3a(int Footer) {}
	}
}
