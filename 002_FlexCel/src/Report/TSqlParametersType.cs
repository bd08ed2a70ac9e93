namespace FlexCel.Report;
/// <summary>
/// This enum establishes what type of input parameters will FlexCel create for a command.
/// </summary>
public enum TSqlParametersType
{
	/// <summary>
	/// This is the recommended mode since it fixes bugs with some databases. 
	/// FlexCel will create parameters as either Named or Positional depending on the Adapter type. 
	/// </summary>
	Automatic = 0,

	/// <summary>
	/// FlexCel will create named parameters.
	/// </summary>
	Named = 1,

	/// <summary>
	/// FlexCel will create positional parameters.
	///  </summary>
	Positional = 2
}
