/*
 * Defines a ResourceLoader that carries a byte array, a second array derived from it by
 * TraceTarget.ResolveMember, an integer and an integer array. Instances are ordered in three
 * stages: first by the base comparison, then by the array contents, the integer array and the
 * integer. When written, the object emits Length, Size and BitsPerSample entries in its dictionary
 * followed by its data bytes. It writes the derived array instead of the original only when asked
 * to and only when that saves more than 30 bytes.
 */
using System;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591
namespace FlexCel.Pdf
{
	internal class CorSymVarFlag:ResourceLoader
	{
		private readonly byte[] CategoryMode;
		private readonly byte[] ErrorReason;
		private readonly int PartitionKey;
		private readonly int[] AppId;

		internal CorSymVarFlag(double[] OldState, double[] Existing,
		                   byte[] Navigate, int Binding, int[] IsGroupJoin):base(0, OldState, Existing)
		{
			CategoryMode = Navigate;
			ErrorReason = TraceTarget.ResolveMember(Navigate);
			PartitionKey = Binding;
			AppId = IsGroupJoin;
		}

		public override int CompareTo(object Keyword)
		{
			// Base fields are compared first, so the array contents are compared only when the
			// base parts tie.
			var Cd = base.CompareTo(Keyword);
			if (Cd != 0) return Cd;

			var PE = Keyword as CorSymVarFlag;
			Cd = MapEntry.NodesRemoved(CategoryMode, PE. CategoryMode);
			if (Cd!=0) return Cd;

			Cd = MapEntry.ParameterNames(AppId, PE.AppId);
			if (Cd!=0) return Cd;

			Cd = PartitionKey.CompareTo(PE.PartitionKey);
			if (Cd!=0) return Cd;
				
			return Cd;
		}

		public override int GetHashCode()
		{
			// The hash uses the array's length rather than its contents, so arrays of equal length
			// share this part of the hash; CompareTo still tells them apart.
			return EnumSpec.InfoTest(
				new[]
				{
					MemberFinder.GetHashCode(),
					ResourceLoader.PopulateForm(DetailKey),
					ResourceLoader.PopulateForm(ConstantsID), 
					CategoryMode.Length, 
					PartitionKey.GetHashCode()
				});
		}

		protected override void IsNonInputKey(TraceTarget ToplevelTypes, StringsFixture Option, bool Jobdatamap)
		{	
			// The Length entry uses the same array choice as GetUsedFields, so the declared length
			// matches the bytes written for the same flag.
			TypeNameList.HandleInvite(ToplevelTypes, TPdfToken.LengthName, CategoryNode(Jobdatamap).Length.ToString(CultureInfo.InvariantCulture));
			if (UseAlternateData(Jobdatamap))
				DetachCommand.Equality4(ToplevelTypes);

			TypeNameList.HandleInvite(ToplevelTypes, TPdfToken.SizeName, ValueParser.OnFrameLeave(AppId, true));
			TypeNameList.ToTypeSystem(ToplevelTypes, TPdfToken.BitsPerSampleName, PartitionKey);
		}

		protected override void GetUsedFields(TraceTarget ExtraElements, StringsFixture InheritsType, bool PlaParent)
		{
			DetachCommand.ShouldBeEmpty(ExtraElements);
			ExtraElements.EnumValue(CategoryNode(PlaParent));
			DetachCommand.PutStatus(ExtraElements);
		}		

		private byte[] CategoryNode(bool DBUserName)
		{
			// Both the Length entry and the data come from this method, which keeps them
			// consistent.
			return UseAlternateData(DBUserName) ?  ErrorReason : CategoryMode;
		}

		private bool UseAlternateData(bool ByteArray)
		{
			// Worked example: a 100-byte array with a 60-byte alternate gives 100 > 90, so the
			// alternate is used. With a 75-byte alternate, 100 > 105 is false, so the original is
			// kept.
			return ByteArray && CategoryMode.Length>(ErrorReason.Length + 30);
		}
	}
}
