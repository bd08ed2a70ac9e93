/*
 * Collects content tags and per-row cell counts, then writes them through an IPdfPageTagger: table
 * cells first, then the tags, whose id range is handed to SpriteClass.TestIsEmpty. TryPrepare
 * calls need consecutive SaltLength values; row numbers may repeat or skip, but never drop below
 * the first row.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class ConsoleLogger

	{
        private List<Location> Rolling = new List<Location>();
        private List<int> GreaterOrEqual = new List<int>();
        /// <summary>
        /// Row of the first TryPrepare call, or -1 before that call.
        /// </summary>
        private int LongPrimitive = -1;
        /// <summary>
        /// SaltLength of the first call. Each later call must exceed it by the number of earlier
        /// calls.
        /// </summary>
        private int MaskExprClass = -1;

		#region SetValue

		#region AddContentTag SetValue


		internal void ToMongoCommit(int JoinVariable, string MsgOptions, FlexCel.Core.CaretData Advise)
		{
			this.Rolling.Add(new Location(JoinVariable, MsgOptions, Advise));
		}

		#endregion

		#region AddTable SetValue

        private int LanguageRow;

		/// <summary>
		/// Calls (5,_,10), (5,_,11), (7,_,12) give base row 5, counts [2,0,1] and LanguageRow 3. A
		/// SaltLength of 12 on the second call would throw ErrInternal.
		/// </summary>
		internal void TryPrepare(int ActivitySource, int BondVariable, int SaltLength)
		{
			if (this.LanguageRow == 0)

			{
				this.MaskExprClass = SaltLength;
				this.LongPrimitive = ActivitySource;
			}

			else
			{
				if (this.MaskExprClass + this.LanguageRow != SaltLength) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
				if (ActivitySource < this.LongPrimitive) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			}

			this.LanguageRow++;

			// Pads with zero counts so that skipped rows still get an entry.
			for (int i = this.GreaterOrEqual.Count; i <= ActivitySource - this.LongPrimitive; i++)
			{
				this.GreaterOrEqual.Add(0);
			}

			this.GreaterOrEqual[ActivitySource - this.LongPrimitive]++;
		}

		#endregion

        #region Save
        internal void CtorGoodXri(FacebookGraph SpriteClass, IPdfPageTagger Preview)
		{
			if (SpriteClass.IsCheckable)

			{
				// One id is reserved per cell. Cells are numbered in row order, and each gets
				// MaskExprClass plus its running index.
				int trID = Preview.GetObjectIds(this.LanguageRow);
				int curRow = 0;

				for (int ri = 0; ri < this.GreaterOrEqual.Count; ri++)

				{
					SpriteClass.AcceptsHtml(trID + curRow, this.LongPrimitive + ri, this.GreaterOrEqual[ri]);

					for (int ci = 0; ci < this.GreaterOrEqual[ri]; ci++)
					{
						Preview.AddContentTag(trID + curRow,
                            SpriteClass.HeaderValueFor() + this.LongPrimitive - 1 + ri,
                            this.MaskExprClass + curRow, "TD", null);


						curRow++;
					}
				}
			}

			int tagID = Preview.GetObjectIds(this.Rolling.Count);

			for (int i = 0; i < this.Rolling.Count; i++)
			{
				Preview.AddContentTag(tagID + i, SpriteClass.ScrollViewport, this.Rolling[i].CheckedFunc, this.Rolling[i].Regular, this.Rolling[i].CompleteOnEOF);
			}

			SpriteClass.TestIsEmpty(new FactoryHelper(tagID, this.Rolling.Count));
		}
		#endregion

		#endregion

		
	}


}
