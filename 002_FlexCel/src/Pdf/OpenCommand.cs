/*
 * Keeps a registry of attachments keyed by bare file name. Registering a path whose file name
 * already exists replaces the earlier entry. GetAssemblies turns the names into sorted, encoded
 * entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FlexCel.Pdf
{
	internal class OpenCommand
	{
		#region FileNameSort

		private readonly Dictionary<string, LineManager> orderedFiles = new Dictionary<string, LineManager>();
		/// <summary>
		/// Each name is encoded as UTF-16 big-endian with a leading U+FEFF. Sorting with
		/// Authenticator means the result order does not depend on dictionary enumeration order.
		/// </summary>
		internal SkillRouter[] GetAssemblies()
		{
			SkillRouter[] result = new SkillRouter[this.Cached];

			int i = 0;
			foreach (string fileName in this.orderedFiles.Keys)
			{
				result[i] = new SkillRouter(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + fileName), fileName);
				i ++;
			}

			Array.Sort(result, new Authenticator());
			return result;
		}

		public int Cached
		{
			get
			{
				return this.orderedFiles.Count;
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for a name that was never registered or was removed by
		/// FindName.
		/// </summary>
		public LineManager this[string fileName]
		{
			get
			{
				return this.orderedFiles[fileName];
			}
		}

		internal void RenderChildren(string path, string subId, string relationship, DateTime creationDate, TPdfAttachmentKind kind, TPdfAttachmentDataProviderDelegate resultMethod)
		{
			this.orderedFiles[Path.GetFileName(path)] = new LineManager(subId, relationship, creationDate, kind, resultMethod);
		}

		internal void FindName()
		{
			this.orderedFiles.Clear();			
		}
	
		#endregion
	}
}
