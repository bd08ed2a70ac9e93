/*
 * Turns a tag with one to three arguments into a cell reference string written onto each
 * expression at output. With two arguments, they are numeric row and column offsets added to the
 * expression's position. With one or three, the first names a named range, and the reference
 * starts from that range's top-left cell; the optional true/false second and third arguments fix
 * the row or the column. The constructor parses and validates everything, so output only computes
 * addresses.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region json
	internal class JsonFormatter: CustomLanguage
	{
		int Unhandled;
		int WordUtilRaw;
		/// <summary>
		/// Top-left cell of the named range for each sheet, indexed by NameSheetIndex; slot 0 is
		/// the fallback when the active sheet has none. Null means offset mode.
		/// </summary>
		TCellAddress[] EqualityUnits;
		string PointerType;
		bool Navigation;
		bool ForwardTimeout;

		internal JsonFormatter(ExcelFile Values3, TOneCellValue CopiedFiles, string SecureTcpPort, List<TRichString> ResetPalette) : base(SecureTcpPort, TValueType.Ref, -1)
		{
			if (ResetPalette.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, SecureTcpPort);
			if (ResetPalette.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, SecureTcpPort);

			Unhandled = 0;
			WordUtilRaw = 0;
			EqualityUnits = null;
			PointerType = String.Empty;

			if (ResetPalette.Count==1 || ResetPalette.Count == 3)
			{
				PointerType = RoundFixture.MakeTreeNode(ResetPalette[0]);
				EqualityUnits = new TCellAddress[Values3.SheetCount + 1];
				bool found = false;
				// Every named range with a matching name fills its slot, so same-named ranges on
				// different sheets coexist; a later match for the same slot overwrites an earlier
				// one.
				for (int i = 1; i <= Values3.NamedRangeCount; i++)
				{
					TXlsNamedRange nr = Values3.GetNamedRange(i);
					if (String.Equals(PointerType, nr.Name, StringComparison.CurrentCultureIgnoreCase))
					{
						EqualityUnits[nr.NameSheetIndex] = new TCellAddress(Values3.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
						found = true;
					}
				}
				if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, PointerType);

				if (ResetPalette.Count == 3)
				{
					string s = RoundFixture.MakeTreeNode(ResetPalette[1]).Trim();
					if (String.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) Navigation = true;
					else if (!String.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));

					s = RoundFixture.MakeTreeNode(ResetPalette[2]).Trim();
					if (String.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) ForwardTimeout = true;
					else if (!String.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
				}

			}
			if (ResetPalette.Count == 2)
			{
				double StorageInGlobalAssemblyCache;
				if (!ArrayRangeNode.HasErrors(RoundFixture.MakeTreeNode(ResetPalette[0]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out StorageInGlobalAssemblyCache))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, RoundFixture.MakeTreeNode(ResetPalette[0]));
				// A false return from HasErrors throws. Floor rounds down, so a parsed 2.7 gives 2
				// and -0.5 gives -1.
				Unhandled = (int)Math.Floor(StorageInGlobalAssemblyCache);

				double PropertyInSetExpression;
				if (!ArrayRangeNode.HasErrors(RoundFixture.MakeTreeNode(ResetPalette[1]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out PropertyInSetExpression))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, RoundFixture.MakeTreeNode(ResetPalette[1]));
				WordUtilRaw = (int)Math.Floor(PropertyInSetExpression);
			}
		}

		protected override void OutputToJson(int RootUsingScope, int TreeNodes, int AllowDocking, int FriendlyName, IsExpression IsObsolete)
		{
			IsObsolete.DomainLength = PixAutoHide;

			TCellAddress NewRef;
			if (EqualityUnits == null)
			{
				// Offset mode: for example, RootUsingScope 0, AllowDocking 4 and Unhandled 2 give
				// row 7, including the added 1.
				NewRef = new TCellAddress(RootUsingScope + AllowDocking + Unhandled + 1, TreeNodes + FriendlyName + WordUtilRaw + 1);
			}
			else
			{
				TCellAddress Base = EqualityUnits[IsObsolete.ModeRaw.ActiveSheet];
				// Falls back to slot 0 when the active sheet has no range of that name, and throws
				// when neither slot is filled.
				if (Base == null) Base = EqualityUnits[0];
				if (Base == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, PointerType);

				string TargetSheet = String.Empty;
				if (!String.Equals(Base.Sheet, IsObsolete.ModeRaw.SheetName, StringComparison.CurrentCultureIgnoreCase)) TargetSheet = Base.Sheet; //only if named range is in another sheet
				// A true flag drops the offset, keeping the range's own row or column and marking
				// it absolute. For example, base row 5 with AllowDocking 3 gives row 8, or row 5
				// when Navigation is true.
				int i = Navigation ? 0 : AllowDocking;
				int j = ForwardTimeout ? 0 : FriendlyName;
				NewRef = new TCellAddress(TargetSheet, i + Base.Row, j + Base.Col, Navigation, ForwardTimeout);
			}
			IsObsolete.BlobIndex = NewRef.CellRef;
		}
	}
	#endregion //json
}
