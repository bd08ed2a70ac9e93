#if (MONOTOUCH || MONODROID)
using Font = FlexCel.Render.FlexCelFont;
#else
using System.Drawing;
#endif


namespace FlexCel.XlsAdapter
{
	internal struct CacheResolver
	{
		#region Ambience
		public bool FireOnceNow;		
		#endregion

		#region Ambience
		public bool EventJson;		
		#endregion

		#region Ambience
		public bool TheArguments;		
		#endregion

		public CacheResolver(bool IsImported, bool Resident, bool IsVariadic)
		{
			this.FireOnceNow = IsImported;
			this.EventJson = Resident;
			this.TheArguments = IsVariadic;
		}
	}
}
