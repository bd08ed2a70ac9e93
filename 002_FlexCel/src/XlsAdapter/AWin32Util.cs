using System;
using System.Collections.Generic;
#if (MONOANDROID || MONOMAC || MONOIOS || XAMMAC || MONOTOUCH)
using PointD=FlexCel.Core.TPointF;
using SizeD=FlexCel.Core.TSizeF;
using RectangleD=FlexCel.Core.TRectangleF;
#else
using PointD=System.Drawing.PointF;
using SizeD=System.Drawing.SizeF;
using RectangleD = System.Drawing.RectangleF;
#endif
using System.Text;

namespace FlexCel.XlsAdapter
{
	#region RoutingState
	/// <summary>
	/// Represents a list of QuartzServer items. It's not synchronized.
	/// </summary>
	/// <typeparam name="K">Any class derived from NewExpr</typeparam>
	/// <typeparam name="T">Any class derived from QuartzServer that will be stored in the list.</typeparam>
	internal class RoutingState<K, T> where K : NewExpr where T : QuartzServer<K>
	{
		readonly List<T> Items;
		internal RoutingState()
		{
			Items = new List<T>();
		}

		internal List<T> Permutations
		{
			get {return Items;}
		}

        internal void MapWithRemap4(FlexCel.Core.TXlsCellRange range, int nRestrictionToChange, int nIndentLevel, ClientMap addInsFolder)
		{
            for (int i = 0; i < this.Permutations.Count; i++)
			{
				T tmrt = this.Permutations[i];
				if (tmrt != null) tmrt.GetLanguage(range, nRestrictionToChange, nIndentLevel, addInsFolder);
			}
		}

        internal void IsValidUrl(FlexCel.Core.TXlsCellRange range, int nType, int nSubType, ClientMap addInsFolder)
		{
            for (int i = 0; i < this.Permutations.Count; i++)
			{
				T tmrt = this.Permutations[i];
				if (tmrt != null) tmrt.OnFinish(range, nType, nSubType, addInsFolder);
			}
		}

        internal void GetByNumber(string NodeType, string NodeKind)
        {
            for (int i = 0; i < this.Permutations.Count; i++)
            {
                T tmrt = this.Permutations[i];
                if (tmrt != null) tmrt.TestAndInNotIn(NodeType, NodeKind);
            }
        }

        internal virtual void InformToken(RoutingState<K, T> target, ClientMap addInsFolder)
		{
			for (int i = 0; i < this.Items.Count; i++)
			{
				target.Items.Add(Items[i] == null ? default(T) : (T)Items[i].GetMonitorInfo(addInsFolder));
			}
		}

        internal void InOrder(int index1, int index2, GeoJsonFeature feature)
        {
            for (int i = 0; i < this.Permutations.Count; i++)
            {
                T tmrt = this.Permutations[i];
                if (tmrt != null) tmrt.RegisterLocal(index1, index2, feature);
            }
        }
	}
	#endregion

	#region QuartzServer
	internal abstract class QuartzServer<T> where T : NewExpr
	{
		private ObjectCreator[] Attributes;
		protected List<T> Detail;
		
		internal abstract long IssuedUtc{get;}
		internal abstract QuartzServer<T> LoadComments();

		protected QuartzServer()
		{
			this.Detail = new List<T>();
		}

        protected void CreateField(MachineKey40 r, bool LeftMost)
		{
			List<ObjectCreator> a = new List<ObjectCreator>();
			if (LeftMost) a.Add(new ObjectCreator("", "invalid", "true", ""));
			foreach (ObjectCreator at in r.CheckNext())
			{
				if (at.Packer != "id" && at.Packer != "invalid" && at.Packer != "refreshOnLoad" && at.Packer != "upgradeOnRefresh")
				{
                    a.Add(at);
				}
			}

			Attributes = a.ToArray();
		}

