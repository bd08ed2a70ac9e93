/*
 * Abstract base that reserves one object number lazily and then starts and ends that object.
 * MarkFoldStart must run with DefaultPoint false before MixinsArgs, or MixinsArgs passes -1.
 * EndDelete closes what MixinsArgs opened.
 */
namespace FlexCel.Pdf
{
	internal abstract class WindowActions : MemberAccess
	{
		
		/// <summary>
		/// -1 means no number has been reserved yet.
		/// </summary>
		private int RealTrace = -1;

		internal WindowActions()
		{
		}

		internal abstract void TriggerInvoke(FloatParser Formats, ReadingMode CurrentTab, UnamespaceSym Queries);

		/// <summary>
		/// Returns -1 without reserving when DefaultPoint is true. Otherwise it reserves once and
		/// returns the same number on later calls.
		/// </summary>
		internal virtual int MarkFoldStart(FloatParser HmacProvider, ReadingMode DocComment, bool DefaultPoint)
		{
			if (DefaultPoint) return -1;
			if (RealTrace < 0) RealTrace = DocComment.AssertJArray();
			return RealTrace;
		}
		protected void MixinsArgs(FloatParser CacheFilename, ReadingMode DataPath)
		{
			FragmentEffect.DeleteLayer( DataPath, CacheFilename, RealTrace);
			EnsurePositive(CacheFilename);
		}

		protected static void EndDelete(FloatParser UnitPrice, ReadingMode ImageLinks)
		{
			StartComment( UnitPrice);
			FragmentEffect.InlineDefaults( UnitPrice);
		}

		/// <summary>
		/// Does nothing by default, so subclasses that need this step override it.
		/// </summary>
		internal virtual void GivenAssetPath(FloatParser IsListening)
		{
		}
	}
}
