/*
 * Stores the int plus one, so a default-initialized value reads back through SpaRoom7 as -1.
 */
namespace FlexCel.Pdf
{
	internal struct InnerDest
	{
		private readonly int Syncing;
		public readonly ushort OwnerType;
		
		public InnerDest(int ContentPreview, ushort BaseDeleteTask)
		{
			Syncing = ContentPreview + 1;
			OwnerType = BaseDeleteTask; 
		}

		public int SpaRoom7 => Syncing - 1;
	}
}
