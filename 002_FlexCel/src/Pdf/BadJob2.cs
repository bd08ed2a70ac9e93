/*
 * Small writers for PDF dictionary syntax: opening and closing dictionaries, key and value pairs,
 * integer values, name values and text strings. All output goes through BuildOptions or PushBack
 * of LocationRegion.
 */
namespace FlexCel.Pdf
{
	internal class BadJob2: LocationRegion
	{
		public static void IsNextToMargin(ResolveFlags OnceProp)
		{
			BuildOptions(OnceProp, ObjectPool.TryRemoveRule(TPdfToken.StartDictionary));
		}

		public static void OnReconnecting(ResolveFlags UserId)
		{
			// Unlike the opener, the closer is followed by the PushBack suffix.
			PushBack(UserId, ObjectPool.TryRemoveRule(TPdfToken.EndDictionary));
		}

		public static void GetReadLock(ResolveFlags FooDependency, TPdfToken Megaphone, string Method)
		{
			BuildOptions(FooDependency, ObjectPool.TryRemoveRule(Megaphone) + " " + Method);
		}

		/// <summary>
		/// Writes the key and the string opener, then the text encoded by StatusMessage4, then the
		/// string closer.
		/// </summary>
		public static void ResolveLayout(ResolveFlags CacheDecorator, TPdfToken PreviousUrl, string VirtualMember)
		{
			BuildOptions(CacheDecorator, ObjectPool.TryRemoveRule(PreviousUrl) + ObjectPool.TryRemoveRule(TPdfToken.OpenString));
			StatusMessage4(CacheDecorator, VirtualMember);
			BuildOptions(CacheDecorator, ObjectPool.TryRemoveRule(TPdfToken.CloseString));
		}

		public static void CultureService(ResolveFlags OriginalAssets, TPdfToken ReverseOrder, int ImageUrl)
		{
			GetReadLock(OriginalAssets, ReverseOrder, OperationType.WithResolver(ImageUrl));
		}

		internal static void MatchArguments(ResolveFlags CommentType, TPdfToken OldNode, TPdfToken TypeAttr)
		{
			string Message = ObjectPool.TryRemoveRule(OldNode);
			string SealLocator = ObjectPool.TryRemoveRule(TypeAttr);
			// A value that starts with '/' is a PDF name and can follow the key directly; any
			// other value needs a space in between.
			if (SealLocator[0] != '/')
			{
				Message += " ";
			}
			BuildOptions(CommentType, Message + SealLocator);
		}


	}
}
