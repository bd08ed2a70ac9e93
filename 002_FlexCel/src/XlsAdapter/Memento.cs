/*
 * Keeps at most one live Memento in the static slot CommandTexts.SwitchPart. Construction
 * registers the new object there, and a second registration reports ErrBStoreDuplicated.
 * AddDefaultItem frees the slot again.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Memento
	internal class Memento: SettingsObject
	{
		#region MakeMemento
		internal Memento(MyFlagsEnum Nearest, UrlStatus AdapterType, CFLAGSYM_FLAGS ReturnTo, SettingsObject TotalIndexSize): base (Nearest, AdapterType, ReturnTo, TotalIndexSize)
		{
			AddMenuItem();
		}

		private void AddMenuItem()
		{
			if (CommandTexts.SwitchPart == null)
			{
				CommandTexts.SwitchPart = this;
			}
            else
            {
                CurvesData.EnsureValue(XlsErr.ErrBStoreDuplicated);
            }
		}
		#endregion

		#region Value Types
		protected override AMapEntry SetCapacity(int ClientName, int NamespaceToken, CFLAGSYM_FLAGS IfToken, UrlStatus TabIndex, FloorFixture LeftMost)
		{
			// The object that base.SetCapacity returns is registered in the slot the same way.
			Memento NewMemento = (Memento)base.SetCapacity(ClientName, NamespaceToken, IfToken, TabIndex, LeftMost);
			NewMemento.AddMenuItem(); 
			return NewMemento;
		}

		internal override void AddDefaultItem()
		{
			base.AddDefaultItem();
            CommandTexts.SwitchPart = null;
        }
		#endregion

        #region Entries

        /// <summary>
        /// FriendlyName is 1-based and checked against NoSpecInt.Advanced before the entry at
        /// FriendlyName - 1 is used; ConvertToFloat follows the same rule.
        /// </summary>
        internal void GetMaxOf(int FriendlyName)
        {
            if (FriendlyName < 1 || FriendlyName > NoSpecInt.Advanced) CurvesData.EnsureValue(XlsErr.ErrExcelInvalid);
            ((CV_PUBSYMFLAGS)NoSpecInt[FriendlyName - 1]).MarkFoldEnd();
        }

        internal void ConvertToFloat(int KeyType)
        {
            if (KeyType < 1 || KeyType > NoSpecInt.Advanced) CurvesData.EnsureValue(XlsErr.ErrExcelInvalid);
            ((CV_PUBSYMFLAGS)NoSpecInt[KeyType - 1]).PreferConvert();
        }

        /// <summary>
        /// Gives every entry its 1-based position in ThrowOnStop.
        /// </summary>
        internal void InDevelopment()
        {
            for (int OfficeFiles = 0; OfficeFiles < NoSpecInt.Advanced;OfficeFiles++)
            {
                ((CV_PUBSYMFLAGS)NoSpecInt[OfficeFiles]).ThrowOnStop = OfficeFiles + 1;
            }
        }

		#endregion

		#region Overrides
		internal override void ChainMatches(LeafCmplx64 Departures, MarkerBookmark ValueProvider, CompileSass NavigateUri)
		{
			base.ChainMatches(Departures, ValueProvider, NavigateUri);
		}
		#endregion


        #region Properties
        public int NameKey
        {
            get 
            {
                return NoSpecInt.Advanced;
            }
        }
        #endregion

    }
    #endregion
}
