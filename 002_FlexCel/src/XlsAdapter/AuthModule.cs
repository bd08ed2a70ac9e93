/*
 * Resolves a path string to a nested NewsSkillState object. ClearSubject picks the starting object
 * in one of three ways: by name, when the path starts with @ or |, through
 * FooterView.WrapNoEncrypt; by an index taken from the path, when it starts with a backslash; or
 * by the IncludeMdc index. IsInDesignMode and TestAndNull then follow any remaining
 * backslash-separated segments, one child index per segment. A step that is out of range or not
 * found is reported with XlsErr.ErrObjectNotFound and the path as first given.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	static class AuthModule
	{
		internal static NewsSkillState ClearSubject(Department FooterView, int IncludeMdc, string TypeParameter)
		{
			// Kept before GetElementName rewrites TypeParameter, so error messages show the path
			// as the caller wrote it.
			string name = TypeParameter;
			if (TypeParameter != null && TypeParameter.StartsWith("\\", StringComparison.Ordinal))
				GetElementName(ref IncludeMdc, ref TypeParameter);
			else if (TypeParameter != null && TypeParameter.StartsWith("@", StringComparison.Ordinal))
			{
				TailWriter fo = FooterView.WrapNoEncrypt.FindEnumValue(TypeParameter.Substring(1));
				if (fo == null) 
                    XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, name);
				return fo.ActualPolicies;
			}
			else if (TypeParameter != null && TypeParameter.StartsWith("|", StringComparison.Ordinal))
			{
				TailWriter fo = FooterView.WrapNoEncrypt.DeleteConfirm(TypeParameter.Substring(1));
				if (fo == null) 
                    XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, name);
				return fo.ActualPolicies;
			}

			// Reached for the backslash form and for a null or plain path; a plain path keeps the
			// caller's IncludeMdc as the start index and is then walked whole as child indexes.
			if (IncludeMdc < 0 || IncludeMdc >= FooterView.TestMode.Privacy) 
                XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, name);

			NewsSkillState cur = FooterView.TestMode.DownloadData(IncludeMdc).RotateRight() as NewsSkillState;
			// A start entry whose RotateRight result is not a NewsSkillState yields null rather
			// than an error.
			if (cur == null)
                return null;
			return IsInDesignMode(cur, TypeParameter) as NewsSkillState;
		}

		/// <summary>
		/// Takes the first segment after the leading backslash as the start index and leaves only
		/// the rest of the path in HandleColumn, or null when there is no rest. Example: \3\0\1
		/// gives CurrentManager 2 and HandleColumn 0\1.
		/// </summary>
		private static void GetElementName(ref int CurrentManager, ref string HandleColumn)
		{
			HandleColumn = HandleColumn.Substring(1);
			int p = HandleColumn.IndexOf("\\", StringComparison.Ordinal);
			if (p >= 0)
			{
				if (!FlexCel.Core.KVPair.SetDeleteRole(HandleColumn.Substring(0, p), out CurrentManager))
				{
					CurrentManager = -1;
				}
				// Turns the 1-based segment into a 0-based index; when SetDeleteRole returns false
				// the index is set to -1 and ends as -2, which fails the range check in
				// ClearSubject.
				CurrentManager--;
				HandleColumn = HandleColumn.Substring(p + 1);
			}
			else
			{
				if (!FlexCel.Core.KVPair.SetDeleteRole(HandleColumn, out CurrentManager))
				{
					CurrentManager = -1;
				}
                CurrentManager--;
				HandleColumn = null;
			}
		}

		internal static HardEncoder IsInDesignMode(NewsSkillState County, string LetKeyword)
		{
			return TestAndNull(County, LetKeyword, LetKeyword);
		}

		/// <summary>
		/// Each call consumes one segment as a 0-based child index (unlike the 1-based start
		/// segment) and recurses on the remainder; PossiblyEmpty carries the full path only for
		/// error messages. A null or empty remainder returns the current object, so an empty path
		/// resolves to County itself. Example: 2\0 takes CurrentEntries[2], then that child's
		/// CurrentEntries[0].
		/// </summary>
		private static HardEncoder TestAndNull(NewsSkillState IsDocumentType, string AsString, string PossiblyEmpty)
		{
			if (string.IsNullOrEmpty(AsString) )
				return IsDocumentType;
			int p = AsString.IndexOf("\\", StringComparison.Ordinal);
			string name = AsString;
			string subsubname = null;
			if (p >= 0)
			{
				name = AsString.Substring(0, p);
				subsubname = AsString.Substring(p + 1);
			}
			int index;
			if (!FlexCel.Core.KVPair.SetDeleteRole(name, out index))
			{
				index = -1;
			}
			// Accepts only 0 to CurrentEntries.ViewportHeight - 1; the -1 set when SetDeleteRole
			// returns false is rejected here.
			if (index < 0 || index >= IsDocumentType.CurrentEntries.ViewportHeight) 
                XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, PossiblyEmpty);

			NewsSkillState res = IsDocumentType.CurrentEntries[index] as NewsSkillState;
			if (res == null) 
                XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, PossiblyEmpty);

			return TestAndNull(res, subsubname, PossiblyEmpty);
		}
	}
}
