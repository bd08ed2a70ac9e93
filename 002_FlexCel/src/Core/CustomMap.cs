/*
 * Plain struct of four ints; ReadTypeSpec returns a field-by-field copy made through
 * MemberwiseClone.
 */
namespace FlexCel.Core
{
	internal struct CustomMap
	{
		internal int BlobClient;
		internal int Chosen;

        internal int FullPathName;
		internal int MyPoints;

		internal CustomMap ReadTypeSpec()
		{
		    return (CustomMap) MemberwiseClone();
		}
	}
}
