#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Base class for all conditional formatting rules.
/// </summary>
public abstract class TConditionalFormatDef
{
	/// <summary>
	/// Each rule reports whether its settings form a valid rule.
	/// </summary>
	public abstract CondFmtError CheckIsValid();

	/// <summary>
	/// Creates a copy of this <see cref="T:FlexCel.Core.TConditionalFormatDef" />.
	/// </summary>
	/// <returns>A copy of this <see cref="T:FlexCel.Core.TConditionalFormatDef" />.</returns>
	public virtual TConditionalFormatDef Clone()
	{
		// Shallow copy; subclasses with reference fields need to override this to copy those
		// fields.
		return (TConditionalFormatDef)MemberwiseClone();
	}
}
