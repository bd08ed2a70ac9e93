/*
 * Collects a page's tagged-PDF content for writing in one pass. RecordContentLabel counts the
 * marked contents for each struct id, checking that labels arrive consecutively. AddTextStructTag
 * queues text entries. AddOtherTags then reserves object ids, writes the "TD" content tags and the
 * queued text tags, and passes the id range of the text tags to the writer.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Help collecting tagged pdf systems streams during a normal render.
	/// </summary>
	internal class SystemStreams
	{
		/// <summary>
		/// The number of labels recorded so far, which is also the offset of the next expected
		/// mcrCount from minLabel.
		/// </summary>
		private int CurrentOperation;
		List<ArrayComparer> orderColumns = new List<ArrayComparer>();
		/// <summary>
		/// The label count per struct id, indexed by structId minus structElemStart.
		/// </summary>
		List<int> structIdCounter = new List<int>();
		int minLabel = -1;
		int structElemStart = -1;

		public SystemStreams()
		{
		}

		internal void AddTextStructTag(int refInfoId, string text, TableInfo structOrder)
		{
			orderColumns.Add(new ArrayComparer(refInfoId, text, structOrder));
		}

		internal void RecordContentLabel(int structId, int label, int mcrCount)
		{
			// The first call fixes the base struct id and the base label.
			if (CurrentOperation == 0)
			{
				structElemStart = structId;
				minLabel = mcrCount;
			}
			else
			{
				// Labels must be consecutive: after a first mcrCount of 10, the next call must
				// pass 11, or an internal error is thrown.
				if (minLabel + CurrentOperation != mcrCount) FlxMessages.ThrowException(FlxErr.ErrInternal);
				if (structId < structElemStart) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			CurrentOperation++;

			// The list grows with zero counts up to this struct id. From a base of 5, a call with
			// 7 gives [1, 0, 1].
			for (int i = structIdCounter.Count; i <= structId - structElemStart; i++)
			{
				structIdCounter.Add(0);
			}

			structIdCounter[structId - structElemStart]++;
		}

		internal void AddOtherTags(IsEvent writer, IPdfPageTagger tagger)
		{
			if (writer.MetricsLevel)
			{
				// This reserves one object id for each recorded label, so loopingStructId walks
				// them in the order they were recorded.
				int writingStructStart = tagger.GetObjectIds(this.CurrentOperation);
				int loopingStructId = 0;

				for (int i = 0; i < structIdCounter.Count; i++)
				{
					writer.WriteOpCode(writingStructStart + loopingStructId, structElemStart + i, structIdCounter[i]);
					for (int j = 0; j < structIdCounter[i]; j++)
					{
						// The labels are minLabel plus a running index, which matches the
						// consecutive order enforced in RecordContentLabel.
						tagger.AddContentTag(writingStructStart + loopingStructId, writer.ChangeFile() + structElemStart - 1 + i, minLabel + loopingStructId, "TD", null);
						loopingStructId++;
					}
				}
			}

			// The text tags get their own block of ids after the "TD" block.
			int refInfoStart = tagger.GetObjectIds(orderColumns.Count);
			for (int i = 0; i < orderColumns.Count; i++)
			{
				tagger.AddContentTag(refInfoStart + i, writer.HasConstant, orderColumns[i].Thumb, orderColumns[i].VimData, orderColumns[i].BinderTypeName);
			}

			// The writer receives the first id and the count of the text tags as a single range.
			writer.StringEscaping(new _Source(refInfoStart, orderColumns.Count));
		}
	}
}
