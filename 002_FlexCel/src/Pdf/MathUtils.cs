/*
 * Holds a byte payload with an alternative form computed at construction, plus an int array and an
 * int written as the Size and BitsPerSample entries. CompareTo and GetHashCode extend the base
 * ordering, so objects with equal content compare equal. CloseFigure writes the dictionary entries
 * and ImportInt writes the stream body. Both choose their bytes through SimpleField with the same
 * flag, so the Length entry matches the written data.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class MathUtils : TClassDefFormat2
	{
		byte[] Declarators;
		byte[] UsernameKey;
		int SizeElement;
		int[] BackGc;

		internal MathUtils(double[] ScrollOffset, double[] Exceptions, byte[] KeyboardId, int ScrollMode, int[] IncludeFiles) : base(0, ScrollOffset, Exceptions)
		{
			Declarators = KeyboardId;
			// Computed once here, so the Length entry and the stream body reuse the same
			// alternative bytes.
			UsernameKey = JsonArray.CreateBinding(KeyboardId);
			SizeElement = ScrollMode;
			BackGc = IncludeFiles;
		}

		public override int CompareTo(object ThreadLocks)
		{
			// Ties in the base comparison are broken by payload bytes, then the int array, then
			// SizeElement; the first nonzero result is returned.
			int ret = base.CompareTo(ThreadLocks);
			if (ret != 0) return ret;
			MathUtils imd = ThreadLocks as MathUtils;
			ret = FlexCel.Core.StatsStorage.MergeDoc(Declarators, imd.Declarators);
			if (ret != 0) return ret;


			ret = FlexCel.Core.StatsStorage.EnterBusy(BackGc, imd.BackGc);
			if (ret != 0) return ret;


			ret = SizeElement.CompareTo(imd.SizeElement);
			if (ret != 0) return ret;

			return ret;
		}

		public override int GetHashCode()
		{
			// Hashes only the payload length, not its bytes, so objects equal under CompareTo also
			// hash equal.
			return FlexCel.Core.ATransientSet.TestGreenInfo(new int[] { Resources.GetHashCode(), TClassDefFormat2.CreateSocket(ConfigsCmd), TClassDefFormat2.CreateSocket(Canceled), Declarators.Length, SizeElement.GetHashCode() });
		}

		private byte[] SimpleField(bool OriginName)
		{
			if (CanDrag(OriginName)) return UsernameKey;
			return Declarators;
		}

		private bool CanDrag(bool Severity)
		{
			// The alternative is used only when asked for and it saves more than 30 bytes. With
			// 100 raw bytes, 69 alternative bytes qualify (100 > 99) but 70 do not (100 > 100 is
			// false).
			return Severity && Declarators.Length > UsernameKey.Length + 30;
		}

		protected override void CloseFigure(JsonArray WrappedTarget, MetaDataImport BestFriend, bool ResourceLoader)
		{
			RegexReader.EventEntry(WrappedTarget, TPdfToken.LengthName, SimpleField(ResourceLoader).Length.ToString(CultureInfo.InvariantCulture));
			// The extra entry is added only when the alternative bytes are chosen, matching
			// SimpleField.
			if (CanDrag(ResourceLoader)) PlaceGeoJson.CallInGuard(WrappedTarget);
			RegexReader.EventEntry(WrappedTarget, TPdfToken.SizeName, NullOptimizer.ItemStar1(BackGc, true));
			RegexReader.IsTimeIncluded(WrappedTarget, TPdfToken.BitsPerSampleName, SizeElement);
		}

		protected override void ImportInt(JsonArray Callstack, MetaDataImport IdProperty, bool RequiredList)
		{
			PlaceGeoJson.InputWithGuid(Callstack);
			// Uses the same flag as CloseFigure, so the bytes written match the Length entry.
			Callstack.GetToken(SimpleField(RequiredList));
			PlaceGeoJson.OpenMethod(Callstack);
		}
	}
}
