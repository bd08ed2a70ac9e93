using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

/// <summary>
/// The thresholds (value objects) of a color scale, data bar or icon set rule, in the order the
/// rule stores them.
/// </summary>
internal class TCfvoList
{
	private readonly List<TCfvo> Items = new List<TCfvo>();

	/// <summary>
	/// Number of thresholds.
	/// </summary>
	public int e85129d334d7644e19000569e5be219d5 => Items.Count;

	public TCfvo this[int index] => Items[index];

	/// <summary>
	/// Adds a threshold at the end.
	/// </summary>
	internal void ImportTypes(TCfvo value)
	{
		Items.Add(value);
	}

	/// <summary>
	/// Appends the public value objects, each parsed as a formula. With clear set, the thresholds
	/// held before are dropped first; icon sets keep the leading threshold they seed.
	/// </summary>
	internal void GetContentType(FlexCel.Core.ExcelFile xls, FlexCel.Core.TConditionalFormatValueList values, bool clear)
	{
		if (clear) Items.Clear();
		if (values == null) return;
		for (int i = 0; i < values.Count; i++)
		{
			Items.Add(TCfvo.IsInsert(xls, values[i]));
		}
	}

	/// <summary>
	/// Fills the public value list with the thresholds from index start on. Icon sets start at 1,
	/// skipping the threshold of the first icon, which has no value.
	/// </summary>
	internal void AddManager(ISharedFormulaSource e, FlexCel.Core.TConditionalFormatValueList values, int start)
	{
		values.Clear();
		for (int i = start; i < Items.Count; i++)
		{
			values.Add(Items[i].CreateStepper(e));
		}
	}

	/// <summary>
	/// Deep copy whose formulas are rebound for the workflow.
	/// </summary>
	internal TCfvoList CallFunction(TCopyContext workflow)
	{
		TCfvoList result = new TCfvoList();
		for (int i = 0; i < Items.Count; i++)
		{
			TCfvo item = Items[i].IsSimpleWord();
			if (item.TransPixel200 != null) PixelateEffect.SetBoundary(item.TransPixel200, workflow);
			result.Items.Add(item);
		}
		return result;
	}

	/// <summary>
	/// Replaces the thresholds with copies of the ones in other.
	/// </summary>
	internal void TranslateLast(TCfvoList other)
	{
		Items.Clear();
		for (int i = 0; i < other.Items.Count; i++)
		{
			Items.Add(other.Items[i].IsSimpleWord());
		}
	}

	public override bool Equals(object obj)
	{
		if (obj is not TCfvoList that) return false;
		if (that.Items.Count != Items.Count) return false;
		for (int i = 0; i < Items.Count; i++)
		{
			if (!object.Equals(Items[i], that.Items[i])) return false;
		}
		return true;
	}

	public override int GetHashCode()
	{
		return FlexCel.Core.HashCombiner.ValidateFloat(Items.ToArray());
	}
}
