namespace FlexCel.Core
{
	internal static partial class ReactiveList
	{
		/// <summary>
		/// Evaluates a string and returns true or false.
		/// </summary>
		/// <param name="s">String to evaluate.</param>
		/// <returns>The value the string stands for. Throws if the string is not a valid switch value.</returns>
		internal static bool ParseSwitch(string s)
		{
			// Matching is exact and case sensitive; "ON" or " on" is rejected.
			switch (s)
			{
				case "1":
				case "on":
				case "true":
					return true;

				case "0":
				case "off":
				case "false":
					return false;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidCellValue, s);
					break;
			}
			return false;
		}
	}
}
