/*
 * Wraps a data table for a report band. At construction the table is replaced by a filtered copy,
 * a distinct-row copy or a renamed copy, and a flag records whether this object now owns the table
 * and must dispose it. UpdatePosition then looks the table name up along a chain of parent
 * scripts, so a parent's data can supply the rows, and packs the result into a VersionClass.
 * AddPolygons releases the table when it is owned.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class EventQuery
	{	
		[Borrower]
        private VirtualDataTable ModalPrompt;

		private readonly string Redirect302;
		private readonly bool Eclass;
		private readonly bool CheckIdRequest;
		private readonly HtmlFeedCodec DispatchFn;

        /// <summary>
        /// ValueProvider and LocalType are passed by reference; after SetUpProvider they hold the
        /// table actually used and whether it must be disposed with this object.
        /// </summary>
        internal EventQuery(string IsBsonArray, VirtualDataTable ValueProvider, string MyString, string AllAfter, string IsFriend, bool LocalType, bool DifferentProp, HtmlFeedCodec CuisinesGerman)
		{
			bool newTable;
			SetUpProvider(ref ValueProvider, MyString, ref LocalType,  IsBsonArray, out newTable);
		
            ModalPrompt = ValueProvider;
            // A distinct query picks IsFriend; a plain filter, or no filter, picks AllAfter.
            Redirect302 = newTable ? IsFriend : AllAfter;
			Eclass = LocalType;
			CheckIdRequest = DifferentProp;
			DispatchFn = CuisinesGerman;
        }

		internal VersionClass UpdatePosition(PreludeScript Databases, QueryOrdering OpenImpl, QueryOrdering MinimumValue)
		{
            VirtualDataTable currentData = CreateNode(Databases, DisabledMode, ModalPrompt);
			return new VersionClass(currentData.TableName, currentData, OpenImpl, MinimumValue, Databases, Redirect302, DispatchFn);
        }

        /// <summary>
        /// Walks from ReorderEvents up through its Capped parents and returns the first non-null
        /// table that a VersionClass supplies for the name; if none supplies one, the given table
        /// is returned unchanged.
        /// </summary>
        internal static VirtualDataTable CreateNode(PreludeScript ReorderEvents, string Iterations, VirtualDataTable ExplicitWidth)
        {
            for (PreludeScript cs = ReorderEvents; cs != null; cs = cs.Capped)
            {
                if (cs.CopiedFiles != null)
                {
                    VirtualDataTable rt = cs.CopiedFiles.GetQueryObject(Iterations, ExplicitWidth);
                    if (rt != null) return rt;
                }
            }
            return ExplicitWidth;
        }




		internal string Queries
		{
			get{return Redirect302;}
		}

        public string DisabledMode
		{
			get{return ModalPrompt.TableName;}
		}

        public VirtualDataTable CurrentIndent
		{
			get{return ModalPrompt;}
            set { ModalPrompt = value; }
		}

        private static void SetUpProvider(ref VirtualDataTable ServicePoint, string StrokeText, ref bool RetryText, string DataWorkQ, out bool Member4)
        {
            Member4 = false;
            if (StrokeText != null) StrokeText = StrokeText.Trim();

            // With no filter, the table is copied only when its name differs from DataWorkQ, so
            // that it can be found under that name; otherwise it is kept as is.
            if (string.IsNullOrEmpty(StrokeText))
            {
                if (ServicePoint.TableName != DataWorkQ)
                {
                    VirtualDataTable tempTable = ServicePoint.FilterData(DataWorkQ, null);
                    // The old table is disposed only when it was owned; the new copy is always
                    // owned, which is why RetryText becomes true.
                    if (ServicePoint != null && RetryText) ServicePoint.Dispose();
                    ServicePoint = tempTable;
                    RetryText = true;
                }

                return;
            }

            int PredecessorSize = StrokeText.IndexOf(ReportTag.StrOpenParen);
            // Needs at least three characters before the opening parenthesis and, ignoring case
            // and surrounding spaces, those characters must equal the Distinct config tag.
            if (PredecessorSize > 2 && string.Equals(StrokeText.Substring(0, PredecessorSize).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
            {
                if (StrokeText[StrokeText.Length - 1] != ReportTag.StrCloseParen)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, StrokeText);

                // The argument is the text between the parentheses: with '(' at index 8 and a
                // length of 12, Substring(9, 2) leaves out both parentheses.
                VirtualDataTable tempTable = ServicePoint.GetDistinct(DataWorkQ, UnscheduleJob(ServicePoint, StrokeText.Substring(PredecessorSize + 1, StrokeText.Length - PredecessorSize-2)));
                if (ServicePoint != null && RetryText) ServicePoint.Dispose();
                ServicePoint = tempTable;
                RetryText = true;
                Member4 = true;
                return;
            }

            // Any other text is passed on as a filter expression.
            VirtualDataTable tempTable2 = ServicePoint.FilterData(DataWorkQ, StrokeText);
            if (ServicePoint != null && RetryText) ServicePoint.Dispose();
            ServicePoint = tempTable2;
            RetryText = true;
        }

		/// <summary>
		/// Turns a delimited list of column names into column indexes, in order, and throws when
		/// the list is blank or a name is not a column of the table.
		/// </summary>
		private static int[] UnscheduleJob(VirtualDataTable ReadTimeout, string BytesCopied)
		{
			if (BytesCopied.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);

            int Hli = 0;
            int ParamCount = 0;
            // The first pass counts delimiters; n delimiters give n+1 names and so n+1 array
            // slots.
            do
			{
                Hli = BytesCopied.IndexOf(ReportTag.ParamDelim, Hli);
                if (Hli > 0)
				{
                    ParamCount++; Hli++;
				}
            }while (Hli > 0);

            Hli = 0;
            int CurPos = 0;
            int[] Index = new int[ParamCount + 1];

            // The second pass slices the text between successive delimiters; with two delimiters,
            // pieces 0 and 1 are read here, and piece 2, the rest after the last delimiter, is
            // read below.
            for (int i = 0; i < ParamCount; i++)
			{
                Hli = BytesCopied.IndexOf(ReportTag.ParamDelim, CurPos);
                Index[i] = ReadTimeout.GetColumn(BytesCopied.Substring(CurPos, Hli - CurPos).Trim());
				if (Index[i] < 0)
				{
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, BytesCopied.Substring(CurPos, Hli - CurPos).Trim(), ReadTimeout.TableName);
				} 

                if (i < ParamCount) CurPos = Hli + 1;
			}

            Index[ParamCount] = ReadTimeout.GetColumn(BytesCopied.Substring(CurPos).Trim());
            if (Index[ParamCount] < 0)
			{
                FlxMessages.ThrowException(FlxErr.ErrColumNotFound, BytesCopied.Substring(CurPos).Trim(), ReadTimeout.TableName);
			} 
            return Index;			
		}


		/// <summary>
		/// The table is disposed only when this object owns it, and the reference is cleared in
		/// every case.
		/// </summary>
		public void AddPolygons()
		{
			if (ModalPrompt != null && Eclass) ModalPrompt.Dispose();
			ModalPrompt = null;
		}

		///<summary>
		/// True if we should load all data, false if we should load only FirstRow records (the ones in nextFileDataRows).
		///</summary>
		public bool Deployments
		{
			get{return CheckIdRequest;}
		}

		///<summary>
		/// True if Table should be disposed with this object, false otherwise.
		///</summary>
		public bool ExternalHttpIp
		{
			get {return Eclass;}
		}

	}
}
