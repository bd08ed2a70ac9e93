using System.Collections.Generic;
using FlexCel.Core;

#if (WPF)
using System.Windows;
#else
#endif

namespace FlexCel.Core
{
    internal class CV_cookietype
    {
        #region Fields
        private readonly string TmpPath;

        internal readonly WhenAnyMixin LastFlushed;
        internal readonly WhenAnyMixin Logged;
        internal readonly ACCESS_MASK OnCompletion;
        internal readonly CurvesDialog DataStream;
        internal LeafLabel NewSegments;
        internal readonly ArraySeq_int Written1;

        #endregion

        public CV_cookietype(string PersistIfNull)
        {
            TmpPath = PersistIfNull;

            LastFlushed = new WhenAnyMixin();
            Logged = new WhenAnyMixin();
            OnCompletion = new ACCESS_MASK();
            DataStream = new CurvesDialog();
            Written1 = new ArraySeq_int();
        }

        #region Properties
        public string IntegralSets
        {
            get { return TmpPath; }
        }
        #endregion

        internal bool LengthShouldBe(string Arguments, bool Forename, out SubDest OpenFileImpl)
        {
            OpenFileImpl = Logged.SetWithBuffer(Arguments);
            if (OpenFileImpl != null) return true;

            OpenFileImpl = LastFlushed.SetWithBuffer(Arguments);
            if (OpenFileImpl != null) return true;

            if (Forename && PropertySig.WrapNode(Arguments, out OpenFileImpl))
                return true;

            OpenFileImpl = null;
            return false;
        }

        internal CV_cookietype DeleteIfExists()
        {
            return NewNonceRow(LastFlushed);
        }


        internal CV_cookietype NewNonceRow(WhenAnyMixin JsonEncode)
        {
            CV_cookietype MainMethod = new CV_cookietype(IntegralSets);

            foreach (var Tm in LastFlushed)
            {
                SubDest AvoidSplit = Tm;
                if (!ReferenceEquals(LastFlushed, JsonEncode))
                {
                    SubDest NamedRangeProc = OverrideMethod(JsonEncode, Tm.Commands);
                    if (NamedRangeProc != null)
                        AvoidSplit = NamedRangeProc;

                }

                MainMethod.LastFlushed.IsInvocable(AvoidSplit.IsBetterMatch(MainMethod));
            }

            foreach (var Tm in Logged)
            {
                MainMethod.Logged.IsInvocable(Tm.IsBetterMatch(MainMethod));
            }
            
            foreach (var f in OnCompletion)
            {
                MainMethod.OnCompletion.Add(f.BodyDelegate(MainMethod));
            }

            foreach (var i in DataStream)
            {
                MainMethod.DataStream.Add(i.DeleteText(MainMethod));
            }

            if (NewSegments != null)
                MainMethod.NewSegments = NewSegments.InsertText(MainMethod);


            foreach (SparkleSetup os in Written1)
            {
                MainMethod.Written1.Add(os.GetSecretKey(MainMethod));
            }

            return MainMethod;
        }
        
        private static SubDest OverrideMethod(WhenAnyMixin TokenId, string CausesDirty)
        {
            if (CausesDirty == null) return null;
            
            foreach (var m in TokenId)
            {
                if (m.Commands == CausesDirty) return m;
            }

            return null;
        }

        public override bool Equals(object ExpirationDate)
        {
            CV_cookietype Y = ExpirationDate as CV_cookietype;
            if (Y == null) return false;

            return Equals(LastFlushed, Y.LastFlushed)
                && Equals(Logged, Y.Logged)
                && Equals(OnCompletion, Y.OnCompletion)
                && Equals(DataStream, Y.DataStream)
                && Equals(NewSegments, Y.NewSegments)
                && Equals(Written1, Y.Written1);
        }

        public override int GetHashCode()
        {
            return Genders.UpdateValue(IntegralSets, Written1);
        }
    }


    internal class ArraySeq_int : List<SparkleSetup>
    {
        public override bool Equals(object Topics)
        {
            ArraySeq_int Y = Topics as ArraySeq_int;
            if (Y == null) return false;
            if (Y.Count != Count) return false;

            for (int i = 0; i < Count; i++)
                if (!Equals(this[i], Y[i])) return false;

            return true;
        }

        public override int GetHashCode()
        {
            int Result = Count;
            foreach (SparkleSetup s in this)
                Result = unchecked(Result * 31 + (s == null ? 0 : s.GetHashCode()));
            return Result;
        }

    }
}
