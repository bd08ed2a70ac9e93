namespace FlexCel.Core
{
	/// <summary>
	/// A singleton with only a private constructor. It is compared by reference, so Instance is
	/// the only instance.
	/// </summary>
	internal class TMissingArg
	{

		private TMissingArg()
		{
		}

		public override string ToString()
		{
			// It shows as empty text wherever it is printed.
			return "";
		}

		internal static readonly TMissingArg Instance = new TMissingArg();
	}
}
