/*
 * Writes the structure tree root object together with its parent tree and role map objects, all
 * inside an output segment opened by ToString2 and flushed by GetCaller. Child ids gathered
 * through Described become the root's K entry. The root's own id comes from ReplaceAllImpl, so
 * other code can reference the root before it is written. Every object is closed before the next
 * begins.
 */
using System.Collections.Generic;
namespace FlexCel.Pdf
{

	internal class XshdImport
	{
		private int ObjNumWidth = -1;
		private List<int> Empty = new List<int>();


		public void AbortCopyImpl(DockContainer OutStream, DatabaseSchema DS, AbstractMargin Pages, IPdfTagActions PA)
		{
			OutStream.ToString2(DS);

			ReplaceAllImpl(DS);
			Notify.IsPathRooted(DS, OutStream, this.ObjNumWidth);
			Utilities.ArglistCall(OutStream);

			// Empty holds the child ids added through Described; when it is empty, no K entry is
			// written.
			LoadGuidStream(OutStream, Empty);

			// This id becomes the ParentTree object, written later by PageActionWriter.
			int idStructTreeRoot = DS.ToRoute();
			// ParentTreeNextKey is Pages.CorFunction + 1.
			RepeatTest(OutStream, DS, idStructTreeRoot, Pages.CorFunction + 1);

			int idRoleMap = DS.ToRoute();
			LogFormat(OutStream, DS, idRoleMap);

			// The root's dictionary is closed before the parent tree and role map objects are
			// written, since objects cannot nest.
			Utilities.FromRgbColor(OutStream, TPdfToken.TypeName, TPdfToken.StructTreeRootName);

			Utilities.GetAssetUrls(OutStream);
			Notify.PassThruArray(OutStream);

			PageActionWriter(OutStream, DS, idStructTreeRoot, Pages);
			FindNextTool(OutStream, DS, idRoleMap, PA);

			// Flushes the segment opened at the start into the real output.
			OutStream.GetCaller(DS);
		} 


		#region Static Methods
	
		internal static void LoadGuidStream(DockContainer Buffer, IEnumerable<int> Elems1)
		{
			if (Elems1 == null) return;
			// Each element is written one step late, so the array brackets are decided only once a
			// second element appears. With {5}, it writes K, a space and the reference to 5. With
			// {5, 7}, it writes K, "[", the reference to 5, the reference to 7 and "]". With no
			// elements, nothing is written.
			int i = 0;
			int data = 0;

			foreach (int elem1 in Elems1)
			{
				if (i == 0) Choice.GetValueAsLong(Buffer, TPdfTokens.GetString(TPdfToken.KName));
                if (i > 0)
                {
                    if (i == 1) Choice.GetValueAsLong(Buffer, TPdfTokens.GetString(TPdfToken.OpenArray));
                    Choice.BuildRoute(Buffer, Notify.TryMasterJoin(data));
                }
				data = elem1;
				i++;
			}

			if (i == 1) Choice.GetValueAsLong(Buffer, " ");
			if (i > 0) Choice.GetValueAsLong(Buffer, Notify.TryMasterJoin(data));
			if (i > 1) Choice.GetValueAsLong(Buffer, TPdfTokens.GetString(TPdfToken.CloseArray));

		}

		#endregion

		#region Mixed Methods

		private void RepeatTest(DockContainer Buffer, DatabaseSchema DS, int idStructTreeRoot, int idPageArray)
		{
            Utilities.HasExtension(Buffer, TPdfToken.ParentTreeName, Notify.TryMasterJoin(idStructTreeRoot));
            Utilities.ForwardChar2(Buffer, TPdfToken.ParentTreeNextKeyName, idPageArray);
		}

		private void PageActionWriter(DockContainer Buffer, DatabaseSchema DS, int idParentTree, AbstractMargin JSActions)
		{

			Notify.IsPathRooted(DS, Buffer, idParentTree);
			Utilities.ArglistCall(Buffer);
			Choice.GetValueAsLong(Buffer, TPdfTokens.GetString(TPdfToken.NumsName));
			Choice.GetValueAsLong(Buffer, TPdfTokens.GetString(TPdfToken.OpenArray));

			for (int i = 0; i < JSActions.FullNames; i++)
			{
				JsonContract js = JSActions[i];
				// Entries with a negative key or target are skipped. The rest are written as "key
				// reference" pairs in the Nums array.
				if (js.HTBOTTOMRIGHT >= 0 && js.EndOfInput >= 0)
				{
					Choice.GetValueAsLong(Buffer, js.HTBOTTOMRIGHT.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
					Choice.BuildRoute(Buffer, Notify.TryMasterJoin(js.EndOfInput));
				}
			}

			Choice.GetValueAsLong(Buffer, TPdfTokens.GetString(TPdfToken.CloseArray));


			Utilities.GetAssetUrls(Buffer);
			Notify.PassThruArray(Buffer);
		}

		private void LogFormat(DockContainer Buffer, DatabaseSchema DS, int idSpa)
	{
        Utilities.HasExtension(Buffer, TPdfToken.RoleMapName, Notify.TryMasterJoin(idSpa));
	}

		private void FindNextTool(DockContainer Buffer, DatabaseSchema DS, int idStructTreeRoot, IPdfTagActions StructureElementActions)
		{
			Notify.IsPathRooted(DS, Buffer, idStructTreeRoot);
			Utilities.ArglistCall(Buffer);
			// The caller's actions write the role map contents into the open dictionary through a
			// CastExpression wrapper.
			StructureElementActions.DefineRoles(new CastExpression(Buffer));
			Utilities.GetAssetUrls(Buffer);
			Notify.PassThruArray(Buffer);
		}
		#endregion

		#region Dirty Class Hackz

		internal int ReplaceAllImpl(DatabaseSchema DS)
		{
			// The id is drawn once and reused. AbortCopyImpl calls this method, so the root is
			// written under the same id that earlier callers received.
			if (ObjNumWidth < 0) ObjNumWidth = DS.ToRoute();

			return ObjNumWidth;
		}

	
		internal void Described(int v)
		{
			// Appends a child id to the root's K entry; duplicates are kept.
			Empty.Add(v);
		} 

		#endregion
	}
}