        internal void TogglePause(DestDto saver, string s1, bool includeLayoutInfo)
		{
            if (Attributes == null) return;
            saver.LogGroup(s1, true);
			for (int i = 0; i < Attributes.Length; i++)
			{
                if (Attributes[i].TitleBar != "http://www.w3.org/2000/xmlns/")
				{
                    if (Attributes[i].Packer == "cacheId")
                    {
                        saver.Resolve("cacheId", IssuedUtc);
                    }
                    else
                    {
                        saver.GetBySubject(Attributes[i].EmptyRopeNode, Attributes[i].TitleBar, Attributes[i].Packer, Attributes[i].StatsLock);
                    }
				}
			}
            if (includeLayoutInfo)
			{
                saver.LongFromYaml("refreshOnLoad", true);
                saver.LongFromYaml("upgradeOnRefresh", true);
			}

			for (int i = 0; i < Detail.Count; i++)
			{
				Detail[i].ReduceBigInt(saver);
			}

            saver.SetMaxDistance();
		}

        internal void GetLanguage(FlexCel.Core.TXlsCellRange range, int nAssemblyVersion, int nLocation, ClientMap addInsFolder)
		{
            for (int i = 0; i < this.Detail.Count; i++)
			{
				T tmrt = this.Detail[i];
				if (tmrt != null) tmrt.ShowNodeTree(range, nAssemblyVersion, nLocation, addInsFolder);
			}
		}

        internal void OnFinish(FlexCel.Core.TXlsCellRange range, int nPathType, int nValueType, ClientMap addInsFolder)
		{
            for (int i = 0; i < this.Detail.Count; i++)
			{
				T tmrt = this.Detail[i];
				if (tmrt != null) tmrt.AcquireContext(range, nPathType, nValueType, addInsFolder);
			}
		}

        internal void TestAndInNotIn(string NodeType, string NodeKind)
        {
            for (int i = 0; i < this.Detail.Count; i++)
            {
                T tmrt = this.Detail[i];
                if (tmrt != null) tmrt.CheckCache(NodeType, NodeKind);
            }
        }

        internal void RegisterLocal(int index1, int index2, GeoJsonFeature feature)
        {
            for (int i = 0; i < this.Detail.Count; i++)
            {
                T tmrt = this.Detail[i];
                if (tmrt != null) tmrt.ReadTextWithId(index1, index2, feature);
            }
        }

        internal virtual QuartzServer<T> GetMonitorInfo(ClientMap addInsFolder)
		{
			QuartzServer<T> at = LoadComments();
			for (int i = 0; i < this.Detail.Count; i++)
			{
				T tmrt = this.Detail[i];
                if (tmrt != null) at.Detail.Add((T)StartReader.OnConnected((StartReader)tmrt, addInsFolder));
			}
			if (Attributes!=null)
			{
				at.Attributes = new ObjectCreator[Attributes.Length];
				for (int i = 0; i < Attributes.Length; i++)
				{
					at.Attributes[i] = Attributes[i];
				}
			}
			return at;

		}
	}
	#endregion

	#region ExplainRequest
	internal class ExplainRequest : EchoModel 
	{
		private readonly string SourceType;
		private readonly long ConnectionId;
		internal TriggerStream OtherEvents;
		internal JobFile Consolidation;
		internal TCodeNameRecord OwnSettings;

		public ExplainRequest(string sourceType, long fileID) :
			base(null)
		{
			this.SourceType = sourceType;
			this.ConnectionId = fileID;
		}

        internal override void ReduceBigInt(DestDto w)
		{
			w.WhenStopped("cacheSource");
			w.GetNestedTypes("type", SourceType);
			if (ConnectionId > 0) w.DoDecompile("connectionId", ConnectionId, 0L);
			if (OtherEvents != null) OtherEvents.AddBookmark(w);
			if (Consolidation != null) Consolidation.PopulateList(w);
			w.EvenHourDate(OwnSettings);
			w.TypeForward2();
		}

        internal override void ShowNodeTree(FlexCel.Core.TXlsCellRange range, int nKind, int nMemberType, ClientMap addInsFolder)
		{
			if (OtherEvents != null) OtherEvents.ReadAttribute(range, nKind, nMemberType, addInsFolder);
			if (Consolidation != null) Consolidation.GetLambda(range, nKind, nMemberType, addInsFolder);
		}

        internal override void AcquireContext(FlexCel.Core.TXlsCellRange range, int nPathType, int nRange, ClientMap addInsFolder)
		{
			if (OtherEvents != null) OtherEvents.MoveSelection(range, nPathType, nRange, addInsFolder);
			if (Consolidation != null) Consolidation.DoNotLog(range, nPathType, nRange, addInsFolder);
		}

