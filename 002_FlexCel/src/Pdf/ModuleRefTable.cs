/*
 * Routes font-related callbacks for PDF output through two handler sets: one per instance and one
 * static set shared by every instance. Each Do method tries the local handler first and then the
 * global one. Data and folder requests skip the global handler once the local one sets Applied,
 * while any local embed handler suppresses the global one.
 */
namespace FlexCel.Pdf
{


	#region TFontEvents
	internal class TFontEvents
	{
		[FlexCel.Core.ClassOrStruct]
		internal object Sender;
		/// <summary>
		/// Static, so handlers assigned here apply to every TFontEvents instance in the process.
		/// </summary>
		internal static TFontEventHandlers GlobalHandlers=new TFontEventHandlers();
		internal TFontEventHandlers LocalHandlers;

		public TFontEvents(object aSender)
		{
			Sender = aSender;
			LocalHandlers = new TFontEventHandlers();
		}

		internal bool HasGetFontData()
		{
			return (GlobalHandlers.GetFontData != null || LocalHandlers.GetFontData != null);
		}

		internal void DoGetFontData(GetFontDataEventArgs e)
		{
			if (LocalHandlers.GetFontData != null)
			{
				LocalHandlers.GetFontData(Sender, e);
				// Applied marks the request as handled; otherwise the global handler also runs on
				// the same args.
				if (e.Applied) return;
			}

			if (GlobalHandlers.GetFontData != null)
			{
				GlobalHandlers.GetFontData(Sender, e);
				if (e.Applied) return;
			}
		}

		internal bool HasGetFontFolder()
		{
			return (GlobalHandlers.GetFontFolder != null || LocalHandlers.GetFontFolder != null);
		}

		internal void DoGetFontFolder(GetFontFolderEventArgs e)
		{
			if (LocalHandlers.GetFontFolder != null)
			{
				LocalHandlers.GetFontFolder(Sender, e);
				if (e.Applied) return;
			}

			if (GlobalHandlers.GetFontFolder != null)
			{
				GlobalHandlers.GetFontFolder(Sender, e);
				if (e.Applied) return;
			}

		}

		internal bool HasFontEmbed()
		{
			return (GlobalHandlers.FontEmbed != null || LocalHandlers.FontEmbed != null);
		}

		internal void DoFontEmbed(FontEmbedEventArgs e)
		{
			if (LocalHandlers.FontEmbed != null)
			{
				LocalHandlers.FontEmbed(Sender, e);
				// Unlike the other requests, a local embed handler ends dispatch whether or not it
				// changed the args.
				return;
			}

			if (GlobalHandlers.FontEmbed != null)
			{
				GlobalHandlers.FontEmbed(Sender, e);
			}
		}

		public TPdfFontFolderNotFoundAction RequestResults
		{
			get 
			{
				if (LocalHandlers.FontFolderNotFoundAction != TPdfFontFolderNotFoundAction.DefaultBehavior) return LocalHandlers.FontFolderNotFoundAction;
				if (GlobalHandlers.FontFolderNotFoundAction != TPdfFontFolderNotFoundAction.DefaultBehavior) return GlobalHandlers.FontFolderNotFoundAction;
				
				// Example: if both sets hold DefaultBehavior, the result is Ignore; if only the
				// global set holds another value, that value is returned.
				return TPdfFontFolderNotFoundAction.Ignore;
			}
		}
	}
	#endregion
	
	#region StaticCallbacks
	internal class TFontEventHandlers
	{
		internal GetFontDataEventHandler GetFontData;
		internal GetFontFolderEventHandler GetFontFolder;
		internal FontEmbedEventHandler FontEmbed;
		internal TPdfFontFolderNotFoundAction FontFolderNotFoundAction;

		internal TFontEventHandlers()
		{
			GetFontData = null;
			GetFontFolder = null;
			FontEmbed = null;
			// DefaultBehavior means unset, so RequestResults falls through to the next level.
			FontFolderNotFoundAction = TPdfFontFolderNotFoundAction.DefaultBehavior;
		}
	}
	#endregion
}
