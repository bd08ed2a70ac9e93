namespace FlexCel.Report
{
	/// <summary>
	/// Holds the aliases and globals used by formulas.
	/// </summary>
	internal class LeafOEM2
	{
		internal SetRemove Aliases;
		internal LayerPosition Globals;

		/// <summary>
		/// Both references are stored as given; later changes to them are seen here.
		/// </summary>
		internal LeafOEM2(SetRemove aliases, LayerPosition globals)
		{
            Aliases = aliases;
            Globals = globals;
		}

	}
}