        internal override void CheckCache(string s, string filename)
		{
            if (OtherEvents != null) OtherEvents.ResolveDialect(s, filename);
            if (Consolidation != null) Consolidation.GetNextFolding(s, filename);
		}

        internal override void ReadTextWithId(int index1, int index2, GeoJsonFeature feature)
        {
            if (OtherEvents != null) OtherEvents.AddToSelf(index1, index2, feature);
        }
	}

	internal class JobFile
	{
		private string Pages;
		private readonly List<SourceWithList> RangeSets;
		private bool AutoPage;

		public JobFile()
		{
			RangeSets = new List<SourceWithList>();
		}

        internal void PopulateList(DestDto w)
		{
            w.WhenStopped("consolidation");
            w.LongFromYaml("autoPage", AutoPage);
			if (!string.IsNullOrEmpty(Pages)) w.CreateFactory(Pages);
			if (RangeSets.Count > 0)
			{
                w.WhenStopped("rangeSets");
                w.AllowedRoles("count", RangeSets.Count);
				foreach (SourceWithList sl in RangeSets)
				{
					sl.GetInsideThing(w);
				}
				w.TypeForward2();
			}
			w.TypeForward2();
		}

        internal void HandleWShown(MachineKey40 reader)
		{
            AutoPage = reader.SetTimeout("autoPage", false);
            if (reader.CaretBlinkTime) { reader.GetFieldSig(); return; }
			string c = reader.OnPreviewKeyUp();
			if (reader.GetFieldSig()) 
				while (!reader.UniqueElements(c))
				{
					switch (reader.TestFalseTrue())
					{
                        case "pages":
							Pages = reader.DoubleValue();
							break;
                        case "rangeSets":
							this.HasKeys(reader);
							break;
						default:
							reader.DoubleValue();
							break;
					}
				}
		}

		private void HasKeys(MachineKey40 reader)
		{
			if (reader.CaretBlinkTime) { reader.GetFieldSig(); return; }
			string c = reader.OnPreviewKeyUp();
			if (reader.GetFieldSig()) 
				while (!reader.UniqueElements(c))
				{
					if (reader.TestFalseTrue() == "rangeSet")
					{
						RangeSets.Add(SourceWithList.NarrowTo(reader));
					}
					else
					{
						reader.DoubleValue();
					}
				}
		}

        internal void GetLambda(FlexCel.Core.TXlsCellRange range, int nPageType, int nAddInType, ClientMap addInsFolder)
		{
			foreach (SourceWithList s in RangeSets)
			{
				s.Substitute6(range, nPageType, nAddInType, addInsFolder);
			}
		}

        internal void DoNotLog(FlexCel.Core.TXlsCellRange range, int nKind, int nFlags, ClientMap addInsFolder)
		{
			foreach (SourceWithList s in RangeSets)
			{
				s.FromUrl(range, nKind, nFlags, addInsFolder);
			}
		}

        internal void GetNextFolding(string s, string filename)
		{
			foreach (SourceWithList s1 in RangeSets)
			{
				s1.Test1Key(s, filename);
			}
		}
	}
	#endregion

	#region BraceStyle
	internal sealed class BraceStyle : QuartzServer<RootDest>
	{
		private PragmaCmd Query;

		internal override QuartzServer<RootDest> LoadComments()
		{
			return new BraceStyle() {Query = this.Query};
		}

		internal PragmaCmd ExecutingQuery
		{
			get {return Query;}
		}

		internal override long IssuedUtc
		{
			get 
			{
				if (Query == null) return -1L;
                return Query.IssuedUtc;
            }
		}

        internal void PlusRegister2(MachineKey40 reader, HostSettings caches)
        {
            CreateField(reader, false);
            long l = reader.OnSizeChanged("cacheId", -1);
            if (l >= 0) this.Query = caches.GetIcon(l);

            if (reader.CaretBlinkTime) { reader.GetFieldSig(); return; }
            string c = reader.OnPreviewKeyUp();
            if (reader.GetFieldSig()) 
			while (!reader.UniqueElements(c))
			{
				switch (reader.TestFalseTrue())
				{
                    case "location":
						SetEnd(reader);
						break;
					default:
						this.Detail.Add(new RootDest(reader));
						break;
				}
			}
		}

