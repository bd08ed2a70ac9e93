/*
 * Value types and containers shared by the font writers. SendOverHttp is one run of encoded bytes
 * with its positioning numbers, and WValue is a list of such runs. Router2 holds ReadCacheStats
 * resources and forwards each pass (ids, writing, TestPrimaryKey) to them in insertion order.
 * ReadCacheStats is a resource that takes an object id on first request and keeps it.
 */
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct Property
    {
        private readonly int DelayExecution;
        public readonly ushort NormalCaret;

        public Property(int Size, ushort Language)
        {
            // Stored as Size + 1, so a default Property (field 0) reads RequestFormat as -1.
            DelayExecution = Size + 1;
            NormalCaret = Language;
        }

        public int RequestFormat
        {
            get { return DelayExecution - 1; }
        }
    }

    internal struct SendOverHttp
    {
        #region Variables
        public readonly byte[] TestScopes;
        public readonly double OpenFoldings;
        public readonly double EventA;
        public readonly double FIsAlias;
        public readonly double HandledEof;
        public readonly double TaggerKey;
        public readonly double KnownInfo;
		#endregion
        /// <summary>
        /// A run made from bytes alone has every positioning number at 0.
        /// </summary>
        public SendOverHttp(byte[] RBraceToken)
        {
            TestScopes = RBraceToken;
            OpenFoldings = 0;
            EventA = 0;
            FIsAlias = 0;
            HandledEof = 0;
            TaggerKey = 0;
            KnownInfo = 0;
        }

        /// <summary>
        /// OrderStatus passes its run width as the fourth argument and the pair value as the fifth.
        /// RefreshToken passes wLow, wHigh, width, before-offset, 0 and after-offset.
        /// </summary>
        public SendOverHttp(byte[] BodyString, double UrlPath, double Int64N, double Addresses, double TypeMap, double FriendlyName, double WordNavigator)
        {
            TestScopes = BodyString;
            OpenFoldings = UrlPath;
            EventA = Int64N;
            FIsAlias = Addresses;
            HandledEof = TypeMap;
            TaggerKey = FriendlyName;
            KnownInfo = WordNavigator;
        }

        #region Properties
        /// <summary>
        /// Fourth plus fifth constructor argument; for OrderStatus runs, width plus the pair value.
        /// </summary>
        public double WrappedTarget
        {
            get 
            {
                return FIsAlias + HandledEof;
            }
        }

        /// <summary>
        /// Sum of the sixth and seventh constructor arguments.
        /// </summary>
        public double KeyUpdates
        {
            get
            {
                return TaggerKey + KnownInfo;
            }
        }

		#endregion
    }

    internal class WValue
    {
        public readonly System.Collections.Generic.List<SendOverHttp> CurrentState;

        public WValue()
        {
            CurrentState = new System.Collections.Generic.List<SendOverHttp>();
        }

        public WValue(byte[] AllocSize)
        {
            CurrentState= new System.Collections.Generic.List<SendOverHttp>(1);
            CurrentState.Add(new SendOverHttp(AllocSize));
        }
    }

    internal class Router2
    {
        private System.Collections.Generic.List<ReadCacheStats> LastToken;

        internal Router2()
        {
            LastToken = new System.Collections.Generic.List<ReadCacheStats>();
        }

        #region Properties

        internal int CompletionTime
        {
            get { return LastToken.Count; }
        }

        #endregion

        /// <summary>
        /// Joins the ids of all entries with spaces, skipping negative ids; an empty result gives
        /// string.Empty. With IsDefined the bare list is returned, otherwise it is wrapped in
        /// OpenArray and CloseArray. Ids 5 and 7 give OpenArray + SchemaChanged(5) + " " +
        /// SchemaChanged(7) + CloseArray. The base BadRequest returns -1 when IsDefined is set, so
        /// such entries add nothing.
        /// </summary>
        internal string GetCommands(CatchClause RemoveMethod, XshdSpan Arbiters, bool IsDefined)
        {
            StringBuilder Result = new StringBuilder();
            for (int i = 0, aCount = CompletionTime; i < aCount; i++)
            {
                int id = LastToken[i].BadRequest(RemoveMethod, Arbiters, IsDefined);
                if (id < 0) continue;
                if (Result.Length > 0) Result.Append(" ");
                Result.Append(DockedPane.SchemaChanged(id));
            }
            if (Result.Length == 0) return string.Empty;
            if (IsDefined) return Result.ToString();
            return BarResolver.GetMethodInfo(TPdfToken.OpenArray) + Result.ToString() + BarResolver.GetMethodInfo(TPdfToken.CloseArray);
        }

        internal void GetEmbedLevel(CatchClause Discount, XshdSpan Boolean1, Job1Listener CryptoKeyStore)
        {
            for (int i = 0, aCount = CompletionTime; i < aCount; i++)
            {
                LastToken[i].VisitDocument(Discount, Boolean1, CryptoKeyStore);
            }
        }

        internal void Parameter(CatchClause Evaluator)
        {
            for (int i = 0, aCount = CompletionTime; i < aCount; i++)
            {
                LastToken[i].TestPrimaryKey(Evaluator);
            }
        }

        internal void ClearSetting(ReadCacheStats IsAmbiguous)
        {
            LastToken.Add(IsAmbiguous);
        }

        /// <summary>
        /// True when any entry is a DynamicProxy; SyncDownBase asks the first such entry for its
        /// InputText and returns -1 when there is none.
        /// </summary>
        internal bool AsDelete()
        {
            foreach (ReadCacheStats r in LastToken)
            {
                DynamicProxy rv = r as DynamicProxy;
                if (rv != null) return true;
            }
            return false;
        }

        internal int SyncDownBase(CatchClause TargetForm, XshdSpan IsComImport)
        {
            foreach (ReadCacheStats r in LastToken)
            {
                DynamicProxy rv = r as DynamicProxy;
                if (rv != null) return rv.InputText(TargetForm, IsComImport);
            }
            return -1;
        }
    }

    internal abstract class ReadCacheStats : SqlCeDialect
    {
        internal abstract void VisitDocument(CatchClause DataPath, XshdSpan OrderDate, Job1Listener ErrorMessages);

        #region Private Variables
        /// <summary>
        /// -1 means no object id has been reserved yet.
        /// </summary>
        private int UnaryNegation = -1;
        #endregion

        internal ReadCacheStats()
        {
        }

        /// <summary>
        /// The id of this resource for the PDF File. (id 0 0 R) 
        /// </summary>
        internal virtual int BadRequest(CatchClause BackContent, XshdSpan IsoDateLocal, bool BuildNumber)
        {
            // With BuildNumber set, returns -1 and reserves nothing. Otherwise the first call
            // takes an id from ConvertCast, and later calls return that same id.
            if (BuildNumber) return -1;

            if (UnaryNegation < 0)
            {
                UnaryNegation = IsoDateLocal.ConvertCast();
            }

            return UnaryNegation;
        }

        /// <summary>
        /// Opens the object at UnaryNegation as it stands, so BadRequest must have reserved an id
        /// first, or -1 is used.
        /// </summary>
        protected void IsLower(CatchClause CanShutdown, XshdSpan Renderers)
        {
            DockedPane.Calculate(Renderers, CanShutdown, UnaryNegation);
            SqlCeDialect.EvenPow(CanShutdown);
        }
		
        /// <summary>
        /// Closes the dictionary and the object; Principal is not used.
        /// </summary>
        protected static void RemoveAllLinks(CatchClause ViewPath, XshdSpan Principal)
        {
			SqlCeDialect.AddUIElement(ViewPath);
            DockedPane.MergeImpl(ViewPath);
        }
        internal virtual void TestPrimaryKey(CatchClause KeyMap)
        {
        }
    }
}
