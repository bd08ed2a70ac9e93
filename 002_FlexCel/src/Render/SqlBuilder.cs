/*
 * Twelve int-backed values with implicit numbering from 0 to 11, grouped by blank lines.
 */
namespace FlexCel.Render
{
	enum SqlBuilder : int
	{
		SwitchType,
		TotalCount,
		ProtectThunk,
		DefaultHorSize,
		Connector,
		ImportCss,
		Chunk,       
		Soap12,

		SourceCount,
		AsymmetricKey,
		HasExited,

        FixedText,        
	}
}