		private void SetEnd(MachineKey40 reader)
		{
			this.Detail.Add((RootDest)RegexConverter.ImportTypes(reader));
		}
    }
	#endregion

	internal class RootDest : NewExpr
	{
		internal RootDest(MachineKey40 reader) : base(reader){}
	}

	#region XmlResponse
	internal class XmlResponse
	{
		public string CreatorMap;

		public XmlResponse(string value)
		{
			CreatorMap = value;
		}
	}
	#endregion

	#region AssemblyList
	internal abstract class AssemblyList
	{
        internal abstract NoopConsumer SetAlias(MachineKey40 reader, FlexCel.Core.ExcelFile xls);
    }
	#endregion

	#region Readers

	#region UserPromptKind
	internal class UserPromptKind : PropertyBase
	{
		internal string Text;
		internal FlexCel.Core.TRTFRun[] RTF;

		internal static UserPromptKind SetupInsert(MachineKey40 inr, FlexCel.Core.IFlexCelFontList fontList)
		{
			UserPromptKind rts = new UserPromptKind();
			rts.Text = string.Empty;
			string c = inr.OnPreviewKeyUp();
			if (inr.CaretBlinkTime) { inr.GetFieldSig(); rts.RTF = FlexCel.Core.NamingRule.EndRenewLease<FlexCel.Core.TRTFRun>(); return rts;}
			if (!inr.GetFieldSig()){rts.RTF = FlexCel.Core.NamingRule.EndRenewLease<FlexCel.Core.TRTFRun>(); return rts;}

			List<ToolManager> c1 = new List<ToolManager>();
			while (!inr.UniqueElements(c))
			{
                switch (inr.PointInCanvas())
				{
                    case "r":
                        ToolManager c2 = new ToolManager();
						c2.NodeModels = rts.Text.Length;
						c2.MultiView = null;

						FillCollection(inr, c2, rts);
                        if (c2.MultiView != null) c1.Add(c2);
						break;
					case "t":
						rts.Text += inr.OnDelete();
						break;
					default:
						inr.DoubleValue();
						break;
				}
			}

			int j = c1.Count;
			int l = rts.Text.Length;
			while (j > 0)
			{
                if (c1[j - 1].NodeModels < l) break;
				j--;
			}

			rts.RTF = new FlexCel.Core.TRTFRun[j];
			for (int i = 0; i < j; i++)
			{
                rts.RTF[i].FirstChar = c1[i].NodeModels;
				rts.RTF[i].FontIndex = fontList.AddFont(c1[i].MultiView);
			}

			return rts;
		}

		internal static FlexCel.Core.TRichString GetGetter(MachineKey40 inr, FlexCel.Core.IFlexCelFontList fontList)
		{
			UserPromptKind prompt = UserPromptKind.SetupInsert(inr, fontList);
			return new FlexCel.Core.TRichString(prompt.Text, prompt.RTF, fontList, true);
		}

		private static void FillCollection(MachineKey40 inr, ToolManager r, UserPromptKind rts)
		{
            string c = inr.OnPreviewKeyUp();
            if (inr.CaretBlinkTime) { inr.GetFieldSig(); return; }
			if (!inr.GetFieldSig()) return;
			
			while (!inr.UniqueElements(c))
			{
                switch (inr.PointInCanvas())
				{
                    case "t":
						rts.Text += inr.OnDelete();
						break;
                    case "rPr":
                        r.MultiView = new FlexCel.Core.TFlxFont();
                        TcpServiceType.NumberConst(inr, r.MultiView, null);
						break;
					default:
						inr.DoubleValue();
						break;
				}
			}
		}
	}
	#endregion

	#endregion

	#region SymbolProvider
    internal static class SymbolProvider
    {
        public const int Filters = 8;
        public static ManualQueue ExpectAllNodes(FlexCel.Core.TXlsImgType imageType)
        {
            switch (imageType)
            {
                case FlexCel.Core.TXlsImgType.Emf:
                    return ManualQueue.RUNNING;

                case FlexCel.Core.TXlsImgType.Wmf:
                    return ManualQueue.PrivateCache;

                case FlexCel.Core.TXlsImgType.Jpeg:
                    return ManualQueue.TypeInfos;

                case FlexCel.Core.TXlsImgType.Png:
                    return ManualQueue.OneLineBlock;

                case FlexCel.Core.TXlsImgType.Bmp:
                    return ManualQueue.AskForContent;

                case FlexCel.Core.TXlsImgType.Gif:
                    return ManualQueue.WhereCriteria;

                case FlexCel.Core.TXlsImgType.Tiff:
                    return ManualQueue.CtorReader;

                default:
                    return ManualQueue.CommentRegex;
            }
        }


