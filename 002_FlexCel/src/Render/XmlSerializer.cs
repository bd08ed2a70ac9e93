/*
 * Builds the PDF structure tree of a workbook while its pages are written. TagsInPage runs for
 * each page. On the first page it reserves the workbook's object id, and it opens a ScopedCode for
 * the current sheet when none is open. It then passes in the items queued by EnsureIndex and
 * CreateArray, and it closes the sheet once GetSetter has flagged its end. TagsTeardown closes the
 * last open sheet and writes the "Workbook" tag with the sheet ids in ContextMock as its children.
 * OpenConnection must set the cell count and sheet type before a sheet's first page.
 */
using FlexCel.Core;
using FlexCel.Pdf;
using System.Collections.Generic;

namespace FlexCel.Render
{
	//This class is NOT thread safe, don't use the same instance for workbooks in differnet threads.
	internal class XmlSerializer: IPdfTagActions
	{
        private _default HoverLogic;
        private ScopedCode GetOnly;
        /// <summary>
        /// Object id of the workbook tag; -1 means no page has been tagged yet.
        /// </summary>
        private int Invoking = -1;
        /// <summary>
        /// Ids of the closed sheets, in order; they become the children of the workbook tag.
        /// </summary>
        private readonly List<int> ContextMock = new List<int>();
        private int ReadyHandler;
        private bool BufferIndex;
        private bool FirstName;
        private TSheetType ErrLogger;

        public XmlSerializer(bool NumParams)
		{
            FirstName = NumParams;
        }

        #region Internal
        public void TagsInPage(int NotNullTwo, IPdfPageTagger IsOther)
		{
			// Only runs until an id above zero has been reserved.
			if (Invoking <= 0) Invoking = IsOther.GetObjectIds(1);
			if (GetOnly == null)
			{
				int objFormula = IsOther.GetObjectIds(1);
				// Ceiling division of the cell count. For example 250 cells with a divisor of 100
				// give 249 / 100 + 1 = 3. Zero cells give 1 after the clamp below.
				int rows = (ReadyHandler - 1) / TimeSpanUnits.GetActiveFrame(FirstName) + 1;
				if (rows < 1) rows = 1;
				// Chart sheets reserve no ids for rows and pass -1.
				int objFormulaRows = ErrLogger == TSheetType.Chart? -1:  IsOther.GetObjectIds(rows);
				int objFormulaCells = IsOther.GetObjectIds(ReadyHandler);
                GetOnly = new ScopedCode(objFormula, objFormulaRows, rows, objFormulaCells, ReadyHandler, FirstName, ErrLogger);
			}
			// Queued items are given to the open sheet and then dropped.
			if (HoverLogic != null)
			{
				HoverLogic.IListCount(GetOnly, IsOther);
				HoverLogic = null;
			}
			// Set by GetSetter. The sheet is closed only after this page's items were added, and
			// the next page opens a new one.
			if (BufferIndex)
			{
				GetOnly.TextMessage(Invoking, IsOther);
				ContextMock.Add(GetOnly.LazyStorage);
				GetOnly = null;
				BufferIndex = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger RotationX)
		{
			// Without a reserved workbook id, no page was tagged and no structure is written.
			if (Invoking < 0) return;
			if (GetOnly != null)
			{
				GetOnly.TextMessage(Invoking, RotationX);
				ContextMock.Add(GetOnly.LazyStorage);
			}
            RotationX.AddStructTag(Invoking, -1, ContextMock, "Workbook", null);
		}

        public void DefineRoles(IPdfRoleTag JustAInt32)
		{
            // Maps each custom tag name to a standard PDF structure type.
            JustAInt32.AddRole("Chart", "Figure");
            JustAInt32.AddRole("Chartsheet", "Sect");
            JustAInt32.AddRole("Diagram", "Figure");
            JustAInt32.AddRole("Dialogsheet", "Sect");
            JustAInt32.AddRole("Macrosheet", "Sect");
            JustAInt32.AddRole("TextBox", "Art");
            JustAInt32.AddRole("Workbook", "Document");
            JustAInt32.AddRole("Worksheet", "Sect");
		}
        #endregion

        /// <summary>
        /// Marks the current sheet as finished; TagsInPage acts on it at the end of its next call.
        /// </summary>
        internal void GetSetter()
		{
			BufferIndex = true;
		}

		/// <summary>
		/// Read only when the next sheet object is created, so a call after a sheet is open has no
		/// effect on that sheet.
		/// </summary>
		internal void OpenConnection(TSheetType AreSame, int IsoDateLocal)
		{
			ReadyHandler = IsoDateLocal;
			ErrLogger = AreSame;
		}

		/// <summary>
		/// Queues an item for the next TagsInPage call, creating the queue on first use.
		/// </summary>
		internal void EnsureIndex(int Jobname, string CanShutdown, SessionState Durable)
		{
			RemoveItem();
			HoverLogic.ForModel(Jobname, CanShutdown, Durable);
		}

		/// <summary>
		/// Creates the queue lazily; TagsInPage sets it back to null after passing it on.
		/// </summary>
		private void RemoveItem()
		{
			if (HoverLogic == null) HoverLogic = new _default();
		}

		/// <summary>
		/// Queues three integers in the same way as EnsureIndex.
		/// </summary>
		internal void CreateArray(int OnLabel, int Chosen, int PushedToken)
		{
			RemoveItem();
			HoverLogic.CreateCommands(OnLabel, Chosen, PushedToken);
		}
	}
}
