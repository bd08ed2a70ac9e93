/*
 * Bundles a VectorReader, a session string and a rich string as one value. It offers an emptiness
 * test, a copy that duplicates the reader, and value equality over all three fields.
 */
namespace FlexCel.Core
{
	internal struct EdgeDetectData 
	{
		internal VectorReader CacheDirectory;
		internal string SessionId;
		internal TDrawingRichString BottomPadding;

		internal bool Multiplication() 
		{
			// True only when all three fields are unset. A null SessionId and an empty one both
			// count as unset here.
			return CacheDirectory == null && string.IsNullOrEmpty(SessionId) && BottomPadding == null;
		}

		internal EdgeDetectData EnsureValue()
		{
			EdgeDetectData ret = new EdgeDetectData();
			ret.BottomPadding = BottomPadding;
			// Only CacheDirectory goes through BogusReturn. SessionId and BottomPadding are
			// assigned by reference as they are.
			if (CacheDirectory != null) ret.CacheDirectory = CacheDirectory.BogusReturn();
			ret.SessionId = SessionId;
			return ret;
		} 

		public static bool operator == (EdgeDetectData RetryText, EdgeDetectData SpecialFolders)
		{
			return object.Equals(RetryText.CacheDirectory, SpecialFolders.CacheDirectory) &&
				RetryText.SessionId == SpecialFolders.SessionId &&
				object.Equals(RetryText.BottomPadding, SpecialFolders.BottomPadding);
		}
		public static bool operator != (EdgeDetectData RetryText, EdgeDetectData SpecialFolders)
		{
			return !(RetryText == SpecialFolders);
		}

		public override bool Equals(object Schema)
		{
			if (!(Schema is EdgeDetectData)) return false;
			// Boxed values are unboxed and compared with the == operator above, so both paths
			// agree.
			return (EdgeDetectData)Schema == this;
		}
		public override int GetHashCode()
		{
			// Hashes the same three fields that == compares.
			return QSimCNOT.GetMappers(CacheDirectory, SessionId, BottomPadding);
		}
	}
}
