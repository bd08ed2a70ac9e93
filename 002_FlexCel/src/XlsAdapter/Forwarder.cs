/*
 * Subclass of BadJob2 that adds two shortcuts: Member6 returns AddForwarder(0), and BindTo hands
 * an ExcelFile plus ExtraParsers to FloatParser.AddAssets.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Forwarder: FlexCel.Core.BadJob2
	{
        #region constructors

        internal Forwarder(int Opener, byte[] RedirectUrl, SQLiteCommand DBHost): base(Opener, RedirectUrl, DBHost){}

        #endregion
        #region internal methods

        internal int Member6 { get { return AddForwarder(0); } }
        internal TChartFrameOptions BindTo(ExcelFile PropInt) { return FloatParser.AddAssets(PropInt, ExtraParsers); }

        #endregion
    }
}
