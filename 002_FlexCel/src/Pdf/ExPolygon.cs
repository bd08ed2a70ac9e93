/*
 * Holds a three-level jagged table of FieldsDocument entries and a RunningSearch array, and uses
 * the two CaseClause lookups to pick one entry per PointIsVertex call. The table is built
 * top-down: EndInvoke, then CreateListener for each outer slot, then TestMongoDB for each middle
 * slot, and only then can SeqReturnsASeq store leaves. PutExpires supplies the RunningSearch array
 * separately.
 */
using FlexCel.Core;
namespace FlexCel.Pdf
{
	internal class ExPolygon: FakeBehavior
	{
		public CaseClause ConstantScope;
		public CaseClause QueryFailure;
		RunningSearch[] ReleaseAccess;
		FieldsDocument[][][] Underlying;
		internal void EndInvoke(int IsFrozen)
		{
			Underlying = new FieldsDocument[IsFrozen][][];
		}
		internal void CreateListener(int CommandResult, int TextConvert)
		{
			Underlying[CommandResult] = new FieldsDocument[TextConvert][];
		}
		internal void TestMongoDB(int Friends, int Cancelled, int CloseOutput)
		{
			Underlying[Friends][Cancelled] = new FieldsDocument[CloseOutput];
		}
		internal void SeqReturnsASeq(int ThisName, int DesiredWidth, int OnceProp, FieldsDocument HasLoadError)
		{
			Underlying[ThisName][DesiredWidth][OnceProp] = HasLoadError;
		}
		internal void PutExpires(RunningSearch[] IndentLengths)
		{
			ReleaseAccess = IndentLengths;
		}
		/// <summary>
		/// The outer index comes from QueryFailure applied to the value at the position AssertField
		/// reports. The RunningSearch comes from ConstantScope applied to the value at 0. The
		/// middle index is ContentVisible of OpenProcess(0), and the inner index is that
		/// RunningSearch's Today. Any failed lookup or out-of-range index returns false before
		/// TestCanLimit is reached.
		/// </summary>
		public override bool PointIsVertex(SymbolWriter ImageSource, BamlRecordType CanGet, int SomeBool, int[] LineTerminator, int InDocument, ChainsawTarget HasAutoIncPK, ushort Flags32)
		{
			if (!ImageSource.AssertField(HasAutoIncPK, 8, out int position)) return false;
			int outerIndex = QueryFailure.GetRVA(ImageSource.AsOperator(position));
			if (outerIndex < 0 || outerIndex >= Underlying.Length) return false;
			int accessIndex = ConstantScope.GetRVA(ImageSource.AsOperator(0));
			if (accessIndex < 0 || accessIndex >= ReleaseAccess.Length) return false;
			ushort innerIndex = ReleaseAccess[accessIndex].Today;
			Client1 client = ImageSource.OpenProcess(0);
			if (client.ContentVisible < 0 || client.ContentVisible >= Underlying[outerIndex].Length) return false;
			// innerIndex is a ushort, so it can't be negative and only the upper bound is checked.
			if (innerIndex >= Underlying[outerIndex][client.ContentVisible].Length) return false;
			FieldsDocument target = Underlying[outerIndex][client.ContentVisible][innerIndex];
			FieldsDocument source = ReleaseAccess[accessIndex].SecretType;
			target.TestCanLimit(source, ImageSource, MapReader.PEVerify(ImageSource.AsOperator(position), LineTerminator), InDocument, position);
			return true;
		}
	}
}
