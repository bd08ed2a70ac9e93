/*
 * Writes a tagged PDF's structure tree root with its kids, parent tree and role map, plus the BDC
 * and EMC operators that bracket marked content. Ids for the parent tree and role map are reserved
 * from the cross-reference table before the root refers to them. Those objects are written after
 * the root is closed. ConversionAux holds the root's id and the kid ids across calls until
 * RecordEvents writes them out.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ConversionAux
	{
		/// <summary>
		/// -1 means no id is reserved yet. GetStructParentsStart fills it on first use, and that id
		/// then serves as the root object's id.
		/// </summary>
		private int structParentsStart = -1;
		private List<int> structKidsLocs = new List<int>();

		public ConversionAux()
		{
		}

		/// <summary>
		/// The root object opened with the reserved id gets its /K, /ParentTree,
		/// /ParentTreeNextKey, /RoleMap and /Type entries, and it is closed before the parent tree
		/// and role map objects follow.
		/// </summary>
		public void RecordEvents(TraceTarget pdf, StringsFixture xRef, Logging parentTree, IPdfTagActions tagActions)
		{
			pdf.CompareTo(xRef);

			GetStructParentsStart(xRef);

			KeyMapping.OnCodeChanged(xRef, pdf, structParentsStart);
			TypeNameList.AnalyzeLambda(pdf);

			FlushAll(pdf, structKidsLocs);

			int parentTreeId = xRef.TestQtz259();
			WriteParentTreeEntry(pdf, xRef, parentTreeId, parentTree.InnerBehavior + 1);

			int roleMapId = xRef.TestQtz259();
			WriteRoleMapEntry(pdf, xRef, roleMapId);

			TypeNameList.RemoveMapFor(pdf, TPdfToken.TypeName, TPdfToken.StructTreeRootName);

			TypeNameList.AddType(pdf);
			KeyMapping.GetDialogUrl(pdf);

			WriteParentTree(pdf, xRef, parentTreeId, parentTree);
			WriteRoleMap(pdf, xRef, roleMapId, tagActions);

			pdf.GoBack(xRef);
		}

		private void WriteParentTreeEntry(TraceTarget pdf, StringsFixture xRef, int parentTreeId, int nextKey)
		{
			TypeNameList.HandleInvite(pdf, TPdfToken.ParentTreeName, KeyMapping.LookupAll(parentTreeId));
			TypeNameList.ToTypeSystem(pdf, TPdfToken.ParentTreeNextKeyName, nextKey);
		}

		/// <summary>
		/// Each kid is written one step late so the method knows whether an array is needed. No
		/// kids writes nothing, a single kid 5 writes /K and a reference to 5, and kids 5 and 7
		/// write /K [ ref5 ref7 ].
		/// </summary>
		internal static void FlushAll(TraceTarget pdf, IEnumerable<int> kids)
		{
			if (kids == null) return;

			int structKids = 0;
			int structKidsItem = 0;
			foreach (int structKidsItemSection in kids)
			{
				if (structKids == 0) BaseObject.VariadicArgs3d(pdf, FnMode.IsModule(TPdfToken.KName));
				if (structKids > 0)
				{
					if (structKids == 1) BaseObject.VariadicArgs3d(pdf, FnMode.IsModule(TPdfToken.OpenArray));
					BaseObject.InfoFormat(pdf, KeyMapping.LookupAll(structKidsItem));
				}
				structKidsItem = structKidsItemSection;
				structKids++;
			}
			if (structKids == 1) BaseObject.VariadicArgs3d(pdf, " ");
			if (structKids > 0) BaseObject.VariadicArgs3d(pdf, KeyMapping.LookupAll(structKidsItem));
			if (structKids > 1) BaseObject.VariadicArgs3d(pdf, FnMode.IsModule(TPdfToken.CloseArray));
		}

		private void WriteParentTree(TraceTarget pdf, StringsFixture xRef, int parentTreeId, Logging parentTree)
		{
			KeyMapping.OnCodeChanged(xRef, pdf, parentTreeId);
			TypeNameList.AnalyzeLambda(pdf);

			BaseObject.VariadicArgs3d(pdf, FnMode.IsModule(TPdfToken.NumsName));
			BaseObject.VariadicArgs3d(pdf, FnMode.IsModule(TPdfToken.OpenArray));

			// Entries with a negative key or target are skipped. Keys are formatted with the
			// invariant culture so they stay plain digits.
			for (int i = 0; i < parentTree.CompletedTask; i++)
			{
				FieldAccessor entry = parentTree[i];
				if (entry.EntityNotFound >= 0 && entry.ConferenceDao >= 0)
				{
					BaseObject.VariadicArgs3d(pdf, entry.EntityNotFound.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
					BaseObject.InfoFormat(pdf, KeyMapping.LookupAll(entry.ConferenceDao));
				}
			}

			BaseObject.VariadicArgs3d(pdf, FnMode.IsModule(TPdfToken.CloseArray));

			TypeNameList.AddType(pdf);
			KeyMapping.GetDialogUrl(pdf);
		}

		private void WriteRoleMapEntry(TraceTarget pdf, StringsFixture xRef, int roleMapId)
		{
			TypeNameList.HandleInvite(pdf, TPdfToken.RoleMapName, KeyMapping.LookupAll(roleMapId));
		}

		private void WriteRoleMap(TraceTarget pdf, StringsFixture xRef, int roleMapId, IPdfTagActions tagActions)
		{
			KeyMapping.OnCodeChanged(xRef, pdf, roleMapId);
			TypeNameList.AnalyzeLambda(pdf);
			tagActions.DefineRoles(new ReadOperation(pdf));
			TypeNameList.AddType(pdf);
			KeyMapping.GetDialogUrl(pdf);
		}

		internal int GetStructParentsStart(StringsFixture xRef)
		{
			if (structParentsStart < 0) structParentsStart = xRef.TestQtz259();
			return structParentsStart;
		}

		internal void AddStructKid(int kid)
		{
			structKidsLocs.Add(kid);
		}
	}

	internal static class ErrorMsgProc
	{
		/// <summary>
		/// Writes a BDC marked-content start; the property dictionary is always written, empty when
		/// there is no MCID and no extra properties, and a negative mcid means none.
		/// </summary>
		internal static void PreOrder(TraceTarget pdf, string tagName, int mcid, string properties)
		{
			//"/Name MCID 123 other BDC
			BaseObject.VariadicArgs3d(pdf, "/" + tagName);
			TypeNameList.AnalyzeLambda(pdf);
			if (mcid >= 0)
			{
				BaseObject.VariadicArgs3d(pdf, FnMode.IsModule(TPdfToken.MCIDName));
				BaseObject.VariadicArgs3d(pdf, " ");
				BaseObject.VariadicArgs3d(pdf, mcid.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			if (!string.IsNullOrEmpty(properties)) BaseObject.VariadicArgs3d(pdf, properties);
			TypeNameList.AddType(pdf);

			BaseObject.InfoFormat(pdf, FnMode.IsModule(TPdfToken.CommandBDC));
		}

		/// <summary>
		/// Closes the marked-content sequence begun by PreOrder; each PreOrder call needs one
		/// matching call here.
		/// </summary>
		internal static void SwapSides(TraceTarget pdf)
		{
			BaseObject.InfoFormat(pdf, FnMode.IsModule(TPdfToken.CommandEMC));
		}
	}

	/// <summary>
	/// Passed to tagActions.DefineRoles while the role map dictionary is open. Each AddRole call
	/// writes one /role /standardRole pair into it.
	/// </summary>
	internal class ReadOperation: IPdfRoleTag
	{
		private TraceTarget pdf;

		public ReadOperation(TraceTarget pdf)
		{
			this.pdf = pdf;
		}

		public void AddRole(string role, string standardRole)
		{
			BaseObject.InfoFormat(pdf,  "/" + role + "/" + standardRole);
		}
	}
}
