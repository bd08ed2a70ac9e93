/*
 * Two fixed integer codes and no zero member, so a default value matches neither name.
 */
namespace FlexCel.Pdf
{
	internal enum RecordRange
	{
		DocKey = 6016,
		EditorOptions = 6111,
	}
}
