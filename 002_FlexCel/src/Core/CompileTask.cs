/*
 * Holds a byte array, two strings and a transform list. The constructor either shares or clones
 * the array and list, and Capture builds a copy that gets its own clones.
 */
namespace FlexCel.Core
{
	internal class CompileTask
	{
		internal readonly byte[] HeaderLength;
		internal readonly string RemovalLength;
		internal readonly string ResultAt;
		internal readonly TBlipTransformList WebLink;

		public CompileTask(byte[] Postpend, string RootNamespaces, string InputFile, TBlipTransformList PropertyList, bool CreationTime)
		{
			RemovalLength = RootNamespaces;
			ResultAt = InputFile;
			if (Postpend != null)
			{
				// When CreationTime is true the array is cloned, so later writes to the caller's
				// array do not show here; otherwise both refer to one array.
				if (CreationTime) HeaderLength = (byte[])Postpend.Clone();
				else HeaderLength = Postpend;
			}
			else HeaderLength = null;

			WebLink = null;
			if (PropertyList != null)
			{
				if (CreationTime) WebLink = PropertyList.Clone();
				else WebLink = PropertyList;
			}
		}

		internal CompileTask Capture()
		{
			return new CompileTask(HeaderLength, RemovalLength, ResultAt, WebLink, true);
		}

	}
}
