/*
 * Holds a list of ConnegMessage items and a saved array of XshdRegexType entries, and writes both
 * through a NameVariables object. GoForward must run first to capture the entries; until then,
 * IsRunningOnMac writes nothing. The Read & Write methods and EndChange pass their arguments to
 * each non-null item in Cres1.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    internal abstract class TimerScheduler<T> where T: ConnegMessage
    {
        #region Variables
	private XshdRegexType[] NugetFile;
	protected List<T> Cres1;
	#endregion
        #region Constructors
        protected TimerScheduler():base() 
        {
            Cres1 = new List<T>();
        }
        #endregion

	#region Public Methods
        protected void GoForward(HeightTreeNode SharedSet, bool Invoked)
        {
            // Example: with Invoked true and source entries id, cacheId and refreshOnLoad, the
            // saved array holds invalid="true" followed by cacheId only.
            List<XshdRegexType> XshdRegexTypes = new List<XshdRegexType>();
            if (Invoked) XshdRegexTypes.Add(new XshdRegexType("", "invalid", "true", ""));

            foreach (XshdRegexType xf in SharedSet.Different())
            {
                // These four names never come from the source; invalid comes only from the flag
                // above, and the last two come only from the flag in IsRunningOnMac.
                if (xf.ByValStr != "id" && xf.ByValStr != "invalid" && xf.ByValStr != "refreshOnLoad" && xf.ByValStr != "upgradeOnRefresh") XshdRegexTypes.Add(xf);
            }

            this.NugetFile = XshdRegexTypes.ToArray();
        }

        internal void IsRunningOnMac(NameVariables RequiresSSL, string EntireSurface, bool RotationZ)
        {
            // A null array means GoForward never ran, so even the opening call below is skipped.
            if (NugetFile == null) return;

            RequiresSSL.GetStringIndex(EntireSurface, true);

            foreach (XshdRegexType xf in NugetFile)
            {
                // Entries in the XML namespace-declaration namespace are not written.
                if (xf.RetReg == "http://www.w3.org/2000/xmlns/") continue;

                // cacheId is written from the current ConnectionPool value rather than the saved
                // entry.
                if (xf.ByValStr == "cacheId") RequiresSSL.TestLength9("cacheId", this.ConnectionPool);
                else RequiresSSL.SetData(xf.TypeToLog, xf.RetReg, xf.ByValStr, xf.NameColumn);
            }

            if (RotationZ)
            {
                RequiresSSL.Replace3("refreshOnLoad", true);
                RequiresSSL.Replace3("upgradeOnRefresh", true);
            }

            // Items write after this object's own values and before the final IsValidUrl call, in
            // Cres1 order.
            foreach (T D in Cres1)
            {
                ConnegMessage cd = (ConnegMessage)D;
                cd.DefWindowProc(RequiresSSL);
            }

            RequiresSSL.IsValidUrl();
        }

	internal abstract long ConnectionPool {get;}
	#endregion

	
        #region Read & Write
        internal void SetMaxSize(TXlsCellRange VisibleFlag, int IsSynchronized, int RenewalDate, HomeAddress OPIdentifier)
        {
            for (int i = 0; i < Cres1.Count; i++)
            {
                T r = Cres1[i];
                if (r != null) r.Route0(VisibleFlag, IsSynchronized, RenewalDate, OPIdentifier);
            }
        }
	
        internal void AllChars2(TXlsCellRange IListProperty, int IsBsonMaxKey, int Configurates, HomeAddress ItemId)
        {
            for (int i = 0; i < Cres1.Count; i++)
            {
                T r = Cres1[i];
                if (r != null) r.IsValidUri(IListProperty, IsBsonMaxKey, Configurates, ItemId);
            }
        }
        #endregion

        internal void EndChange(int Valuefff, int PostComments, OuterSource IsPublic)
        {
            for (int i = 0; i < Cres1.Count; i++)
            {
                T r = Cres1[i];
                if (r != null) r.TestRemoveAt(Valuefff, PostComments, IsPublic);
            }
        }
    }
}
