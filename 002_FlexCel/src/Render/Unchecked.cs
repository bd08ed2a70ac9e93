/*
 * Holds a grid of cell formats whose first cell sits at a given row and column, a second grid of
 * conditional formats that exists only after its first write, and one byte per row and one per
 * column. Writes outside the grid are ignored, but plain reads use raw offsets and need in-range
 * input.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Unchecked
	{
		readonly TFlxFormat[,] Unknown;
		TDrawingConditionalFormat[,] ParentWindow;
		readonly int SingleNodeJs;
		readonly int CommentTags;
		readonly int Unexpected;
		readonly int Containers;
		readonly byte[] IntOff;
		readonly byte[] PrivateCache;

		internal Unchecked(int FaceValue, int CurHeight, int VblString, int NextGroup)
		{
			SingleNodeJs = FaceValue;
			CommentTags = CurHeight;
			// The given last offsets are inclusive, so each size adds one: a start of 5 with a
			// last offset of 3 covers rows 5 to 8.
			Unexpected = VblString + 1;
			Containers = NextGroup + 1;
			Unknown = new TFlxFormat[Unexpected, Containers];
			ParentWindow = null;
			IntOff = new byte[Unexpected];
			PrivateCache = new byte[Containers];
		}

		internal bool Delete3(int TShirtDeclaration, int PreHash)
		{
			return TShirtDeclaration >= SingleNodeJs && TShirtDeclaration < SingleNodeJs + Unexpected && PreHash >= CommentTags && PreHash < CommentTags + Containers;
		}

		internal bool PopulateObject(int CGECommand, int GroupCnt)
		{
			// A null entry means no format was stored for that cell.
			return Delete3(CGECommand, GroupCnt) && Unknown[CGECommand - SingleNodeJs, GroupCnt - CommentTags] != null;
		}

		internal void AutoFromLoMdHi(int NotifySender, int DynamyInstance, TFlxFormat NetStringBitmap)
		{
			if (!Delete3(NotifySender, DynamyInstance)) return;
			Unknown[NotifySender - SingleNodeJs, DynamyInstance - CommentTags] = NetStringBitmap;
		}

		internal void CombineFilters(int SvcName, int GitStatus, TDrawingConditionalFormat MulticastOption)
		{
			if (!Delete3(SvcName, GitStatus)) return;
			// The grid stays null until the first conditional format is stored.
			if (ParentWindow == null)
			{
				ParentWindow = new TDrawingConditionalFormat[Unexpected, Containers];
			}
			ParentWindow[SvcName - SingleNodeJs, GitStatus - CommentTags] = MulticastOption;
		}

		internal TFlxFormat MaybeConvert(int CallbackFun, int ReponseID)
		{
			return Unknown[CallbackFun - SingleNodeJs, ReponseID - CommentTags];
		}

		internal TDrawingConditionalFormat GetPEKind(int MessageType2, int OFFSET_32)
		{
			// Before any conditional format is stored, this returns null rather than indexing the
			// missing grid.
			if (ParentWindow == null) return null;

			return ParentWindow[MessageType2 - SingleNodeJs, OFFSET_32 - CommentTags];
		}

		internal byte OrdinalTest(int OfflineMode)
		{
			// The index is relative to the first row and is not bounds-checked.
			return IntOff[OfflineMode - SingleNodeJs];
		}

		internal byte LoadCljScript(int MissingTmpl)
		{
			return PrivateCache[MissingTmpl - CommentTags];
		}

		internal void TestOperator(int Crypt, byte Edge)
		{
			IntOff[Crypt - SingleNodeJs] = Edge;
		}

		internal void NotJson3(int Wells, byte FillTexts)
		{
			PrivateCache[Wells - CommentTags] = FillTexts;
		}
	}

}
