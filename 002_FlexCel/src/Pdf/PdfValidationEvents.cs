/*
 * Routes three font events to handlers kept in two ModuleLoaders: one shared by every TiltBehavior
 * and one per instance, both called with the stored sender. For font data and font folder requests
 * the instance handler runs first, and the shared one runs only if the request is still not
 * applied. Font embedding calls just one handler, and the instance handler wins. The bool methods
 * report whether either loader has a handler for an event.
 */
namespace FlexCel.Pdf
{
	#region Tilt Behavior
	//Non public
	internal class TiltBehavior
	{
		/// <summary>
		/// Static, so a handler set here is seen by every instance, after that instance's own
		/// handler.
		/// </summary>
		public static readonly ModuleLoader Login1 = new ModuleLoader(); 

		[FlexCel.Core.DataStream]
		internal object EofReached;
		internal ModuleLoader ContrastEffect;

		public TiltBehavior(object Venues)
		{
			EofReached = Venues;
			ContrastEffect = new ModuleLoader();
		}

		#region GetFontData
		internal bool VoidTest()
		{

			return Login1.Linked != null || ContrastEffect.Linked != null ;
		}

		internal void BeforeInstall(GetFontDataEventArgs GeneratedCss)
		{
			if (ContrastEffect.Linked != null)
			{
				ContrastEffect.Linked(EofReached, GeneratedCss);
				// Returning once Applied is set keeps the shared handler from replacing the
				// instance handler's answer.
				if (GeneratedCss.Applied) return;
			}

			if (Login1.Linked != null)
			{
				Login1.Linked(EofReached, GeneratedCss);
				if (GeneratedCss.Applied) return;
			}
		}
		#endregion 	

		internal bool NotFullLine()
		{
			return Login1.GuardFail != null || ContrastEffect.GuardFail != null;
		}

		internal void CreateRoot(GetFontFolderEventArgs CryptoKeyStore)
		{
			if (ContrastEffect.GuardFail != null)
			{
				ContrastEffect.GuardFail(EofReached, CryptoKeyStore);
				if (CryptoKeyStore.Applied) return;
			}

			if (Login1.GuardFail != null)
			{
				Login1.GuardFail(EofReached, CryptoKeyStore);
				if (CryptoKeyStore.Applied) return;
			}
		}

		internal bool UpdateCache()
		{
			return Login1.Address != null || ContrastEffect.Address != null;
		}

		internal void IsFixed(FontEmbedEventArgs ConsumerSecret)
		{
			if (ContrastEffect.Address != null)
			{
				ContrastEffect.Address(EofReached, ConsumerSecret);
				// Unlike the other two events, this returns unconditionally, so the shared handler
				// never runs when an instance handler is set.
				return;
			}

			if (Login1.Address != null)
			{
				Login1.Address(EofReached, ConsumerSecret);
				return;
			}
		}
	}
	#endregion

	internal class ModuleLoader
	{
		internal GetFontDataEventHandler Linked;
		internal GetFontFolderEventHandler GuardFail;
		internal FontEmbedEventHandler Address;

		internal ModuleLoader()
		{
			Linked = null;
			GuardFail = null;
			Address = null;
		}
	}
}
