/*
 * Declares an interface exposing two read-only integers and four enums whose members are numbered
 * by position from zero, in declaration order.
 */
namespace FlexCel.Report
{
	internal interface EmailAdapter
	{
		int OmitRootObject { get; }

		int HeadRevision { get; }
	}

	internal enum TryStatement
	{
		GetPointer,

		First,

		FileIsDirty,

		ReferenceRegex,

		NonAjax,
	}

	internal enum BlobHeap
	{
		SectionName,

		TypeStack,

		ExplicitThis,

		InvalidMinute,
	}

	internal enum LocatedToken
	{
		Viewport3D,

		DataChunkBulk,

		FixedVariable,

		ActiveTypes,
	}

	internal enum Launchpad2
	{
		BlobIndex,

		Aspect34,

		XOrigin,
	}
}
