/*
 * Builds a PDF structure tree with a root Workbook element that holds one element per sheet.
 * ConvertToArray describes the coming sheet, IsMutable and AcceptSession queue content, TagsInPage
 * creates and feeds the sheet element on each page, and GetQualifier makes the next page call
 * close it. TagsTeardown writes the root with the ids of every closed sheet element. DefineRoles
 * maps the custom tag names to standard PDF structure types.
 */
#region Using directives

using System.Drawing.Imaging;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Collections.Generic;

#endregion

namespace FlexCel.Render
{
    internal class MyTarget : IPdfTagActions
    {
        #region Private Fields (4)
        /// <summary>
        /// Holds pending content. It is created on demand, handed to the sheet element on the next
        /// TagsInPage, then dropped.
        /// </summary>
        private KeyedAuto TimerHandle;
        private LeafUQuad InnerFactory;

        /// <summary>
        /// Holds the object id of the root Workbook element. It stays -1 until the first page,
        /// which tells TagsTeardown that nothing was tagged.
        /// </summary>
        private int Closes = -1;
        private int IsPersistLogs = 0;

        private bool DataFormat = false;
        private readonly bool LineRange;
        private readonly List<int> ExtraLow = new List<int>();
        private TSheetType UsersColumns;

        #endregion Private Fields
        #region Constructors (1)
        public MyTarget(bool PrecedingQuery)
        {
            LineRange = PrecedingQuery;
        }
        #endregion Constructors

        #region Public Methods (2)
        /// <summary>
        /// A sheet element is created on the first page after the previous one was closed. It takes
        /// one id for itself, RingMask ids unless the sheet is a chart, and as many ids as the
        /// count set by ConvertToArray. RingMask is a rounded-up division with a minimum of 1. With
        /// a divisor of 10, a count of 25 gives 24/10+1 = 3, and a count of 0 gives -1/10+1 = 1,
        /// because integer division truncates toward zero.
        /// </summary>
        public void TagsInPage(int AverageRating, IPdfPageTagger FriendlyName)
		{
            if (Closes <= 0)
                Closes = FriendlyName.GetObjectIds(1);

            if (InnerFactory == null)
            {
                int LineTop = FriendlyName.GetObjectIds(1);
                int RingMask = (IsPersistLogs - 1) / EntryElement.MinAggregate(LineRange) + 1;
                if (RingMask < 1) RingMask = 1;

                int AutoInc = UsersColumns == TSheetType.Chart ? -1 : FriendlyName.GetObjectIds(RingMask);
                int LoggingEnabled = FriendlyName.GetObjectIds(IsPersistLogs);
                InnerFactory = new LeafUQuad(LineTop, AutoInc, RingMask, LoggingEnabled, IsPersistLogs, LineRange, UsersColumns);
            }

			if (TimerHandle != null)
			{
                TimerHandle.TestPublic(InnerFactory, FriendlyName);
				TimerHandle = null;
			}
            // Closing comes after queued content is flushed, so the last page's content still
            // belongs to this sheet; the reset makes the next page start a new sheet element.
            if (DataFormat)
			{
                InnerFactory.StopSSH(Closes, FriendlyName);
                ExtraLow.Add(InnerFactory.RegisterLink);
				InnerFactory = null;
				DataFormat = false;
			}
		}

        /// <summary>
        /// Closes a sheet that is still open, then adds the root with every sheet element id as a
        /// child, in the order the sheets were closed.
        /// </summary>
        public void TagsTeardown(IPdfTeardownTagger AppConfig)
		{
            if (Closes < 0)
                return;

			if (InnerFactory != null)
			{
                InnerFactory.StopSSH(Closes, AppConfig);
                ExtraLow.Add(InnerFactory.RegisterLink);
			}

            AppConfig.AddStructTag(Closes, -1, ExtraLow, "Workbook", null);
        }

        public void DefineRoles(IPdfRoleTag PropertyFunc)
        {
            PropertyFunc.AddRole("Chart", "Figure");
            PropertyFunc.AddRole("Chartsheet", "Sect");
            PropertyFunc.AddRole("Diagram", "Figure");
            PropertyFunc.AddRole("Dialogsheet", "Sect");
            PropertyFunc.AddRole("Macrosheet", "Sect");
            PropertyFunc.AddRole("TextBox", "Art");
            PropertyFunc.AddRole("Workbook", "Document");
            PropertyFunc.AddRole("Worksheet", "Sect");

        }
        #endregion Public Methods
		#region Internal Methods (4)
        internal void GetQualifier()
        {
            DataFormat = true;
        }

        /// <summary>
        /// Takes effect only when called before the first page of a sheet, because both values are
        /// read only when the sheet element is created.
        /// </summary>
        internal void ConvertToArray(TSheetType TimeRangeType, int SymReader)
        {
            IsPersistLogs = SymReader;
            UsersColumns = TimeRangeType;
        }

        internal void IsMutable(int PropertyList,  string IsRuntime, AttributedNode IsDebugging)
		{
            GetListOfTags();
			TimerHandle.OnClearToolBar(PropertyList, IsRuntime, IsDebugging);
		}


        private void GetListOfTags()
		{
			if (TimerHandle == null)
				TimerHandle = new KeyedAuto();
		}

        internal void AcceptSession(int StateValue, int SomeBool, int ControlName)
		{
			GetListOfTags();
			TimerHandle.Test1Chunk(StateValue, SomeBool, ControlName);
        }

        #endregion Internal Methods
    }
}
