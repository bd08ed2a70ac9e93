/*
 * Exposes the text, alignment and rotation settings of a cell-like object as core types. It does
 * this by casting the inherited Editor to SqlColumn and forwarding every call to it. The alignment
 * setters pack their value into bit fields of that object's ServerRegex flags.
 */
namespace FlexCel.XlsAdapter
{
#region MainPage

internal class MainPage: SchemaScope
{
	internal MainPage(StateMachine header, TryFinally info, Department department, NewsSkillState state)
		:
		base(header, info, department, state)
	{
	}

	/// <summary>
	/// Builds its own header from the fixed values 0, 61453 and 0L, and clears ReadLocalTime.
	/// </summary>
	internal MainPage(TryFinally info, Department department, NewsSkillState state)
		:
		base(new StateMachine(0, 61453, 0L), info, department, state)
	{
		ReadLocalTime = 0;
	}

	internal FlexCel.Core.TRichString ToLines(FlexCel.Core.ExcelFile workbook)
	{
		return ((SqlColumn)Editor).AreNotEqual(workbook);
	}

	internal void MakeRequest(FlexCel.Core.TRichString value, FlexCel.Core.IFlexCelFontList fontList)
	{
		((SqlColumn)Editor).Reorder(value, fontList);
	}

	internal bool WarningAssert
	{
		get
		{
			return ((SqlColumn)Editor).AutoScroll;
		}
		set
		{
			((SqlColumn)Editor).AutoScroll = value;
		}
	}

	internal FlexCel.Core.THFlxAlignment IsAbsoluteUrl
	{
		get
		{
			return ((SqlColumn)Editor).CreatePointer();
		}

		// Bits 1 to 3 (mask 14) are cleared first, so the old horizontal value cannot leak into
		// the new one. Any value not listed below, including general and left, stores 2.
		set
		{
			((SqlColumn)Editor).ServerRegex &= ~14;

			switch (value)
			{
				case FlexCel.Core.THFlxAlignment.center:
					((SqlColumn)Editor).ServerRegex |= 4;
					break;
				case FlexCel.Core.THFlxAlignment.right:
					((SqlColumn)Editor).ServerRegex |= 6;
					break;
				case FlexCel.Core.THFlxAlignment.justify:
					((SqlColumn)Editor).ServerRegex |= 8;
					break;
				case FlexCel.Core.THFlxAlignment.distributed:
					((SqlColumn)Editor).ServerRegex |= 14;
					break;
				default:
					((SqlColumn)Editor).ServerRegex |= 2;
					break;
			}

		}
	}

	internal FlexCel.Core.TVFlxAlignment LineTerminator
	{
		get
		{
			return ((SqlColumn)Editor).ComputeAlpha();
		}

		// Bits 4 to 6 (mask 112) hold the vertical alignment and are cleared first. For example,
		// bottom stores 48, which is 3 shifted left by four bits; top and other values store 16.
		set
		{
			((SqlColumn)Editor).ServerRegex &= ~112;

			switch (value)
			{
				case FlexCel.Core.TVFlxAlignment.center:
					((SqlColumn)Editor).ServerRegex |= 32;
					break;
				case FlexCel.Core.TVFlxAlignment.bottom:
					((SqlColumn)Editor).ServerRegex |= 48;
					break;
				case FlexCel.Core.TVFlxAlignment.justify:
					((SqlColumn)Editor).ServerRegex |= 64;
					break;
				case FlexCel.Core.TVFlxAlignment.distributed:
					((SqlColumn)Editor).ServerRegex |= 112;
					break;
				default:
					((SqlColumn)Editor).ServerRegex |= 16;
					break;
			}

		}
	}

	internal FlexCel.Core.TTextRotation Scores
	{
		get
		{
			// Any stored code outside 1 to 3 reads back as Normal.
			switch (((SqlColumn)Editor).PlusRole)
			{
				case 1:
					return FlexCel.Core.TTextRotation.Vertical;
				case 2:
					return FlexCel.Core.TTextRotation.Rotated90Degrees;
				case 3:
					return FlexCel.Core.TTextRotation.RotatedMinus90Degrees;
				default:
					return FlexCel.Core.TTextRotation.Normal;
			}
		}
		set
		{
			// A value not listed here leaves PlusRole unchanged, because there is no default case.
			switch (value)
			{
				case FlexCel.Core.TTextRotation.Normal:
					((SqlColumn)Editor).PlusRole = 0;
					break;
				case FlexCel.Core.TTextRotation.Rotated90Degrees:
					((SqlColumn)Editor).PlusRole = 2;
					break;
				case FlexCel.Core.TTextRotation.RotatedMinus90Degrees:
					((SqlColumn)Editor).PlusRole = 3;
					break;
				case FlexCel.Core.TTextRotation.Vertical:
					((SqlColumn)Editor).PlusRole = 1;
					break;
			}
		}
	}

	internal override bool SpecTestDivInt(ref XorBlendOp blendOp)
	{
		bool result = base.SpecTestDivInt(ref blendOp);
		// The base result is kept, but blendOp is overwritten with AssemblyLists no matter what
		// the base set.
		blendOp = XorBlendOp.AssemblyLists;
		return result;
	}

	internal string RunQueries(IsNotPartial partial, TChartFontIndexRecord count)
	{
		return ((SqlColumn)Editor).AddOptional(count, partial);
	}

}

#endregion
}
