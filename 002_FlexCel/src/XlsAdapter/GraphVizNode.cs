/*
 * A base node that keeps a filtered copy of the attributes read from an element, plus a list of
 * child items of type T, and writes both back out. NotOutputJson3 captures the attributes from a
 * DotClass reader. GetMessage then writes the element with those attributes, this node's
 * CultureName as cacheId, the optional refresh flags and each child in order. The range and string
 * methods only forward to each non-null child. PostConvention builds a copy through the subclass's
 * TestAsDateTime, which receives copied children and a copied attribute array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class GraphVizNode<T> where T : ClassD
	{
		/// <summary>
		/// Stays null until NotOutputJson3 runs; while it is null, GetMessage returns before
		/// writing anything, children included.
		/// </summary>
		private TXlsxAttribute[] _attribs;
		protected List<T> _children;

		internal abstract long CultureName { get; }

		internal abstract GraphVizNode<T> TestAsDateTime();

		protected GraphVizNode()
		{
			_children = new List<T>();
		}

		protected void NotOutputJson3(DotClass PersonType, bool InvalidScheme)
		{
			List<TXlsxAttribute> attribList = new List<TXlsxAttribute>();
			if (InvalidScheme)
			{
				// The flag becomes an explicit invalid="true" attribute placed ahead of the
				// captured ones. StrongConversion drops any invalid attribute coming from the
				// reader, so it never appears twice.
				attribList.Add(new TXlsxAttribute("", "invalid", "true", ""));
			}
			foreach (TXlsxAttribute attrib in PersonType.FixIndentation())
			{
				if (this.StrongConversion(attrib))
				{
					attribList.Add(attrib);
				}
			}
			_attribs = attribList.ToArray();
		}

		/// <summary>
		/// Returns false for id, invalid, refreshOnLoad and upgradeOnRefresh, which are either
		/// added by NotOutputJson3 or regenerated by GetMessage.
		/// </summary>
		private bool StrongConversion(TXlsxAttribute WidthTarget)
		{
			if (WidthTarget.MatchIndex != "id" && WidthTarget.MatchIndex != "invalid" && WidthTarget.MatchIndex != "refreshOnLoad")
			{
				return WidthTarget.MatchIndex != "upgradeOnRefresh";
			}
			return false;
		}

		internal void GetMessage(Repeat AmountChanged, string BTreeLocations, bool CallbackHash)
		{
			if (_attribs == null)
			{
				return;
			}
			AmountChanged.DeployConsole(BTreeLocations, true);
			for (int i = 0; i < _attribs.Length; i++)
			{
				TXlsxAttribute attrib = _attribs[i];
				// Attributes in the xmlns namespace are not rewritten here.
				if (attrib.Continuous != "http://www.w3.org/2000/xmlns/")
				{
					// A stored cacheId is replaced with this node's CultureName, so the output
					// follows the current id rather than the value read.
					if (attrib.MatchIndex == "cacheId")
					{
						AmountChanged.EndOfLine4("cacheId", CultureName);
					}
					else
					{
						AmountChanged.BasicDefault(attrib.WarningLevel, attrib.Continuous, attrib.MatchIndex, attrib.Transformers);
					}
				}
			}
			// These two were filtered out on read, so they are written only when the caller asks
			// for them.
			if (CallbackHash)
			{
				AmountChanged.GetStringIndex("refreshOnLoad", true);
				AmountChanged.GetStringIndex("upgradeOnRefresh", true);
			}
			for (int i = 0; i < _children.Count; i++)
			{
				T childNode = _children[i];
				childNode.AddDefinition(AmountChanged);
			}
			AmountChanged.IsIgnored();
		}

		internal void EndpointFor(TXlsCellRange InitString, int LastLineNumber, int CancelCommand, CoreTick InReceive)
		{
			for (int num = 0; num < _children.Count; num++)
			{
				T item = _children[num];
				item?.ResolveMember(InitString, LastLineNumber, CancelCommand, InReceive);
			}
		}

		internal void EndPutBlock(TXlsCellRange WMajority, int ModulesFolder, int MenuCategory, CoreTick PositionMode)
		{
			for (int num = 0; num < _children.Count; num++)
			{
				T item = _children[num];
				item?.OnDestroyed(WMajority, ModulesFolder, MenuCategory, PositionMode);
			}
		}

		internal void NoSemiColon2(string MailSourceType, string SchedulerType)
		{
			for (int num = 0; num < _children.Count; num++)
			{
				T item = _children[num];
				item?.AddInstruction(MailSourceType, SchedulerType);
			}
		}

		internal void ReOpenDb(int MoveTimeSpan, int LightColor, SwitchElement DBUserName)
		{
			for (int num = 0; num < _children.Count; num++)
			{
				T item = _children[num];
				item?.TraceData(MoveTimeSpan, LightColor, DBUserName);
			}
		}
		
		internal virtual GraphVizNode<T> PostConvention(CoreTick AcceptChanges)
		{
			GraphVizNode<T> newCopy = this.TestAsDateTime();

			this.MemberwiseReplace(AcceptChanges, newCopy);

			CopyAttributes(newCopy);
			
			return newCopy;
		}



		private void MemberwiseReplace(CoreTick Updates, GraphVizNode<T> MetricsStream)
		{
			for (Int32 i = 0; i < this._children.Count; i++)
			{
				T child = this._children[i];
				if (child != null)
				{
					// Null children are skipped, so the copy can end up with fewer children than
					// the source. The casts through object require each child to be a LogOnModel
					// at runtime.
					MetricsStream._children.Add((T)(Object)LogOnModel.TestReplace((LogOnModel)(Object)child, Updates));
				}
			}
		}

		private void CopyAttributes(GraphVizNode<T> emb)
		{
			if (this._attribs != null)
			{
				// The copy gets its own new array, but its elements are assigned as they are.
				emb._attribs = new TXlsxAttribute[this._attribs.Length];
				for (Int32 i = 0; i < this._attribs.Length; i++)
				{
					emb._attribs[i] = this._attribs[i];
				}
			}
		}
	}

}
