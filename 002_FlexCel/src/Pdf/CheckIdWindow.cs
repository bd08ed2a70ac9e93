/*
 * Writes the framing of a PDF stream object. TimeTest emits the dictionary with the Length entry
 * from lengthId, any extra keys, an optional FlateDecode filter and the stream keyword; GetChain
 * and CloseClick are shorter overloads that pass nulls. The caller then writes the stream bytes
 * and calls CreateView for the endstream line.
 */
namespace FlexCel.Pdf
{
	internal static class CheckIdWindow
	{
		#region Methods

		public static void GetChain(ModuleWriter stw, int lengthId, bool compress)
		{
			CloseClick(stw, lengthId, compress, null, null);
		}
        public static void CloseClick(ModuleWriter stw, int lengthId, bool compress, TPdfToken[] keys, string[] values)
		{
			TimeTest(stw, lengthId, compress, keys, values, null);
		}

		public static void TimeTest(ModuleWriter stw, int lengthId, bool compress, TPdfToken[] keys, string[] values, bool[] isTextString)
		{
			DefaultSource.Invert(stw);

			ListComparer.GetStartOfRun(stw, TPdfTokens.GetString(TPdfToken.LengthName) + " ");
			LogRecordType.GetRedirect(stw, lengthId);

			if (keys != null)
			{
				for (int i = 0; i < keys.Length; i++)
				{
					// values and isTextString are read at the same index as keys, and a null
					// isTextString writes every value raw.
					if (isTextString == null|| !isTextString[i]) DefaultSource.InitResolver(stw, keys[i], values[i]);
					else DefaultSource.RemoveLine(stw, keys[i], values[i]);
				}
			}

			if (compress) ToMongoCommit(stw);

			DefaultSource.ProcessSend(stw);

			LastSearch2(stw);

		}

		public static void ToMongoCommit(ModuleWriter stw)
		{
			DefaultSource.TestOneMinute(stw, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
		}

		public static void LastSearch2(ModuleWriter stw)
		{
			ListComparer.UpdateRelease(stw, TPdfTokens.GetString(TPdfToken.Stream));
		}

		public static void CreateView(ModuleWriter stw)
		{
			ListComparer.GetStartOfRun(stw, TPdfTokens.NewLine);
			ListComparer.UpdateRelease(stw, TPdfTokens.GetString(TPdfToken.EndStream));
		}
#endregion
	}
}
