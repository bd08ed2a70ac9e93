namespace FlexCel.Core
{
	/// <summary>
	/// One criteria pair of a conditional aggregate (SUMIFS, COUNTIFS, ...): the criteria of the
	/// pair, one per cell of the criteria argument, and the ranges the criteria are tested on.
	/// </summary>
	internal struct GsaslProperty
	{
		/// <summary>
		/// The criteria, one per cell of the criteria argument (a single one for a single value).
		/// </summary>
		public SpecBaseBase[,] NullableRoleId;

		/// <summary>
		/// The criteria range, one entry per cell of the range argument: a range or an error.
		/// </summary>
		public SkillResponses Flyweight;
	}
}
