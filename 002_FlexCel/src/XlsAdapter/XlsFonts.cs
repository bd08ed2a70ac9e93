/*
 * Defines two value classes derived from IsAjaxRequest: TcpServiceType holds six settings and
 * GeneralItem holds one integer. Each pairs an equality test, EditableRoot, with a copy method,
 * TestSQLite10. The copy rebuilds the object from the base values LastValue and IndexerName plus
 * its own fields.
 */
using System;

namespace FlexCel.XlsAdapter

{
    internal class TcpServiceType : IsAjaxRequest
	{

		#region Private Variables
		internal readonly bool LazyStorage;
		internal readonly bool BloggerTab;
		internal readonly double PasswordKey;
		internal readonly int OverlayOp;
		internal readonly int ConfigNoLocal;
		internal readonly int CachedString;
		#endregion

		/// <summary>
		/// Passes 0 to both base values and leaves every field at its default, false or 0.
		/// </summary>
		public TcpServiceType()
            : base(0, 0)
        {
        }

		internal TcpServiceType(int Warnings, int InitialValue, bool NullableGuid, bool ObjectIdType, double IsUnmanaged, int JobStore, int ConverterType, int RevertToSelf): base(Warnings, InitialValue)
		{
			LazyStorage = NullableGuid;
			BloggerTab = ObjectIdType;
            PasswordKey = IsUnmanaged;
			OverlayOp = JobStore;
			ConfigNoLocal = ConverterType;
			CachedString = RevertToSelf;
		}

		#region Methods

		/// <summary>
		/// Returns true if if both styles are equal.
		/// </summary>
		public override bool EditableRoot(IsAjaxRequest PurgingStore)
		{
			// A null argument or one of another type is unequal; only the fields declared here are
			// compared, not the base values.
			TcpServiceType Value = PurgingStore as TcpServiceType;
			if (Value == null) return false;

			return (
				this.LazyStorage == Value.LazyStorage
				&& this.BloggerTab == Value.BloggerTab
                && this.PasswordKey == Value.PasswordKey
                && this.OverlayOp == Value.OverlayOp
                && this.ConfigNoLocal == Value.ConfigNoLocal
                && this.CachedString == Value.CachedString
                );
		}

		#endregion

		#region ICloneable Members

        public override IsAjaxRequest TestSQLite10()
		{
			// Arguments follow the constructor's parameter order, so a reordered parameter list
			// must be mirrored here.
			return new TcpServiceType(LastValue, IndexerName, this.LazyStorage, this.BloggerTab,
				this.PasswordKey,
				this.OverlayOp, this.ConfigNoLocal, this.CachedString
				);
		}

		#endregion
	}

    internal class GeneralItem : IsAjaxRequest
    {

        #region Private Variables
        /// <summary>
        /// Unlike the TcpServiceType fields this one is not readonly, so it can change after
        /// construction; TestSQLite10 copies its current value.
        /// </summary>
        internal int Unnecessary; 
        #endregion

        public GeneralItem()
            : base(0, 0)
        {
        }

        internal GeneralItem(int FoundRoutes, int IsFixedSize, int CanTransform)
            : base(FoundRoutes, IsFixedSize)
        {
            Unnecessary = CanTransform;
        }

        #region Methods

        /// <summary>
        /// Returns true if if both styles are equal.
        /// </summary>
        public override bool EditableRoot(IsAjaxRequest TextForeground)
        {
            GeneralItem Value = TextForeground as GeneralItem;
            // A null argument or one that is not a GeneralItem gives false.
            if (Value == null) return false;

            return (
                this.Unnecessary == Value.Unnecessary
                );
        }

        #endregion

        #region ICloneable Members

        public override IsAjaxRequest TestSQLite10()
        {
            return new GeneralItem(LastValue, IndexerName,
                this.Unnecessary);
        }

        #endregion
    }

}
