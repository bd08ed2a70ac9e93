/*
 * Writes the structure tree root of a tagged PDF and two child objects, reserving their object
 * numbers from a LayerActions table. WithAnnotation opens the root object, whose number ReadAcl
 * reserves only once so other code can refer to it earlier. The root gets /K from the ids
 * collected by ShouldHave, a /ParentTree reference with /ParentTreeNextKey, a /RoleMap reference
 * and /Type. Only after the root is closed are the parent tree object and the role map object
 * written, each under its reserved number.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class KeyMapping
	{
		public void WithAnnotation(AbstractParser writer, LayerActions xRefR, UInt32Enum css, IPdfTagActions lowerTags)
		{
			writer.GenerateKind(xRefR);
			ReadAcl(xRefR);
			Refund.EndBreakLease(xRefR, writer, NoEdit);
			NamingStyle.GetPort(writer);

			List<int> structParents = Faulted;
			AsMapKeys(writer, structParents);

			int structParentsRef = xRefR.JValueEquals();
			// The next key is one past css.VirtualSize.
			StructParents(writer, xRefR, structParentsRef, css.VirtualSize + 1);

			int parentTree = xRefR.JValueEquals();
			StructTreeRoot(writer, xRefR, parentTree);

			NamingStyle.GetBlobStorage(writer, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
			NamingStyle.AddParameter(writer);
			Refund.SpeedTest(writer);

			// The child objects are emitted only after the root object is closed, because indirect
			// objects cannot nest.
			ParentTree(writer, xRefR, structParentsRef, css);
			LoadUnloadProject(writer, xRefR, parentTree, lowerTags);
			writer.SetupBase(xRefR);

		}

		internal static void AsMapKeys(AbstractParser writer, IEnumerable<int>lowerMcid)
		{
			if (lowerMcid == null) return;

			// Writes nothing for null or empty input. One id gives /K and a single reference; two
			// or more give a bracketed array. Each reference is written one item late so the
			// opening bracket can be decided first: for 3, 4, 5 the loop emits /K, [, 3 and 4, and
			// 5 and ] follow after the loop.
			int numRead = 0;
			int last = 0;
			foreach (int i in lowerMcid)
			{
				if (numRead == 0)
					ChaserCaughtUp.CreateKeyInput(writer, CommandBinder.GetAccessToken(TPdfToken.KName));
				if (numRead > 0)
				{
					if (numRead == 1) ChaserCaughtUp.CreateKeyInput(writer, CommandBinder.GetAccessToken(TPdfToken.OpenArray));
					ChaserCaughtUp.EmitDispose(writer, Refund.Selector(last));
				}

				last = i;
				numRead++;
			}

			if (numRead == 1) ChaserCaughtUp.CreateKeyInput(writer, " ");
			if (numRead > 0) ChaserCaughtUp.CreateKeyInput(writer, Refund.Selector(last));
			if (numRead > 1) ChaserCaughtUp.CreateKeyInput(writer, CommandBinder.GetAccessToken(TPdfToken.CloseArray));
		}

		private void StructParents(AbstractParser writer, LayerActions xRefR, int structParentsRef, int newStructParents)
		{
			NamingStyle.WriteName(writer, TPdfToken.ParentTreeName, Refund.Selector(structParentsRef));
			NamingStyle.CreateTypeface(writer, TPdfToken.ParentTreeNextKeyName, newStructParents);

		}

		private void ParentTree(AbstractParser writer, LayerActions xRefR, int structParentsRef, UInt32Enum css)
		{
			Refund.EndBreakLease(xRefR, writer, structParentsRef);
			NamingStyle.GetPort(writer);
			ChaserCaughtUp.CreateKeyInput(writer, CommandBinder.GetAccessToken(TPdfToken.NumsName));
			ChaserCaughtUp.CreateKeyInput(writer, CommandBinder.GetAccessToken(TPdfToken.OpenArray));

			for (int i = 0; i < css.CanAccept; i++)
			{
				WhereChildA pa = css[i];
				// Pairs with a negative key or a negative object number are skipped; the rest go
				// out as a key followed by a reference, in css index order.
				if (pa.Handler1Mock < 0 || pa.SimpleHTML200 < 0)
					continue;

				ChaserCaughtUp.CreateKeyInput(writer, pa.Handler1Mock.ToString(CultureInfo.InvariantCulture) + " ");
				ChaserCaughtUp.EmitDispose(writer, Refund.Selector(pa.SimpleHTML200));

			}

			ChaserCaughtUp.CreateKeyInput(writer, CommandBinder.GetAccessToken(TPdfToken.CloseArray));
			NamingStyle.AddParameter(writer);
			Refund.SpeedTest(writer);
		}

		private void StructTreeRoot(AbstractParser writer, LayerActions xRefR, int newParentTreeObj)
		{
			NamingStyle.WriteName(writer, TPdfToken.RoleMapName, Refund.Selector(newParentTreeObj));
		}



		private void LoadUnloadProject(AbstractParser writer, LayerActions xRefR, int parentTree, IPdfTagActions roles)
		{
			Refund.EndBreakLease(xRefR, writer, parentTree);
			NamingStyle.GetPort(writer);
			// Each role pair supplied by roles is written as a name pair inside this dictionary.
			roles.DefineRoles(new MvxFileStore(writer));
			NamingStyle.AddParameter(writer);
			Refund.SpeedTest(writer);
		}

		/// <summary>
		/// -1 means not yet reserved.
		/// </summary>
		private int NoEdit = - 1;
		internal int ReadAcl(LayerActions xRefR)
		{
			// Reserves only on the first call; later calls return the same number, even when given
			// a different xRefR.
			if (NoEdit < 0)
				NoEdit = xRefR.JValueEquals();

			return NoEdit;
		}

		private readonly List<int> Faulted = new List<int>();
		internal void ShouldHave(int id)
		{
			// Ids are kept in order, including duplicates, and become the /K entry.
			Faulted.Add(id);
		}
	}
}
