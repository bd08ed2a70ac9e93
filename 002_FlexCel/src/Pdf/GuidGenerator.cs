/*
 * Writes the framing around PDF streams. MakeVariable writes the header entries between
 * MemberAccess.EnsurePositive and StartComment and then the stream token. WithAttribute writes the
 * closing endstream. The two shorter overloads pass null for the optional entry arrays.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class GuidGenerator
	{
		static public void GetBlobIndex(FloatParser s, int writeAccess, bool comment)
		{
			SelectNode(s, writeAccess, comment, null, null);
		}

		static public void SelectNode(FloatParser s, int writeAccess, bool comment, TPdfToken[] nonStreamNames, string[] nonStreamValues)
		{
			MakeVariable(s, writeAccess, comment, nonStreamNames, nonStreamValues, null);
		}

		/// <summary>
		/// writeAccess is written as the Length value. nonStreamValues must be at least as long as
		/// nonStreamNames, and so must isText when it is not null.
		/// </summary>
		static public void MakeVariable(FloatParser s, int writeAccess, bool comment, TPdfToken[] nonStreamNames, string[] nonStreamValues, bool[] isText)
		{
			MemberAccess.EnsurePositive(s);
			LineCurveTool.LogProc(s, Output1.FullUrl(TPdfToken.LengthName) + " ");
			FragmentEffect.TestInclude(s, writeAccess);

			if (nonStreamNames != null)
			{
				for (int i = 0; i < nonStreamNames.Length; i++)
				{
					// Entries flagged in isText go through InsertAddEnd; all others go through
					// GetMean.
					if (isText == null || !isText[i])
					{
						MemberAccess.GetMean(s, nonStreamNames[i], nonStreamValues[i]);
					}
					else
					{
						MemberAccess.InsertAddEnd(s, nonStreamNames[i], nonStreamValues[i]);
					}

				}
			}

			// When comment is true, a FlateDecode filter entry is added, so the caller must supply
			// compressed data.
			if (comment) AddRight(s);

			MemberAccess.StartComment(s);
			WrappingSearch(s);

		}

		static public void AddRight(FloatParser s)
		{
			MemberAccess.AddEffect(s, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
		}

		static public void WrappingSearch(FloatParser s)
		{
			LineCurveTool.RemoveChild(s, Output1.FullUrl(TPdfToken.Stream));
		}

		static public void WithAttribute(FloatParser s)
		{
			LineCurveTool.LogProc(s, Output1.BlockSucc);
			LineCurveTool.RemoveChild(s, Output1.FullUrl(TPdfToken.EndStream));  // endstream
		}
	}
}
