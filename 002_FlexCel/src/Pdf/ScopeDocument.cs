/*
 * Writes stream dictionaries and the stream and endstream markers around PDF stream data.
 * GetWriteLock and FutureDate only pass null extras on to AddUnwrapper. AddUnwrapper writes the
 * Length entry, any extra entries and the optional filter, closes the dictionary and emits the
 * stream marker. Callers then write the bytes and finish with SetSelected.
 */
namespace FlexCel.Pdf
{
	#region Document
	/// <summary>Writes the headers and markers of PDF streams.</summary>
	internal static class ScopeDocument
	{
		#region Public Methods
		public static void GetWriteLock(CronTrigger pdfData, int length, bool flateDecode)
		{
			FutureDate(pdfData, length, flateDecode, null, null);
		}

		public static void FutureDate(CronTrigger pdfData, int length, bool flateDecode, TPdfToken[] tokens, string[] values)
		{
			AddUnwrapper(pdfData, length, flateDecode, tokens, values, null);
		}

		public static void AddUnwrapper(CronTrigger pdfData, int length, bool flateDecode, TPdfToken[] tokens, string[] values, bool[] useReferences)
		{
			Topics.LoadResource(pdfData);
			HttpResponse.TestTryCatch(pdfData, TPdfTokens.GetString(TPdfToken.LengthName) + " ");
			FakeProducer.CreateMono(pdfData, length);
			if (tokens != null)
			{
				for (int i = 0; i < tokens.Length; i++)
				{
					// values needs at least as many items as tokens; when useReferences is null
					// every entry goes through LoadDefault, otherwise entries marked true go
					// through CreateIsFalse.
					if (useReferences == null || !useReferences[i])
						Topics.LoadDefault(pdfData, tokens[i], values[i]);
					else
						Topics.CreateIsFalse(pdfData, tokens[i], values[i]);
				}
			}

			if (flateDecode) ParseHundreds(pdfData);
			Topics.GetLogger(pdfData);
			RemoveHandlers(pdfData);
		}

		public static void ParseHundreds(CronTrigger pdfData)
		{
			Topics.GetNamedValue(pdfData, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
		}

		public static void RemoveHandlers(CronTrigger pdfData)
		{
			HttpResponse.ParseTens(pdfData, TPdfTokens.GetString(TPdfToken.Stream));
		}

		public static void SetSelected(CronTrigger pdfData)
		{
			// A new line separates the stream bytes from the endstream keyword.
			HttpResponse.TestTryCatch(pdfData, TPdfTokens.NewLine);
			HttpResponse.ParseTens(pdfData, TPdfTokens.GetString(TPdfToken.EndStream));
		}
		#endregion
	}
	#endregion
}
