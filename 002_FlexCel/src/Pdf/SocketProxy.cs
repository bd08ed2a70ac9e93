/*
 * Writes a PDF structure tree root and the two objects it points to. UpdateTag runs in a fixed
 * order. It starts the root object under rootId and writes the K entry from the kid ids gathered
 * through ErrorsEnvelope. It then reserves ids for the parent tree and the role map, writes
 * references to them plus the next key, and closes the root. Only after that does it write the
 * parent tree and role-map objects themselves. rootId is taken once through ParseJoin and reused,
 * so code that needs the root's id before UpdateTag gets the same value.
 */
namespace FlexCel.Pdf
{
	internal class SocketProxy
	{
		public void UpdateTag(AddNoiseEffect plugin, StringPair content, PartialInput text, IPdfTagActions section)
		{
			plugin.ProcessOptions(content);
			ParseJoin(content);

			MvxTraceLevel.FindAnyProject(content, plugin, rootId);
			ForceParse.SetVisible(plugin);

			EvaluateImage(plugin, kidIds);
            
			var parentTreeId = content.ConvertTime();

			// The next key passed is one more than text.TheMedia.
			WriteParentTreeKeys(plugin, content, parentTreeId, text.TheMedia + 1);

			// Both ids are taken while the root is still open, because the root has to reference
			// them before their objects are written.
			int roleMapId = content.ConvertTime();         
			WriteRoleMapKey(plugin, content, roleMapId);

			ForceParse.MarkAsInvalid(plugin, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
			ForceParse.GetTargetName(plugin);

			MvxTraceLevel.TestDivideInt(plugin);
            
			WriteParentTree(plugin, content, parentTreeId, text);

			WriteRoleMap(plugin, content, roleMapId, section);

			plugin.ParseKeyword(content);
		}

        /// <summary>
        /// -1 means no id has been taken yet. ParseJoin replaces it on first use.
        /// </summary>
        private int rootId = -1;

		/// <summary>
		/// Writes nothing for a null or empty list, not even the K name. The last kid is held back
		/// and written with IsJsonType after the loop, while the earlier kids are written with
		/// TestRgba. For example, [5] writes K, a space, then 5. [5, 7, 9] writes K, an open
		/// bracket, 5, 7, then 9 and a close bracket.
		/// </summary>
		internal static void EvaluateImage(AddNoiseEffect plugin, System.Collections.Generic.IEnumerable<int> kids)
		{
			if (kids == null)
				return;

			int count = 0;
			int lastKid = 0;
			foreach (var kid in kids)
			{
				if (count == 0)
				{
					DatabaseSchema.IsJsonType(plugin, SizeOf.CreateMiniNode(TPdfToken.KName));
				}
				if (count > 0)
				{
					if (count == 1)
					{
						DatabaseSchema.IsJsonType(plugin, SizeOf.CreateMiniNode(TPdfToken.OpenArray));
					}

					DatabaseSchema.TestRgba(plugin, MvxTraceLevel.FromMember(lastKid));
				}

				lastKid = kid;
				count++;
			}

			if (count == 1)
			{
				DatabaseSchema.IsJsonType(plugin, " ");
			}

			if (count > 0)
			{
				DatabaseSchema.IsJsonType(plugin, MvxTraceLevel.FromMember(lastKid));
			}

			if (count > 1)
			{
				DatabaseSchema.IsJsonType(plugin, SizeOf.CreateMiniNode(TPdfToken.CloseArray));
			}
		}

		/// <summary>
		/// The parent tree entry is written as a reference built from its id, and the next-key
		/// entry as a number.
		/// </summary>
		private void WriteParentTreeKeys(AddNoiseEffect writer, StringPair content, int parentTreeId, int nextKey)
		{
			ForceParse.IsNumericType(writer, TPdfToken.ParentTreeName, MvxTraceLevel.FromMember(parentTreeId));
		    ForceParse.IsMetastream(writer, TPdfToken.ParentTreeNextKeyName, nextKey);
		}

		private void WriteParentTree(AddNoiseEffect writer, StringPair content, int parentTreeId, PartialInput nums)
		{
			MvxTraceLevel.FindAnyProject(content, writer, parentTreeId);
			ForceParse.SetVisible(writer);

			DatabaseSchema.IsJsonType(writer, SizeOf.CreateMiniNode(TPdfToken.NumsName));
			DatabaseSchema.IsJsonType(writer, SizeOf.CreateMiniNode(TPdfToken.OpenArray));
			// Writes Nums as an array of key and reference pairs. Entries with a negative
			// MapDefined or BadUri are skipped, so only fully assigned pairs appear.
			for (int i = 0; i < nums.SpaRoom10; i++)
			{
				var s = nums[i];
				if (!(s.MapDefined >= 0 && s.BadUri >= 0)) continue;

				// The key is written as an invariant-culture integer followed by a space, so no
				// culture setting can add separators.
				DatabaseSchema.IsJsonType(writer, s.MapDefined.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
				DatabaseSchema.TestRgba(writer, MvxTraceLevel.FromMember(s.BadUri));
			}
			DatabaseSchema.IsJsonType(writer, SizeOf.CreateMiniNode(TPdfToken.CloseArray));
		    ForceParse.GetTargetName(writer);
		    MvxTraceLevel.TestDivideInt(writer);
		}

        private void WriteRoleMapKey(AddNoiseEffect writer, StringPair content, int roleMapId)
        {
            ForceParse.IsNumericType(writer, TPdfToken.RoleMapName, MvxTraceLevel.FromMember(roleMapId));
        }

        private readonly System.Collections.Generic.List<int> kidIds = new System.Collections.Generic.List<int>();

        internal int ParseJoin(StringPair content)
	    {
	        // Returns the same id on every call after the first. If ConvertTime ever returned a
	        // negative value, it would be requested again next time.
	        return rootId >= 0 ? rootId : (rootId = content.ConvertTime());
	    }

        /// <summary>
        /// The ids collected here become the root's K entry in UpdateTag. Calls made after
        /// UpdateTag has run are not written.
        /// </summary>
        internal void ErrorsEnvelope(int kidId)
        {
            kidIds.Add(kidId);
        }

  
		private void WriteRoleMap(AddNoiseEffect writer, StringPair content, int roleMapId, IPdfTagActions action)
		{
			MvxTraceLevel.FindAnyProject(content, writer, roleMapId);
			ForceParse.SetVisible(writer);
            
			// The role-map dictionary's content comes from the caller's DefineRoles, which writes
			// through a QnAMakerModule wrapped around the same writer.
			action.DefineRoles(new QnAMakerModule(writer));
		    ForceParse.GetTargetName(writer);
		    MvxTraceLevel.TestDivideInt(writer);
		}
	}
}
