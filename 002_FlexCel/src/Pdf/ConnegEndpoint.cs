using System;
using ExtractNum = System.UIntPtr;
using AdjustParamDataType = System.UInt32;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Handles substitutions of one character for only one character.
	/// </summary>
    /// <remarks>	
	/// Latin Substitutions: a is replaced by b, or a+combining_grave is replaced by b+combining_grave.
	/// This kind of substitution cannot be verified, bacause only the substitution can tell if a glyph is suitable to be substituted or not.
	/// </remarks>
	internal class ConnegEndpoint:DerivedNew
	{

		#region ApplyBidiAlgorithmSubstitutions

		public DockedPane GetterCache;


		public override bool SetTimeRange(ModelBind PreviewLink, PathSegment EndPoint, int RequestLimit, int[] WindowSettings, int ByteArray, CloudsData AllowDocking, ushort CommitId)
        {
			int Line = HostServer.GetLineSpan(PreviewLink.GetContexts(0));
			if (Line < 0)
				return false;
            

            // Applies the position adjustment to the glyph at position 0 only.
            GetterCache.RequiresHttps(PreviewLink, 0);
			return true;
		}



		#endregion
	}
}
