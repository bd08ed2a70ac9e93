using System.Collections.Generic;
using System.Drawing;
using FlexCel.Core;
#if (MONOTOUCH || ANDROID)
using Font = FlexCel.Render.FlxPdfFont;
#endif

namespace FlexCel.Core
{
	internal class FadeFunction
	{
		public List<string> AutoShowFrame = new List<string>();
		public List<string> Defined = new List<string>();
			public List<string> RefCount = new List<string>();
			internal TwoExtension CommitsRate = new TwoExtension();

		public Dictionary<int, SafeModeResult> CodeOnly = new Dictionary<int, SafeModeResult>();
	}
}
