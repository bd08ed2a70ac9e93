using System.Collections.Generic;
using FlexCel.Core;
#if (WPF || WINFORMS)
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
#endif

namespace FlexCel.XlsAdapter
{
    internal class TriggerEchoJob<K, T>
        where K:IsKeyword
        where T:XmlContentType<K>
    {
        private List<T> FirstQpcValue;

        internal TriggerEchoJob()
        {
            FirstQpcValue = new List<T>();
        }

        internal List<T> SwitchSections
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return FirstQpcValue; }
        }

        internal void ReadSerString(TXlsCellRange Surname, int KeepRule, int WebMethod, Murmur2Unsafe HasGet)
        {
			for (int i = 0; i < SwitchSections.Count; i++)
			{
				T ct = SwitchSections[i];
				if (ct != null)
				    ct.LoadLayouts(Surname, KeepRule, WebMethod, HasGet);
			}
        }

        internal void LogData(TXlsCellRange IsSentinel, int CreatingStream, int CurrentManager, Murmur2Unsafe IncludeFiles)
        {
			for (int i = 0; i < SwitchSections.Count; i++)
			{
				T ct = SwitchSections[i];
				if (ct != null)
				    ct.TrickyCast1(IsSentinel, CreatingStream, CurrentManager, IncludeFiles);
			}
        }

        internal virtual void GetGetter(TriggerEchoJob<K, T> NewScreenshot, Murmur2Unsafe QuotedValue)
        {
			for (int i = 0; i < FirstQpcValue.Count; i++)
                NewScreenshot.FirstQpcValue.Add(FirstQpcValue[i] == null ? default(T) : (T)FirstQpcValue[i].CharSpecBasics(QuotedValue));
        }

        internal void ZipItem1(int IsValidCss, int BirthMonth, LessServices Repeatcount)
        {
			for (int i = 0; i < SwitchSections.Count; i++)
			{
				T ct = SwitchSections[i];
				if (ct != null)
				    ct.VisitNamedNode(IsValidCss, BirthMonth, Repeatcount);
			}
        }
    }
    #region XmlContentType
    internal abstract class XmlContentType<T>
        where T:IsKeyword
    {
        private NotHandled[] ProfilePhoto;

        protected List<T> RawFilename;

        internal abstract long ValueInt
        {
            get;
        }

        protected XmlContentType()
        {
            RawFilename = new List<T>();
        }

        protected void Decompile(LastfmBase NotIncluded, bool MetaWriteRole)
        {
            List<NotHandled> l = new List<NotHandled>();
            if (MetaWriteRole)
            {
                l.Add(new NotHandled("", "invalid", "true", ""));
            }
            foreach (NotHandled rule in NotIncluded.SetConstraints())
            {
                if (rule.CurrentEncoder != "id" && rule.CurrentEncoder != "invalid" && rule.CurrentEncoder != "refreshOnLoad" && rule.CurrentEncoder != "upgradeOnRefresh")
                    l.Add(rule);
            }
            
            ProfilePhoto = l.ToArray();
        }

        internal void Base64Member(ContextImpl ArrayLength, string LastFinished, bool WrappedProxy)
        {
            if (ProfilePhoto == null) return;
            ArrayLength.FromHexString(LastFinished, true);

            foreach (NotHandled rule in ProfilePhoto)
            {
                if (rule.PositionInFile != "http://www.w3.org/2000/xmlns/")
                {
                    if (rule.CurrentEncoder == "cacheId")
                        ArrayLength.GetTrigger("cacheId", ValueInt);
                    else 
                        ArrayLength.IntCompound(rule.ReceiveBuffer, rule.PositionInFile, rule.CurrentEncoder, rule.ZoomFactor);
                }
            }
            if (WrappedProxy)
            {
                ArrayLength.PatchAsync("refreshOnLoad", true);
                ArrayLength.PatchAsync("upgradeOnRefresh", true);
            }
            foreach (T ct in RawFilename)
            {
                ct.EmptyIndexer(ArrayLength);
            }

            ArrayLength.GetStackTrace();
        }

        internal void LoadLayouts(TXlsCellRange SecureTcpPort, int Verifier, int Values6, Murmur2Unsafe ShowMinimized)
        {
			for (int i = 0; i < RawFilename.Count; i++)
			{
			    T cont = RawFilename[i];
			    if (cont != null)
                    cont.OnValueChanged(SecureTcpPort, Verifier, Values6, ShowMinimized);
			}
        }

        internal void TrickyCast1(TXlsCellRange AXFormats, int MinimumValue, int OriginalItems, Murmur2Unsafe HttpPort)
        {
			for (int i = 0; i < RawFilename.Count; i++)
			{
			    T cont = RawFilename[i];
			    if (cont != null)
			        cont.SetFieldProps(AXFormats, MinimumValue, OriginalItems, HttpPort);
			}
        }

        internal void VisitNamedNode(int VirtualPaths, int CompensationId, LessServices FillSelection)
        {
			for (int i = 0; i < RawFilename.Count; i++)
			{
			    T ct = RawFilename[i];
			    if (ct != null)
					ct.ShouldBeSelect(VirtualPaths, CompensationId, FillSelection);
			}
        }

        internal virtual XmlContentType<T> CharSpecBasics(Murmur2Unsafe EndRegexType)
		{
			XmlContentType<T> xct = IdForCall();
			for (int i = 0; i < RawFilename.Count; i++)
			{
				T t = RawFilename[i];
				if (t != null)
					xct.RawFilename.Add((T)BsonTimestamp.SerializeInto((BsonTimestamp)t, EndRegexType));
			}
			if (ProfilePhoto != null)
			{
				xct.ProfilePhoto = new NotHandled[ProfilePhoto.Length];
				for (int i = 0; i < ProfilePhoto.Length; i++)
					xct.ProfilePhoto[i] = ProfilePhoto[i];
			}
			return xct;
		}

		#region Abstract
        internal abstract XmlContentType<T> IdForCall();
        #endregion
    }
    #endregion

	#region UpdateQuery
	internal class UpdateQuery: BehaviorSpec
	{
		internal static readonly BehaviorSpec AsKeywordRole = new UpdateQuery();

		internal override MongoClient XmlBody(LastfmBase FileChunks, ExcelFile Northing)
		{
			return new SystemStart(FileChunks, Northing, null, null);
		}
	}
	#endregion
}
