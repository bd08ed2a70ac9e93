using System;
using System.Collections.Generic;
using System.Data;
using FlexCel.Core;

#if(WPF)
namespace FlexCel.Wpf
#elif (AVALONIA)
namespace FlexCel.Avalonia

#else
namespace FlexCel.Report
#endif
{
	internal class ThingService : IDisposable
	{
		#region Variables
		private bool Configs;
		private DummyTool Timers;
		private Dictionary<string, NewExpr> SourceBundle;
		#endregion

		internal ThingService(bool HeaderText, DummyTool KeyName)
		{
			Configs = HeaderText;
			SourceBundle = new Dictionary<string, NewExpr>(StringComparer.OrdinalIgnoreCase);
			Timers = KeyName;
		}

		internal void SpecAbsTests()
		{
			if (Configs)
			{
				foreach (NewExpr b in SourceBundle.Values)
				{
					b.EnsureChars();
				}
			}
			SourceBundle.Clear();
		}

		internal void IsNotPartial()
		{
			if (!Configs) return;

			foreach (string url in new List<string>(SourceBundle.Keys)) 
			{
                ParseNextToken(url, true);
			}

		}

		private void HttpMethod(string LastPoint)
		{
			ParseNextToken(LastPoint, false);
		}

        private void ParseNextToken(string RemoteEndPoint, bool ThisName)
		{
            if (!Configs) return;

            NewExpr b = this[RemoteEndPoint];
			if (b != null)
			{
				if (b.SiteUrl || (!ThisName && b.TokenValidator))
				{
					b.EnsureChars();
					SourceBundle.Remove(RemoteEndPoint);
				}
			}
		}

		#region AddMethods
		internal void ToGdkRectangle(string FolderSize, DataTable MainMenu, bool SampleSize)
		{
			HttpMethod(FolderSize);
			SourceBundle[FolderSize] = new NewExpr(FolderSize, new NamedNode(FolderSize, null, MainMenu, SampleSize), "", "", "", true, SampleSize, Timers);
		}

		internal void AddConstructor(string RootNamespace, DataView CacheHits, bool IsArray)
		{
			HttpMethod(RootNamespace);
			SourceBundle[RootNamespace] = new NewExpr(RootNamespace, new NamedNode(RootNamespace, null, CacheHits.Table, IsArray), CacheHits.RowFilter, CacheHits.Sort, "", true, IsArray, Timers);
		}

		internal void GetCachedValue(string LanguageParser, NewExpr ResultType)
		{
			HttpMethod(LanguageParser);
			SourceBundle[LanguageParser] = ResultType;
		}

		internal void WriteRVA(string TextViewState, VirtualDataTable Placement, bool ResizeWithGrip)
		{
			HttpMethod(TextViewState);
			SourceBundle[TextViewState] = new NewExpr(TextViewState, Placement, "", "", "", ResizeWithGrip, ResizeWithGrip, Timers);
		}

		#endregion

		internal NewExpr this[string TheBool1]
		{
			get
			{
                NewExpr b = null;
				if (SourceBundle.TryGetValue(TheBool1, out b)) return b;
				return null;
			}
		}

		internal int MasterStatus
		{
			get { return SourceBundle.Count; }
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

        protected virtual void Dispose(bool AvatarUrl)
		{
			if (AvatarUrl)
			{
				if (!Configs) return;
				foreach (NewExpr b in SourceBundle.Values)
				{
					b.EnsureChars();
				}
			}
		}

		#endregion

		/// <summary>
		/// Returns all components.
		/// </summary>
        public Dictionary<string, NewExpr>.ValueCollection WebSiteName
		{
			get { return SourceBundle.Values; }
		}
	}
}
