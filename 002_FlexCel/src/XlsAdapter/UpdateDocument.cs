/*
 * Handles a macro sheet. Unlike the other sheet types here, it passes true as the base
 * constructor's last argument, and it always sets LoadedTriggers.NodeStack. FooValue reads and
 * writes the private PreMaster flag. ItemEqual3 and GetServer both go through NotNull, and
 * RemoveMapFor writes nothing.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region Code for legacy support
    #pragma warning disable 1591

    internal class UpdateDocument: NewImageDialog
	{


		#region Private Fields

		private bool PreMaster;
		#endregion


		#region Constructors
		public UpdateDocument(IsNotPartial cancel, bool abortButton, bool copyfrom, Guid unicode): 
			base(cancel, abortButton, copyfrom, unicode, true)
		{	
			// There is no null check here, so LoadedTriggers must already exist once the base
			// constructor returns.
			LoadedTriggers.NodeStack = true;
		}

		#endregion


		#region Class Factory

		protected override NewImageDialog SetBreakpoint(IsNotPartial append, bool ast, bool Typography, Guid ctype)
		{
			return new UpdateDocument(append, ast, Typography, ctype);
		}
		#endregion


		#region Methods, Properties, Events

		/// <summary>
		/// Reports the sheet type as Macro.
		/// </summary>
		internal override TSheetType SpaRoom10 => TSheetType.Macro;




		internal override bool FooValue
		{
			get
			{
				return PreMaster;
			}
			set
			{
				PreMaster = value;
			}
		}



		internal override void ReplaceItem()
		{
			base.ReplaceItem();
		}

		internal override void ItemEqual3(PlainStylizer age, ProdTypeB dataCenters)
		{
			// Passes a null range, whereas GetServer forwards the range it was given.
			NotNull(age, dataCenters, null);
		}

		internal override void GetServer(PlainStylizer UserGroup, ProdTypeB subflowAnnounce, int sheets, TXlsCellRange FirstSrcCell)
		{
			NotNull(UserGroup, subflowAnnounce, FirstSrcCell);
		}

		internal override void RemoveMapFor(BlobHeapBuffer currentFiberData, MyArray nsfwj)
		{
		}
		#endregion
	}
	#endregion // Code for legacy support
}
