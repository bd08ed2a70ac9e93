/*
 * Keeps the annotations attached to one page and writes them out. InsertItem asks each annotation
 * for the number returned by ReadOffQueue and builds the page's annotation array text, and Sample
 * then writes each annotation. InsertItem has to run first: MethodInput, for example, sets a
 * number in ReadOffQueue that its own writer needs later.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.Text;

namespace FlexCel.Pdf
{
	internal class BindingType
	{
		private readonly List<TagController> CommitId;

		internal BindingType()
		{
			CommitId=new List<TagController>();
			
		}

		private int KeyNonceStore
		{
			get
			{
				return CommitId.Count;
			}
		}

		/// <summary>
		/// True whenever the page has annotations of its own, so InsertItem and Sample always run
		/// for such a page; with none, the HtmlOptions decide.
		/// </summary>
		internal bool AskUser(HtmlOptions Variadic, int RawDocuments, int Layers)
		{
			if (KeyNonceStore>0) return true; 
			return Variadic.SqlDecl(RawDocuments, Layers);
		}

		internal string InsertItem(ResolveFlags TextConvert, SetChannel IsInitialized, HtmlOptions IsExtension, int Succeed, int ExtraParam)
		{
			StringBuilder Info=new StringBuilder();
			
			int Ks=KeyNonceStore;
			for (int i=0; i<Ks; i++)
			{
				TagController Ann=CommitId[i];
				int AuxWrit=Ann.ReadOffQueue(IsInitialized);

				if (i>0) Info.Append(" "); 
				Info.Append(BytesFormatter.CreateHasher(AuxWrit));
			}

			string HasOptional=IsExtension.Handles(TextConvert, IsInitialized, Succeed, ExtraParam);
			if (HasOptional.Length>0)
			{
				Info.Append(" ");
				Info.Append(HasOptional);
			}

			// With nothing to list, an empty string is returned so the caller can leave the entry
			// out.
			if (Info.Length==0) return ""; 
			return ObjectPool.TryRemoveRule(TPdfToken.OpenArray) + Info.ToString() + ObjectPool.TryRemoveRule(TPdfToken.CloseArray);
		}

		internal void Sample(ResolveFlags RemoveMethod, SetChannel RequestGender, FilteringRule Algorithm)
		{
			int Ks=KeyNonceStore;
			for (int i=0; i<Ks; i++)
			{
				TagController Ann=CommitId[i];
				Ann.MiDarkRed(RemoveMethod, RequestGender, Algorithm);
			}
		}

		internal void PointIsVertex(TagController PageLocation)
		{
			CommitId.Add(PageLocation);
		}

	}
}