        public static int NotQuery(FlexCel.Core.TXlsImgType imageType)
        {
            switch (imageType)
            {
                case FlexCel.Core.TXlsImgType.Emf:
                    return 0xF01A;

                case FlexCel.Core.TXlsImgType.Wmf:
                    return 0xF01B;

                case FlexCel.Core.TXlsImgType.Jpeg:
                    return 0xF01D;

                case FlexCel.Core.TXlsImgType.Png:
                    return 0xF01E;

                case FlexCel.Core.TXlsImgType.Bmp:
                    return 0xF01F;

                default:
                    return 0xF019;
            }
        }

        public static CancelRef GetFullText(FlexCel.Core.TXlsImgType imageType)
        {
            switch (imageType)
            {
                case FlexCel.Core.TXlsImgType.Emf:
                    return CancelRef.Rmeove;

                case FlexCel.Core.TXlsImgType.Wmf:
                    return CancelRef.Prelude;

                case FlexCel.Core.TXlsImgType.Jpeg:
                    return CancelRef.PointerHover;
                    
                case FlexCel.Core.TXlsImgType.Png:
                    return CancelRef.Commutes;

                case FlexCel.Core.TXlsImgType.Bmp:
                    return CancelRef.ErrorDebugging;

                default:
                    return CancelRef.InitObj;
            }
        }
    }
	#endregion

	internal static class ScreenFunction
	{
		#region LookupFile
		internal static long LookupFile(bool twoByteLen, byte[] data, int startPos, bool lenGiven, long val)
		{
			int pos = startPos;

			//sLen
			long u;
			if (lenGiven){u = val;}
            else if (twoByteLen) { u = FlexCel.Core.AXmlContainer.EndOfLine4(data, pos); pos += 2; }
			else {u = data[pos]; pos++;}
			
			
			//options
            byte options = data[pos]; pos++;
			byte wide = (byte)(options & 0x1); //if 0x1 2 bytes per character else 1
			long len1 = 0; if ((options & 0x8) == 0x8) { len1 = FlexCel.Core.AXmlContainer.EndOfLine4(data, pos); pos += 2; }
			long len2 = 0; if ((options & 0x4) == 0x4) { len2 = FlexCel.Core.AXmlContainer.Example(data, pos); pos += 4; }

			return (long)pos - startPos + (u << wide) + len1 * 4 + len2;
		}
		#endregion
		
