/*
 * Writes each custom role followed by its standard role as two slash-prefixed names to a borrowed
 * writer, inserting both strings as given.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class MvxFileStore : IPdfRoleTag
	{
		[Borrower]
		private readonly AbstractParser writer;

		public MvxFileStore(AbstractParser aWriter)
		{
			writer = aWriter;
		}

		public void AddRole(string customRole, string standardRole)
		{
			ChaserCaughtUp.EmitDispose(writer, "/" + customRole + "/" + standardRole);
		}
	}
}
