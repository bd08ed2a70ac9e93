/*
 * Applies a format chosen by name to a rectangle of the output sheet, and keeps a list of copies
 * of such actions. DelayAction evaluates the expression that gives the format name and the
 * argument expressions, then resolves the name through ArrayPtr. It sets the format by index, or
 * as the format object with apply flags when the resolved format has them. Indexed stores clones,
 * and BuildQnACard gives new corner values only to clones added since its previous call.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class EventReference : SCM_ACCESS
    {
        private ArrayPtr MetaWrite;
        private TOneCellValue Readable;
        private TOneCellValue[] PostBodyBox;


        internal EventReference(ArrayPtr SortBy, TOneCellValue	DotLocation, TOneCellValue GotoToken, TOneCellValue[] ShowEmails, int HasMethods, int DefaultPoint)
			: base(DotLocation, SeatQuantity.Amount, HasMethods, DefaultPoint)
        {
            MetaWrite = SortBy;
            Readable = GotoToken;
            PostBodyBox = ShowEmails;
        }

        internal override void DelayAction(Core.ExcelFile SaveAll, CopyState SomeBoolean, PanoramaTile WideSpaceWidth)
        {

            int OrigRow, OrigCol, OrigRow2, OrigCol2;
            CleanDB(SomeBoolean, out OrigRow, out OrigCol, out OrigRow2, out OrigCol2);

            // The corners can arrive reversed, so they are ordered first. Corners (8,4) and (3,6)
            // give rows 3 to 8 and columns 4 to 6.
            int Top = Math.Min(OrigRow, OrigRow2);
            int Left = Math.Min(OrigCol, OrigCol2);

            int Bottom = Math.Max(OrigRow, OrigRow2);
            int Right = Math.Max(OrigCol, OrigCol2);

            MvxStoreSetup GetSetting = new MvxStoreSetup();
            GetSetting.Chunks = SaveAll;
            Readable.GetFakeEvents(KeepUsername - 1, TheHttpMethod - 1, 0, 0, GetSetting);

            Core.TXlsCellRange CachedRange = new Core.TXlsCellRange(Top, Left, Bottom, Right);

            object[] ServicesInfo = ArrayPtr.GetQueryByName(SaveAll, KeepUsername - 1, TheHttpMethod - 1, 0, 0, PostBodyBox);
            CV_cookietype MarkRange = MetaWrite.IsSigned(Core.FileInfoHelper.TestOneTwo(GetSetting.VarianceMask), SaveAll, CachedRange, ServicesInfo);

			// Without apply flags the format is set by index, adding it to the workbook on first
			// use. With flags, the format object is applied together with the flags and the
			// external-borders setting. In either branch nothing is set when the format holds
			// neither an index nor an object.
			if (MarkRange.S2dLookupY == null)
			{
				if (MarkRange.MatchString()) 
				{
					SaveAll.SetCellFormat(Top, Left, Bottom, Right, MarkRange.LoadSymbols(SaveAll));
				}
			}
			else
			{
				if (MarkRange.MatchString()) 
				{
					SaveAll.SetCellFormat(Top, Left, Bottom, Right, MarkRange.IfUrlContains(SaveAll), MarkRange.S2dLookupY, MarkRange.ShiftLeftRole);
				}
			}
        }

		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares the format maps, the name expression and
		/// the argument array with the original.
		/// </summary>
		internal EventReference IsElseIf()
		{
			return (EventReference) MemberwiseClone();
		}

		internal void Command5(int Envelope, int EnumProperty)
        {
            FdFamANDAssem = Envelope;
            AttachButton = Envelope;

            TestField1 = EnumProperty;
            TheContainer = EnumProperty;
        }

        internal void ForApplication(Core.ExcelFile IsInitOnly, int RatingsCount, int DateRangeType)
        {
            // The action runs directly with a CopyState built from the two offsets. No tile is
            // passed, because DelayAction here never reads it.
            DelayAction(IsInitOnly, new CopyState(RatingsCount, DateRangeType, 0, 0, 0, 0), null);
        }

        protected override void Dispose(bool FetchResponse)
        {
            if (FetchResponse)
            {
                // References are cleared after disposal, so a second call disposes nothing further
                // here.
                if (Readable != null) Readable.Dispose();
                Readable = null;
                if (PostBodyBox != null)
                {
                    for (int FieldValue = 0; FieldValue < PostBodyBox.Length; FieldValue++)
                    {
                        if (PostBodyBox[FieldValue] != null)
                        {
                            PostBodyBox[FieldValue].Dispose();
                        }
                    }
                    PostBodyBox = null;
                }
            }
            base.Dispose(FetchResponse);
        }
    }

    internal class Indexed : System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<EventReference>
    {
        private readonly List<EventReference> Threading;
        /// <summary>
        /// Index of the first list entry not yet updated by BuildQnACard.
        /// </summary>
        private int MathContextVar;

        internal Indexed()
        {
            Threading = new List<EventReference>();
            MathContextVar = 0;
        }

        internal void HtmlTemplateId(EventReference InToken)
        {
            // A clone is stored, so later updates change the list entry and not the caller's
            // object.
            Threading.Add(InToken.IsElseIf());
        }

        internal void BuildQnACard(int NotIncluded, int Street1)
        {
            int Count = Threading.Count;
            // Only entries added since the previous call are updated. With 5 entries and the mark
            // at 3, entries 3 and 4 get the values and the mark moves to 5.
            for (int i = MathContextVar; i < Count; i++)
            {
                Threading[i].Command5(NotIncluded, Street1);
            }
            MathContextVar = Count;
        }

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return Threading.GetEnumerator();
        }

        #endregion

        #region IEnumerable<EventReference> Members

        System.Collections.Generic.IEnumerator<EventReference> System.Collections.Generic.IEnumerable<EventReference>.GetEnumerator()
        {
            return Threading.GetEnumerator();
        }

        #endregion

    }
}
