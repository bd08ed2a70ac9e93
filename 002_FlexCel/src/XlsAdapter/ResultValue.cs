/*
 * AsBlock returns a shallow memberwise copy, so reference-type fields stay shared.
 */
namespace FlexCel.XlsAdapter;

internal class ResultValue
{
	internal string Event7;
	internal int SegmentLength;
	internal Publicize ClrTypes;

	internal ResultValue AsBlock()
	{
		return (ResultValue)this.MemberwiseClone();
	}
}
