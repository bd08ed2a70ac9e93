/*
 * A macro-sheet variant of OutputCache: it reports TSheetType.Macro, sets LoginButton.Libexec on
 * creation and sends both save paths through SessionCulture.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter.Serialization;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	internal class ListingContext : OutputCache
	{
		/// <summary>
		/// Passes true as the base constructor's last argument, whereas SimpleJob2 and UnaryPixelOp
		/// pass false.
		/// </summary>
		public ListingContext (Model4 OptionType, bool SomeCoolValues, bool Member1, Guid ViewBag): 
			base(OptionType, SomeCoolValues, Member1, ViewBag, true)
		{
			LoginButton.Libexec = true;
		}

        /// <summary>
        /// Copies are created as ListingContext, so a clone keeps the macro sheet type.
        /// </summary>
        protected override OutputCache FindConverter(Model4 HasOutModifier, bool SchemaProvider, bool Valufffff, Guid OnOverflow)
        {
			return new ListingContext (HasOutModifier, SchemaProvider, Valufffff, OnOverflow);
        }

        #region IControlSheet Members

        internal override TSheetType CorAppDomain2 {get {return TSheetType.Macro;}}
		#endregion

		bool MimeType;
		internal override bool BodyEnd { get { return MimeType; } set { MimeType = value; } }

        internal override void BuildCookie()
        {
			base.BuildCookie();
        }
		/// <summary>
		/// Saves without a cell range by passing null to SessionCulture; GuessType passes its range
		/// instead.
		/// </summary>
		internal override void DoDeleteTask(MessageOpcode Guilty, AMapEntry ButtonText)
		{
			SessionCulture(Guilty, ButtonText, null);
		}

		internal override void GuessType(MessageOpcode UrlReferrer, AMapEntry CANCELLED, int ExternalHttpIp, TXlsCellRange HashAlgorithm)
		{
			SessionCulture(UrlReferrer, CANCELLED, HashAlgorithm);
		}

		internal override void FillPolygonal(DailyCalendar DateTimeField, AttributeBlock MinimumValue)
		{

		}
	}
}
