/*
 * Copies a group of table and comparison settings. GetStartLine copies each reference field
 * through that field's own copy method and leaves null fields null. DwMinor is the exception:
 * EnsureValue is called on it with no null check.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MemberLookup
	{
		#region Tables
		internal ActionBehavior CreatedTables;
		#endregion

		#region ExtraTables
		internal GuessFileType AcceptLanguage;
		#endregion

		#region Compare
		internal TObjectProperties SeqEnum;
		internal FlexCel.Core.EdgeDetectData DwMinor;
		#endregion

		internal MemberLookup GetStartLine()
		{
			MemberLookup cl = new MemberLookup();

			if (CreatedTables != null) cl.CreatedTables = CreatedTables.AppendCookies();

			if (AcceptLanguage != null) cl.AcceptLanguage = AcceptLanguage.BadInput();

			if (SeqEnum != null) cl.SeqEnum = (TObjectProperties)SeqEnum.Clone();

			cl.DwMinor = DwMinor.EnsureValue();

			return cl;
		}

	}
}
