using FlexCel.Core;
#if (MONOTOUCH || ANDROID)
using FlexCel.Mobile;

#else


#endif

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global


namespace FlexCel.Render
{
	internal class LessEngine
	{
		internal int NodeTotalCount;
		internal int Repository;
		internal string TryBlock;
		internal string HandlePadding;
		internal bool TableTriggers;
		internal THtmlImageFormat ExpanderLabel;

		internal LessEngine(int UploadComparer, int RequireRepository, string MaterialUI, bool FileService, THtmlImageFormat ControlResult, string TextEval)
		{
			NodeTotalCount = UploadComparer;
            Repository = RequireRepository;
            TryBlock = MaterialUI;
            TableTriggers = FileService;
            ExpanderLabel = ControlResult;
            HandlePadding = TextEval;
        }
	}
}
