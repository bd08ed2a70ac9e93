/*
 * Holds the settings of a data-bar conditional format: two value objects for minimum and maximum
 * length, colors, bar widths, flags, direction and axis position. LoadResponses reads them from a
 * format definition and ThenHasOne writes them back. Both rely on the minimum sitting at index 0
 * and the maximum at index 1.
 */
using System;

namespace FlexCel.XlsAdapter;

internal class Assign
{
	public ScopeFixture InnerInvoke;
	public FlexCel.Core.TDataBarColors Implementing;
	public int CaretDisplay;
	public int Shared;
	public bool Classtype;
	public bool Floatprec;
	public bool TheHttpContext;
	public FlexCel.Core.TDataBarDirection GitTokenRoot;
	public bool InvertColors;
	public bool ShuttingDown;
	public FlexCel.Core.TDataBarAxisPosition OutIdx;

	public Assign()
	{
		this.InnerInvoke = new ScopeFixture();
		this.Implementing = new FlexCel.Core.TDataBarColors();
	}

	/// <summary>
	/// MemberwiseClone copies the plain fields, and then the value-object collection and the colors
	/// are replaced by the results of HandleDeleted and Clone instead of being kept as shared
	/// references.
	/// </summary>
	public Assign FindImpl(FileInfoHelper context)
	{
		Assign Result = (Assign)this.MemberwiseClone();

		Result.InnerInvoke = this.InnerInvoke.HandleDeleted(context);
		Result.Implementing = this.Implementing.Clone();

		return Result;
	}

	/// <summary>
	/// Fills rule.FormatDef in place and returns the same rule. A length value is set only when its
	/// value object exists, so an empty collection leaves the definition's lengths unchanged.
	/// </summary>
	internal FlexCel.Core.TConditionalDataBarRule ThenHasOne(ContentFormat format, FlexCel.Core.TConditionalDataBarRule rule)
	{
		FlexCel.Core.TConditionalFormatDefDataBar dataBarDef = rule.FormatDef;

		if (this.InnerInvoke != null)
		{
			if (this.InnerInvoke.OptionalValue >= 1)
			{
				dataBarDef.MinLengthValue = this.InnerInvoke[0].TranslateCount(format);
			}

			if (this.InnerInvoke.OptionalValue >= 2)
			{
				dataBarDef.MaxLengthValue = this.InnerInvoke[1].TranslateCount(format);
			}
		}

		dataBarDef.Colors.OperatorIs(this.Implementing);
		dataBarDef.MaxBarWidth = this.CaretDisplay;
		dataBarDef.MinBarWidth = this.Shared;
		dataBarDef.ShowValues = this.Classtype;
		dataBarDef.HasBorders = this.Floatprec;
		dataBarDef.IsGradient = this.TheHttpContext;
		dataBarDef.Direction = this.GitTokenRoot;
		dataBarDef.IsNegativeBarColorSameAsPositive = this.InvertColors;
		dataBarDef.IsNegativeBarBorderColorSameAsPositive = this.ShuttingDown;
		dataBarDef.AxisPosition = this.OutIdx;

		return rule;
	}

	/// <summary>
	/// Returns all-default settings when formatDef is not a data bar.
	/// </summary>
	internal static Assign LoadResponses(FlexCel.Core.ExcelFile xls, FlexCel.Core.TConditionalFormatDef formatDef)
	{
		var Result = new Assign();
		FlexCel.Core.TConditionalFormatDefDataBar dataBarDef = formatDef as FlexCel.Core.TConditionalFormatDefDataBar;

		if (dataBarDef == null)
		{
			return Result;
		}

		Result.InnerInvoke.MakeSafe(CreateValueObject(xls, dataBarDef.MinLengthValue, FlexCel.Core.TCfvoType.AutoMin));
		Result.InnerInvoke.MakeSafe(CreateValueObject(xls, dataBarDef.MaxLengthValue, FlexCel.Core.TCfvoType.AutoMax));
		Result.Implementing.OperatorIs(dataBarDef.Colors);
		Result.CaretDisplay = dataBarDef.MaxBarWidth;
		Result.Shared = dataBarDef.MinBarWidth;
		Result.Classtype = dataBarDef.ShowValues;
		Result.Floatprec = dataBarDef.HasBorders;
		Result.TheHttpContext = dataBarDef.IsGradient;
		Result.GitTokenRoot = dataBarDef.Direction;
		Result.InvertColors = dataBarDef.IsNegativeBarColorSameAsPositive;
		Result.ShuttingDown = dataBarDef.IsNegativeBarBorderColorSameAsPositive;
		Result.OutIdx = dataBarDef.AxisPosition;

		return Result;
	}

	private static PaletteManager CreateValueObject(FlexCel.Core.ExcelFile xls, FlexCel.Core.TConditionalFormatValueObject valueObject, FlexCel.Core.TCfvoType defaultType)
	{
		// A missing value object becomes one of the given default type, AutoMin or AutoMax, built
		// with an empty Nominator array.
		if (valueObject == null)
		{
			return new PaletteManager(false, defaultType, new FlexCel.Core.DateFormat(Array.Empty<FlexCel.Core.Nominator>()), false);
		}

		return PaletteManager.GetEnumNameMap(xls, valueObject);
	}

	/// <summary>
	/// Equality checks only the value objects, both bar widths and ShowValues; GetHashCode combines
	/// the same fields, so equal instances hash alike.
	/// </summary>
	public override bool Equals(object obj)
	{
		Assign Cfo = obj as Assign;
		if (Cfo == null)
		{
			return false;
		}

		if (!Cfo.InnerInvoke.Equals(this.InnerInvoke))
		{
			return false;
		}

		if (Cfo.Shared != this.Shared)
		{
			return false;
		}

		if (Cfo.CaretDisplay != this.CaretDisplay)
		{
			return false;
		}

		if (Cfo.Classtype != this.Classtype)
		{
			return false;
		}

		return true;
	}

	public override int GetHashCode()
	{
		int Result = this.Classtype ? 1 : 0;
		return FlexCel.Core.RgbFixture.Uncache(new int[] { this.InnerInvoke.GetHashCode(), this.Shared, this.CaretDisplay, Result });
	}

	/// <summary>
	/// True as soon as any value object reports AndHasValue.
	/// </summary>
	internal bool ResolveLValue()
	{
		for (int i = 0; i < this.InnerInvoke.OptionalValue; i++)
		{
			if (this.InnerInvoke[i].AndHasValue)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Passes the AdditionalArgs of each value object that has them to JobWrapper.ForLoop, always
	/// with the same target.
	/// </summary>
	internal void CustomMarshal1(TExtraShapeOptionsRecord target)
	{
		if (this.InnerInvoke == null)
		{
			return;
		}

		for (int i = 0; i < this.InnerInvoke.OptionalValue; i++)
		{
			if (this.InnerInvoke[i].AdditionalArgs != null)
			{
				JobWrapper.ForLoop(this.InnerInvoke[i].AdditionalArgs, target);
			}
		}
	}
}
