using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace FlexCel.Pdf
{
	///<summary>
	///Represents a list of attachments in a pdf file.
	///</summary>
	internal class OrderTotal
	{
		#region Variables
		private Dictionary<string, ChromeManager> ReadOnlyS = new Dictionary<string, ChromeManager>();
		#endregion
		/// <summary>
		/// Names are encoded as UTF-16 big endian with a byte order mark, the PDF text string form,
		/// then sorted, since a PDF name tree needs its keys in order.
		/// </summary>
		internal Utilities[] ReloadState()
		{
			Utilities[] Result = new Utilities[IsEditing];
			int Count = 0;
			foreach (string Name in ReadOnlyS.Keys)
			{
				Result[Count] = new Utilities(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + Name), Name);
				Count++;
			}
			Array.Sort(Result, new UsingNamespace());
			return Result;
		}

		///<summary>
		///Returns the number of attachments stored in this collection.
		///</summary>
		public int IsEditing
		{
			get { return ReadOnlyS.Count; }
		}

		///<summary>
		///Gets the attachment with a given name.
		///</summary>
		///<param name="TypeAttr">File name of the attachment.</param>
		///<returns>A <see cref="ChromeManager"/> structure with the attachment information.</returns>
		///<exception cref="KeyNotFoundException">The name is not found in the attachments list.</exception>
		///<seealso cref="IsEditing"/>
		public ChromeManager this[string TypeAttr]
		{
			get { return ReadOnlyS[TypeAttr]; }
		}

		///<summary>
		///Adds an attachment that lives in a file.
		///</summary>
		///<param name="TabStrip">File path. Only the file name is used as key.</param>
		///<param name="PopReceipt">Reference for the file.</param>
		///<param name="Geometries">Human readable text.</param>
		///<param name="IsCancel">Modification date.</param>
		///<param name="TypeLoadHelper">Method that returns the data of the attachment.</param>
		///<param name="AllocSize">Type of the attachment.</param>
		internal void GetRouteData(string TabStrip, string PopReceipt, string Geometries, DateTime IsCancel, TPdfAttachmentKind AllocSize, TPdfAttachmentDataProviderDelegate TypeLoadHelper)
		{
			// Keys are file names only, so two paths with the same file name replace each other;
			// the later one wins.
			ReadOnlyS[Path.GetFileName(TabStrip)] = new ChromeManager(PopReceipt, Geometries, IsCancel, AllocSize, TypeLoadHelper);
		}

		///<summary>
		///Removes all attachments in the collection
		///</summary>
		internal void MatchReference()
		{
			ReadOnlyS.Clear();
		}
	}
}
