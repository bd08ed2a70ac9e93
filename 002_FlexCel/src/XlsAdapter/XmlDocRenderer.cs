/*
 * Gathers a workbook's manager, company and template properties as text, together with the custom
 * property "_PID_LINKBASE". ExpectInt32 decodes that property's Base64 value as UTF-16 text, and
 * an empty value gives an empty string.
 */
using System;
using System.Text;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter;

internal class XmlDocRenderer
{
	public string NiSource;

	public string Queue;

	public string EventMessage;

	public string CapturedName;

	internal static XmlDocRenderer ToInts(ExcelFile workbook)
	{
		XmlDocRenderer obj = new XmlDocRenderer
		{
			NiSource = Convert.ToString(workbook.GetRegisterSet(TPropertyId.Manager)),
			Queue = Convert.ToString(workbook.GetRegisterSet(TPropertyId.Company)),
			EventMessage = Convert.ToString(workbook.GetRegisterSet(TPropertyId.Template))
		};
		TDocumentCustomProperty linkBase = workbook.DoRead("_PID_LINKBASE");
		obj.CapturedName = ExpectInt32(linkBase);
		return obj;
	}

	internal static string ExpectInt32(TDocumentCustomProperty property)
	{
		if (!string.IsNullOrEmpty(property.Value))
		{
			byte[] array = Convert.FromBase64String(property.Value);
			int i;
			// Drops trailing pairs of zero bytes before decoding; for example, the bytes A, 0, 0,
			// 0 stop at length 2 and give "A".
			for (i = array.Length; i > 1 && array[checked(i - 1)] == 0 && array[checked(i - 2)] == 0; i = checked(i - 2))
			{
			}
			if (i > 0)
			{
				return Encoding.Unicode.GetString(array, 0, i);
			}
		}
		return "";
	}
}
