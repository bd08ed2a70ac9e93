/*
 * Holds four SubDest values with value equality over all four. InsertText builds a new instance
 * whose set fields are each passed through IsBetterMatch with the given argument.
 */
using System;

using SizeInt = System.Int32;
using SizeUInt = System.Int32;
using PositionInt = System.Int32;

namespace FlexCel.Core
{
	internal class LeafLabel
	{
		internal SubDest CallVirt;
		internal SubDest AutoHideSize;
		internal SubDest Correct;
		internal SubDest DataStrategy;

		public override bool Equals(object HtmlDataSource)
		{
			LeafLabel Editorconfig = HtmlDataSource as LeafLabel;
			if (Editorconfig == null) return false;

			if (!Equals(CallVirt, Editorconfig.CallVirt)) return false;
			if (!Equals(AutoHideSize, Editorconfig.AutoHideSize)) return false;
			if (!Equals(Correct, Editorconfig.Correct)) return false;
			if (!Equals(DataStrategy, Editorconfig.DataStrategy)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(CallVirt, AutoHideSize, Correct, DataStrategy);
		}

		public LeafLabel InsertText(CV_cookietype DeclType)
		{
			// Fields that are null here stay null in the result, because the IsBetterMatch call is
			// skipped for them.
			LeafLabel Editorconfig = new LeafLabel();
			if (CallVirt != null) Editorconfig.CallVirt = CallVirt.IsBetterMatch(DeclType);
			if (AutoHideSize != null) Editorconfig.AutoHideSize = AutoHideSize.IsBetterMatch(DeclType);
			if (Correct != null) Editorconfig.Correct = Correct.IsBetterMatch(DeclType);
			if (DataStrategy != null) Editorconfig.DataStrategy = DataStrategy.IsBetterMatch(DeclType);
			return Editorconfig;

		}

	}
}
