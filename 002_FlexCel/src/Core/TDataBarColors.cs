#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Defines the default colors for a data bar.
/// </summary>
/// <threadsafety static="true" />
public class TDataBarColors
{
	private TExcelColor FFillColor;

	private TExcelColor FBorderColor;

	private TExcelColor FNegativeFillColor;

	private TExcelColor FNegativeBorderColor;

	private TExcelColor FAxisColor;

	/// <summary>
	/// Color of the data bar when the value is positive. This cannot be null.
	/// </summary>
	public TExcelColor FillColor
	{
		get
		{
			return FFillColor;
		}
		set
		{
			FFillColor = value;
		}
	}

	/// <summary>
	/// Border color of the data bar when the value is positive. This can be null.
	/// </summary>
	public TExcelColor BorderColor
	{
		get
		{
			return FBorderColor;
		}
		set
		{
			FBorderColor = value;
		}
	}

	/// <summary>
	/// Color of the data bar when the value is negative. This cannot be null.
	/// </summary>
	public TExcelColor NegativeFillColor
	{
		get
		{
			return FNegativeFillColor;
		}
		set
		{
			FNegativeFillColor = value;
		}
	}

	/// <summary>
	/// Border color of the data bar when the value is negative. This can be null.
	/// </summary>
	public TExcelColor NegativeBorderColor
	{
		get
		{
			return FNegativeBorderColor;
		}
		set
		{
			FNegativeBorderColor = value;
		}
	}

	/// <summary>
	/// Color of the axis cell when showing negative data bars. This cannot be null, even if there are no negative values.
	/// </summary>
	public TExcelColor AxisColor
	{
		get
		{
			return FAxisColor;
		}
		set
		{
			FAxisColor = value;
		}
	}

	/// <summary>
	/// Creates a clone of this instance
	/// </summary>
	/// <returns>A copy of this instance.</returns>
	public TDataBarColors Clone()
	{
		// Shallow copy: colour references are shared with the clone.
		return (TDataBarColors)MemberwiseClone();
	}

	/// <summary>
	/// Copies the five colours from source by reference; source must not be null.
	/// </summary>
	internal void CtorGoodXri(TDataBarColors source)
	{
		FFillColor = source.FillColor;
		FBorderColor = source.BorderColor;
		FNegativeFillColor = source.NegativeFillColor;
		FNegativeBorderColor = source.NegativeBorderColor;
		FAxisColor = source.AxisColor;
	}
}