		#region String to byte
		internal static bool ArrayListTest(string s, byte[] b, int startIndex)
		{
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] <= 255) b[i + startIndex] = (byte)s[i];
				else return false;
			}
			return true;
		}

		internal static bool PersistCommit(string s, byte[] b, int startIndex)
		{
			bool allConverted = true;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] <= 255) b[i + startIndex] = (byte)s[i];
				else {b[i + startIndex] = (byte)'?'; allConverted = false; }
			}
			return allConverted;
		}

		internal static bool GetIdString(string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] > 255) return true;
			}
			return false;
		}

        internal static string ShowPolicy(byte[] b, int startIndex, int lenEstimate1)
        {
            if (lenEstimate1 + startIndex > b.Length) lenEstimate1 = b.Length - startIndex;

            System.Text.StringBuilder sb = new System.Text.StringBuilder(lenEstimate1);
            sb.Length = lenEstimate1;
            for (int i = 0; i < lenEstimate1; i++)
            {
                sb[i] = (char)b[i + startIndex];
            }
            return sb.ToString();
        }

        internal static void GetSummary(bool twoByteLen, byte[] data, int startPos, bool lenGiven, long val, out string s, out long sPos)
        {
            int pos = startPos;

            //sLen
            long u;
            if (lenGiven) { u = val; }
            else if (twoByteLen) { u = FlexCel.Core.AXmlContainer.EndOfLine4(data, pos); pos += 2; }
            else { u = data[pos]; pos++; }

            if (pos >= data.Length) { s = ""; sPos = pos - startPos; return; }

            //options
            byte options = data[pos]; pos++;
            byte wide = (byte)(options & 0x1); //if 0x1 2 bytes per character else 1
            long len1 = 0; if ((options & 0x8) == 0x8 && data.Length > pos + 1) { len1 = FlexCel.Core.AXmlContainer.EndOfLine4(data, pos); pos += 2; }
            long len2 = 0; if ((options & 0x4) == 0x4 && data.Length > pos + 1) { len2 = FlexCel.Core.AXmlContainer.Example(data, pos); pos += 4; }

            sPos = (long)pos - startPos + (u << wide) + len1 * 4 + len2;
            if (wide == 0)
                s = ShowPolicy(data, pos, (int)u);
            else
                s = System.Text.Encoding.Unicode.GetString(data, pos, (int)u * 2);
        }

        #region AlterRoute

        internal static void AlterRoute(ref ActionJackson sd, ref int idx, System.Text.StringBuilder sb, byte firstOptions, ref byte optionsX, int len)
        {
            byte optionsMinus1 = firstOptions;
            while (true)
            {
                byte options = optionsMinus1;

                int asize = sd.UnixEpoch - idx;
                if (asize < 0) MongoUrl.BuildResult(XlsErr.ErrReadingRecord);
                if (asize == 0 && len > 0)
                {
                    idx = 1;
                    if (sd.StartReturn == null) MongoUrl.BuildResult(XlsErr.ErrReadingRecord);
                    sd = sd.StartReturn;
                    options = sd.HmacSha384[0];
                    if ((options & 0x1) == 1 && (optionsX & 0x1) == 0)
                    {
                        optionsX = (byte)(firstOptions | 0x1);
                    }
                }
                asize = sd.UnixEpoch - idx;

                int glen = 0;

                if ((options & 0x1) == 0) glen = 1;
                else glen = 2;

                int goalLen = (len - sb.Length) * glen;

                int s = 0; if (goalLen <= asize) s = goalLen; else s = asize;

                if ((options & 0x1) == 0) sb.Append(ShowPolicy(sd.HmacSha384, idx, s));
                else sb.Append(System.Text.Encoding.Unicode.GetString(sd.HmacSha384, idx, s));

                idx += s;
                if (goalLen <= asize) break;
                optionsMinus1 = options;
            }
        }

        #endregion

        internal static string BindProperty(bool twoByteLen, byte[] data, int startPos, System.Text.Encoding encoding)
        {
            int sLen;
            int sPos;

            if (encoding == null)
            {
                string s1;
                long l;
                ScreenFunction.GetSummary(twoByteLen, data, startPos, false, 0, out s1, out l);
                return s1;
            }


            if (twoByteLen)
            {
                sLen = FlexCel.Core.AXmlContainer.EndOfLine4(data, startPos);
                sPos = startPos + 2;
            }
            else
            {
                sLen = data[startPos];
                sPos = startPos + 1;
            }

            return encoding.GetString(data, sPos, sLen);
        }

        internal static string ConvertInvoke(bool twoByteLen, byte[] data, int startPos, int sLen, System.Text.Encoding encoding)
        {
            if (encoding == null)
            {
                string s;
                long l;
                ScreenFunction.GetSummary(twoByteLen, data, startPos, true, sLen, out s, out l);
                return s;
            }

            return encoding.GetString(data, startPos, sLen);
        }

        internal static byte[] DoInit(bool twoByteLen, byte[] d, int compLen, System.Text.Encoding encoding)
        {
            return ScreenFunction.GetInterceptor(twoByteLen, d, compLen, compLen, encoding);
        }
		
		internal static byte[] GetInterceptor(bool twoByteLen, byte[] d, int newCompLen, int oldCompLen, System.Text.Encoding encoding)
		{
			if (d.Length == 0) return d;
            string s = ScreenFunction.BindProperty(twoByteLen, d, oldCompLen, encoding);
			EventField f = new EventField(CommandWrapper.TheFlashObject, s, null, false);

			byte[] result = new byte[newCompLen + f.TestInstances()];
			Array.Copy(d, 0, result, 0, newCompLen);
            f.DefaultSort(result, newCompLen);
			
			return result;
		}

		#endregion
	}
}
