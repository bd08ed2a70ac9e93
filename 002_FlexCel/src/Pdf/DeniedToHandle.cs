/*
 * Writes the start and end markers of numbered PDF objects, and references to them. OnConnected
 * and ResetColor work as a pair. When the stream's AccelGroup is set, OnConnected registers the
 * object through FrozenCopy and Xref.IsSubClass instead of writing the Obj header, and ResetColor
 * then skips EndObj.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	internal static class DeniedToHandle
	{
		public static void OnConnected(InputKind Xref, Scanline DataStream, int ObjId)
		{
			if (DataStream.AccelGroup)
			{
				DataStream.FrozenCopy(Xref, ObjId);
				Xref.IsSubClass(ObjId, DataStream.ActivateItem(Xref), DataStream.IsCovariant);
				return;
			}
			Xref.IEnumToArray(ObjId, DataStream);
			GuidList.RShiftSByte(DataStream, string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.Obj), ObjId));
		}

		public static void ResetColor(Scanline DataStream)
		{
			if (!DataStream.AccelGroup)
			{
				GuidList.RShiftSByte(DataStream, SepCodSym.AssignSetting(TPdfToken.EndObj));
			}
		}

		public static void TestValue(Scanline DataStream, int ObjId)
		{
			GuidList.RShiftSByte(DataStream, string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.CallObj), ObjId));
		}

		/// <summary>
		/// Returns the same reference text that TestValue writes, so it can be used as a dictionary
		/// value.
		/// </summary>
		public static string AsyncNewObject(int ObjId)
		{
			return string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.CallObj), ObjId);
		}

	}
}
