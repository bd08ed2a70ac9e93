/*
 * Handles a sheet whose SpaRoom10 is TSheetType.Other. FindByCode reads records from an EnableAll
 * source into CryptoKeyStore, calls ReplaceItem, and then keeps the given HostLogger as
 * LabeledLatLngs. ItemEqual3 and GetServer both write LabeledLatLngs and then CryptoKeyStore.
 * GetFlags adds up the sizes of those same two parts, and GetContents returns that total.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region Code for legacy support
    #pragma warning disable 1591

    internal class ModuleRefTable: NewImageDialog
	{
		#region Private Fields

		#endregion


		#region Constructors


		public ModuleRefTable(IsNotPartial l10ndls, bool rslAccess, bool rslIsDictionary, Guid id): 
			base(l10ndls, rslAccess, rslIsDictionary, id, false)
		{
		}

		#endregion


		#region Class Factory

		/// <summary>
		/// Builds a new ModuleRefTable from the same arguments, so the derived type is kept.
		/// </summary>
		protected override NewImageDialog SetBreakpoint(IsNotPartial edge, bool server, bool nonserialized, Guid notesInNode)
		{
			return new ModuleRefTable(edge, server, nonserialized, notesInNode);
		}
		#endregion


		#region Methods, Properties, Events

		internal override TSheetType SpaRoom10 => TSheetType.Other;

		internal override void FindByCode(EnableAll declareAsyn, HostLogger declareVal)
		{
			int Alpha = 1;
			// Alpha starts at 1 so the loop runs at least once. SetupContent updates Alpha by ref,
			// and the loop stops when Alpha is zero or negative.
			do
			{
				declareAsyn.SetupContent(CryptoKeyStore, ref Alpha);
			} while(Alpha > 0);
			this.ReplaceItem();
			LabeledLatLngs = declareVal;
		}

		internal override void ReplaceItem()
		{
			base.ReplaceItem();
		}

		internal override void ItemEqual3(PlainStylizer handler, ProdTypeB io)
		{
			// Throws ErrSectionNotLoaded before anything is written if FindByCode has not stored
			// LabeledLatLngs.
			if (this.LabeledLatLngs == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);
			LabeledLatLngs.GetIdAsync(handler, io, 0);
			CryptoKeyStore.GetBitmap(handler, io, 0);
		}

		/// <summary>
		/// The int and range arguments are ignored, and the whole sheet is written as in
		/// ItemEqual3.
		/// </summary>
		internal override void GetServer(PlainStylizer Dtv, ProdTypeB sugg3, int output, TXlsCellRange Tcp)
		{
			ItemEqual3(Dtv, sugg3);
		}

		internal override void RemoveMapFor(BlobHeapBuffer verbergen, MyArray RequestCount2)
		{
		}

		/// <summary>
		/// Needs LabeledLatLngs to have been set by FindByCode. The result is its WhenLoop() plus
		/// CryptoKeyStore.AddedItems.
		/// </summary>
		internal override long GetFlags(GROUP_AFFINITY sign, bool GentimeIsImmutable)
		{
			return LabeledLatLngs.WhenLoop() + CryptoKeyStore.AddedItems;
		}

		internal override long GetContents(int roleset, TXlsCellRange accounts, GROUP_AFFINITY ankle, bool on22)
		{
			return GetFlags(ankle, on22);
		}
		#endregion

	}
	#endregion // Code for legacy support
}
