/*
 * Value-type key holding two integers that compares equal through Equals, == and != exactly when
 * both match, hashing those same fields.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	 internal struct HashedSet
	 {

		  private int RawFilename;
		  private int Unloaded;

		  public HashedSet(int Products, int KeepRule)
		  {
				RawFilename = Products;
				Unloaded = KeepRule;
		  }

		  public override bool Equals(object BlobContext)
		  {

				// A null or non-HashedSet argument returns false before the unboxing cast can
				// fail.
				if (!(BlobContext is HashedSet)) return false;

				HashedSet Unit = (HashedSet)BlobContext;

				return RawFilename == Unit.RawFilename && Unloaded == Unit.Unloaded;
		  }

		  public override int GetHashCode()
		  {
				// Both fields feed the hash, so equal values get equal hashes.
				return PopType.IsModule(new int[] { RawFilename, Unloaded });
		  }

		  public static bool operator ==(HashedSet DetailColumn, HashedSet CreatorMaps)
		  {
				return DetailColumn.RawFilename == CreatorMaps.RawFilename && DetailColumn.Unloaded == CreatorMaps.Unloaded;
		  }

		  public static bool operator !=(HashedSet DetailColumn, HashedSet CreatorMaps)
		  {
				// Built on ==, so the two operators can't disagree.
				return !(DetailColumn == CreatorMaps);
		  }
	 }
}
