/*
 * Holds four values, two bytes and two BufferPage members, that the constructor sets once and that
 * stay read-only afterwards.
 */
#pragma warning disable 1591

namespace FlexCel.Core
{
	internal struct AssociationRow
	{

		#region Variables
		public readonly byte Validate;
		public readonly BufferPage Distribution;
		public readonly byte DefaultValue;
		public readonly BufferPage PathToken;

		/// <summary>
		/// Shared preset with both bytes zero, Distribution set to SearchTerm and PathToken set to
		/// Prepared.
		/// </summary>
		public static AssociationRow RequestTracing = new AssociationRow(0, BufferPage.SearchTerm, 0, BufferPage.Prepared);

		#endregion

		#region Constructors

		public AssociationRow(byte HttpPort, BufferPage ModeKind, byte SubMissing, BufferPage BaseDirectory)
		{
			Validate = HttpPort;
			Distribution = ModeKind;
			DefaultValue = SubMissing;
			PathToken = BaseDirectory;
		}

		#endregion
	}
}
