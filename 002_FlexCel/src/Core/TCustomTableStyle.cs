using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// A table style defined in the workbook: a name and a format for each part of a table that the style changes.
/// </summary>
public class TCustomTableStyle
{
	private readonly TCustomTableStyleSection[] FSections = new TCustomTableStyleSection[Enum.GetValues(typeof(TTableStyleType)).Length];

	/// <summary>
	/// Name of the style.
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// The style is offered for pivot tables.
	/// </summary>
	public bool CanBeUsedAsPivotTable { get; set; }

	/// <summary>
	/// The style is offered for tables.
	/// </summary>
	public bool CanBeUsedAsTable { get; set; } = true;

	/// <summary>
	/// The section of a part, or null when the style doesn't change that part.
	/// </summary>
	public TCustomTableStyleSection this[TTableStyleType sectionType]
	{
		get { return FSections[(int)sectionType]; }
		set { FSections[(int)sectionType] = value; }
	}

	/// <summary>
	/// Creates the section of a part with an empty format, replacing the one it had, and returns it.
	/// </summary>
	public TCustomTableStyleSection CreateSection(TTableStyleType sectionType)
	{
		TCustomTableStyleSection Result = new TCustomTableStyleSection();
		FSections[(int)sectionType] = Result;
		return Result;
	}

	/// <summary>
	/// Removes the section of a part.
	/// </summary>
	public void DeleteSection(TTableStyleType sectionType)
	{
		FSections[(int)sectionType] = null;
	}

	/// <summary>
	/// Returns a copy with its own sections.
	/// </summary>
	public TCustomTableStyle Clone()
	{
		TCustomTableStyle Result = new TCustomTableStyle();
		Result.Name = Name;
		Result.CanBeUsedAsPivotTable = CanBeUsedAsPivotTable;
		Result.CanBeUsedAsTable = CanBeUsedAsTable;
		for (int i = 0; i < FSections.Length; i++)
		{
			if (FSections[i] != null) Result.FSections[i] = FSections[i].Clone();
		}
		return Result;
	}
}
