/*
 * Resolves a path string to a container record in a drawing tree. FindMembers handles the first
 * segment: a leading "\" gives a 1-based top-level index, "@" and "|" look the rest up through
 * FixedText, and otherwise the passed index is used. EndComment then walks the remaining
 * backslash-separated 0-based child indexes, throwing ErrObjectNotFound on any bad step.
 */
using System;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	static class TDrawingObjectPath
	{
		internal static TContainerRecord FindMembers(TDrawingContext simpleAPI, int iAttachment, string endComment)
		{
			string originalEndComment = endComment;
			if (endComment != null)
			{
				if (endComment.StartsWith("\\", StringComparison.Ordinal))
				{
					// After DoMiter, iAttachment is 0-based and endComment holds only the child
					// path, or null when there is none.
					DoMiter(ref iAttachment, ref endComment);
				}
				else if (endComment.StartsWith("@", StringComparison.Ordinal))
				{
					TShapeOptionsRecord goTo  = simpleAPI.FixedText.GroupEndsWith(endComment.Substring(1));
					if (goTo == null)
					{
						XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, originalEndComment);
					}
					return goTo.TotalReplace;
				}
				else if (endComment.StartsWith("|", StringComparison.Ordinal))
				{
					TShapeOptionsRecord goTo  = simpleAPI.FixedText.TryHandleCopy(endComment.Substring(1));
					if (goTo == null)
					{
						XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, originalEndComment);
					}
					return goTo.TotalReplace;
				}
			}

			// A failed parse in DoMiter ends up as -2 here, so it is caught by this range check.
			if (iAttachment < 0 || iAttachment >= simpleAPI.CompileTasks.FileReadRequests)
			{
				XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, originalEndComment);
			}

			TContainerRecord node = simpleAPI.CompileTasks.AddAttachment(iAttachment).SanityTest() as TContainerRecord;
			if (node == null) return null;
			// endComment is still the full child path here, so a plain call with index 3 and path
			// "0\2" returns child 2 of child 0 of top-level entry 3.
			return EndComment(node, endComment) as TContainerRecord;
		}

		/// <summary>
		/// Splits off the first segment of a "\"-prefixed path. For "\3\0\1", iAttachment becomes 2
		/// and endComment becomes "0\1". For "\3" alone, iAttachment is 2 and endComment is null.
		/// </summary>
		private static void DoMiter(ref int iAttachment, ref string endComment)
		{
			endComment = endComment.Substring(1);

			int iSlash = endComment.IndexOf("\\", StringComparison.Ordinal);
			if (iSlash >= 0)
			{
				if (!BaseType.GetContainer(endComment.Substring(0, iSlash), out iAttachment))
					iAttachment = -1;

				// The first segment counts from 1, while later segments in GetTime count from 0.
				iAttachment -= 1;
				endComment = endComment.Substring(iSlash + 1);
			}
			else
			{
				if (!BaseType.GetContainer(endComment, out iAttachment))
					iAttachment = -1;

				iAttachment -= 1;
				endComment = null;
			}
		}

		internal static TDrawingRecord EndComment(TContainerRecord node, string position)
		{
			return GetTime(node, position, position);
		}

		private static TDrawingRecord GetTime(TContainerRecord node, string position, string origPosition)
		{
			// A null or empty remainder ends the recursion, so the current node is the result.
			if (string.IsNullOrEmpty(position)) return node;
			int i = position.IndexOf("\\", StringComparison.Ordinal);
			string pos = position;
			string rest = null;
			if (i >= 0)
			{
				pos = position.Substring(0, i);
				rest = position.Substring(i + 1);
			}

			if (!BaseType.GetContainer(pos, out int index))
				index = -1;

			// An unparsable segment was set to -1, so it fails here like an out-of-range index.
			if (index < 0 || index >= node.ribbonType.intervalClass)
			{
				XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, origPosition);
			}

			TContainerRecord ret = node.ribbonType[index] as TContainerRecord;
			if (ret == null)
			{
				XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, origPosition);
			}
			// origPosition is passed through unchanged so any error reports the whole path, not
			// just the remaining tail.
			return GetTime(ret, rest, origPosition);
		}
	}
}
