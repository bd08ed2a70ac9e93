/*
 * Writes a PDF stream header on the given target: a Length entry with TheItems, an optional
 * Length1 entry, an optional FlateDecode filter array, then the stream token; TestMapUInt16 writes
 * the matching endstream token after the data.
 */
using System.IO; 
using System.Globalization; 

namespace FlexCel.Pdf
{
	internal static class StreamHead
	{ 		public static void Test3655(SampleEnum Scalar, int Accept, bool Medium)
		{
			// Passing -1 means no Length1 entry is written.
			PhaseOne(Scalar, Accept, Medium, -1);
		}

		public static void PhaseOne(SampleEnum IsHidden, int TheItems, bool CharValue, int ADouble)
		{
			WriterWorkItem.RotateRight(IsHidden);
			QueryOperator.SaveChanges(IsHidden, PersonModel.SessionEnded(TPdfToken.LengthName) + " ");
			IndexOptions.ReloadLoaded(IsHidden, TheItems);
			// Only a non-negative ADouble adds Length1, so 0 writes it and -1 skips it.
			if (ADouble >= 0) QueryOperator.Ruleset(IsHidden, PersonModel.SessionEnded(TPdfToken.Length1Name) + " " + ADouble.ToString(CultureInfo.InvariantCulture));
			if (CharValue) GetLine(IsHidden);
			WriterWorkItem.CreateProfile(IsHidden);
			// The stream token comes after CreateProfile, so the stream data follows the finished
			// header.
			ReadEventsTill(IsHidden);
		}

		public static void GetLine(SampleEnum CatchClauses)
		{
			WriterWorkItem.IsEqual(CatchClauses, TPdfToken.FilterName, PersonModel.SessionEnded(TPdfToken.OpenArray) + PersonModel.SessionEnded(TPdfToken.FlateDecodeName) + PersonModel.SessionEnded(TPdfToken.CloseArray));
		}
		public static void ReadEventsTill(SampleEnum BindByName)
		{
			QueryOperator.Ruleset(BindByName, PersonModel.SessionEnded(TPdfToken.Stream));
		}
		public static void TestMapUInt16(SampleEnum AssemblyNames)
		{
			QueryOperator.Ruleset(AssemblyNames, PersonModel.SessionEnded(TPdfToken.EndStream));
		}
	}
}
