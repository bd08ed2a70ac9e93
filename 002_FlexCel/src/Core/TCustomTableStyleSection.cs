using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// The format of one part (a <see cref="TTableStyleType"/>) of a custom table style.
/// </summary>
public class TCustomTableStyleSection
{
	/// <summary>
	/// Creates a section with an empty format and a size of 1.
	/// </summary>
	public TCustomTableStyleSection()
	{
		Format = new TTableFormat();
		SectionSize = 1;
	}

	/// <summary>
	/// Format of the part.
	/// </summary>
	public TTableFormat Format { get; set; }

	/// <summary>
	/// For stripes, how many rows or columns each stripe spans. It has no meaning for other parts.
	/// </summary>
	public int SectionSize { get; set; }

	/// <summary>
	/// Returns a copy with its own format.
	/// </summary>
	public TCustomTableStyleSection Clone()
	{
		TCustomTableStyleSection Result = new TCustomTableStyleSection();
		Result.Format = Format == null ? null : Format.Clone();
		Result.SectionSize = SectionSize;
		return Result;
	}
}
