/*
 * Holds a TXlsxManualLayout and kept XML elements, copies both through ResolveSizeOf, and reports
 * through ToBool whether the layout has either of two values set.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Redirectable
    {
        internal TXlsxManualLayout Cast;
        public TKeptXmlElementList Bits;

        internal Redirectable ResolveSizeOf()
        {
            Redirectable n = new Redirectable();
            if (this.Cast != null) n.Cast = this.Cast.CreateClassMap();
            n.Bits = TKeptXmlElementList.GetRootScope(this.Bits);
            return n;
        }

        internal void GetChunkBytes(TKeptXmlElement encoder)
        {
            TKeptXmlElementList.ForProperty(ref Bits, encoder);
        }	

        /// <summary>
        /// Returns false when Cast is null; otherwise returns true if at least one of the two
        /// checked fields of Cast is non-null.
        /// </summary>
        public bool ToBool()
        {
            return Cast != null
                 && (Cast.db2a0d20165174039ab8b4f129252b7c2 != null
                 || Cast.g79118f30a76b46709732f12ef01f694b != null);
        }

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref TXlsxManualLayout u5707b77d4f0a48ef97cfe3c1ca223be7 => ref Cast;
		internal ref TKeptXmlElementList yd72feb4e3af14686b3822d1d4f50b82b => ref Bits;
		/// <summary>
		/// ManualLayout and manifest both alias Cast, as the hash-named member above does.
		/// </summary>
		internal ref TXlsxManualLayout ManualLayout => ref Cast;
		internal ref TXlsxManualLayout manifest => ref Cast;
		#endregion
    }
}
