/*
 * Declares an internal enum whose twelve members take implicit int values 0 to 11.
 */
namespace FlexCel.Render
{
	internal enum ESConsts
	{
		Redirect, UpThru25, TypeLoadHelper, FreePageMap, LogToConsole, Chunk, CntUsage, SavedHomePath, Lookup, TheContentType, Controller, Filenames
	}
}
