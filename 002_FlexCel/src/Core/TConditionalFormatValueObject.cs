using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// A value used as a threshold by conditional formatting rules.
/// </summary>
public class TConditionalFormatValueObject
{
	private bool FGreaterThanOrEqual;

	private TCfvoType FVoType;

	private string FValue;

	/// <summary>
	/// Creates a new  <see cref="T:FlexCel.Core.TConditionalFormatValueObject" /> and sets its <see cref="P:FlexCel.Core.TConditionalFormatValueObject.GreaterThanOrEqual" /> , <see cref="P:FlexCel.Core.TConditionalFormatValueObject.VoType" /> and <see cref="P:FlexCel.Core.TConditionalFormatValueObject.Value" />  to default values.
	/// </summary>
	public TConditionalFormatValueObject()
	{
	}

	/// <summary>
	/// Creates a new  <see cref="T:FlexCel.Core.TConditionalFormatValueObject" /> and sets its <see cref="P:FlexCel.Core.TConditionalFormatValueObject.GreaterThanOrEqual" /> , <see cref="P:FlexCel.Core.TConditionalFormatValueObject.VoType" /> and <see cref="P:FlexCel.Core.TConditionalFormatValueObject.Value" />  to the given values.
	/// </summary>
	/// <param name="aGreaterThanOrEqual">Value of <see cref="P:FlexCel.Core.TConditionalFormatValueObject.GreaterThanOrEqual" /> for the new <see cref="T:FlexCel.Core.TConditionalFormatValueObject" />.</param>
	/// <param name="aVoType">Value of <see cref="P:FlexCel.Core.TConditionalFormatValueObject.VoType" /> for the new <see cref="T:FlexCel.Core.TConditionalFormatValueObject" />.</param>
	/// <param name="aValue">Value of <see cref="P:FlexCel.Core.TConditionalFormatValueObject.Value" /> for the new <see cref="T:FlexCel.Core.TConditionalFormatValueObject" />.</param>
	public TConditionalFormatValueObject(bool aGreaterThanOrEqual, TCfvoType aVoType, string aValue)
	{
		GreaterThanOrEqual = aGreaterThanOrEqual;
		VoType = aVoType;
		Value = aValue;
	}

	/// <summary>
	/// If the condition should be true when comparing the value with this one using greater than or equal, or if it should be greater than
	/// </summary>
	public bool GreaterThanOrEqual
	{
		get
		{
			return FGreaterThanOrEqual;
		}
		set
		{
			FGreaterThanOrEqual = value;
		}
	}

	/// <summary>
	/// Type of value that will be compared.
	/// </summary>
	public TCfvoType VoType
	{
		get
		{
			return FVoType;
		}
		set
		{
			FVoType = value;
		}
	}

	/// <summary>
	/// Constant value that will be compared. This is only used when <see cref="P:FlexCel.Core.TConditionalFormatValueObject.VoType" /> is <see cref="F:FlexCel.Core.TCfvoType.Number" /> or <see cref="F:FlexCel.Core.TCfvoType.Percent" />, and is ignored in any other case.
	/// </summary>
	public string Value
	{
		get
		{
			return FValue;
		}
		set
		{
			FValue = value;
		}
	}

	/// <summary>
	/// Creates a copy of this <see cref="T:FlexCel.Core.TConditionalFormatValueObject" />.
	/// </summary>
	/// <returns>A copy of this <see cref="T:FlexCel.Core.TConditionalFormatValueObject" />.</returns>
	public TConditionalFormatValueObject Clone()
	{
		return new TConditionalFormatValueObject(GreaterThanOrEqual, VoType, Value);
	}

	/// <summary>
	/// Compares if 2 conditional format value rules are equal.
	/// </summary>
	/// <param name="obj">Conditional format value rule to compare.</param>
	/// <returns>True if they are equal.</returns>
	public override bool Equals(object obj)
	{
		// Two objects are equal only when the flag, type and value string all match; the value
		// compares by ordinal string equality, so "1" and "1.0" differ.
		TConditionalFormatValueObject tConditionalFormatValueObject = obj as TConditionalFormatValueObject;
		if (tConditionalFormatValueObject == null)
		{
			return false;
		}
		if (FGreaterThanOrEqual == tConditionalFormatValueObject.FGreaterThanOrEqual && FVoType == tConditionalFormatValueObject.FVoType)
		{
			// Value is compared even for types where the property documentation says it is
			// ignored, so two rules that differ only there are not equal.
			return FValue == tConditionalFormatValueObject.FValue;
		}
		return false;
	}

	/// <summary>
	/// Gets a Hashcode for this  instance
	/// </summary>
	/// <returns>Hashcode for this instance.</returns>
	public override int GetHashCode()
	{
		// Hash uses the same three fields as Equals, so equal objects hash equally.
		return HashCombiner.ValidateFloat(FValue, FVoType, FGreaterThanOrEqual);
	}
}
