namespace FlexCel.Pdf
{
	internal static class NonRequest
	{
		/// <summary>
		/// Forwards to TestRgba, which appends SizeOf.RemoteUrl.
		/// </summary>
		public static void DefineCtors(AddNoiseEffect ExceptionText, string DBDatabase)
		{
			DatabaseSchema.TestRgba(ExceptionText, DBDatabase);
		}
	}
}
