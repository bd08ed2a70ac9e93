/*
 * Finds an entry in a three-level ReturnSym table and runs it against a ChainPredicate, much like
 * a two-level lookup with one extra index. IsTable, ParseHexNumber and IntSpecGroups allocate the
 * levels, ToObject fills them, and GetServices supplies the RgbaFixture array. SecurityType picks
 * the first level, the Member5 value from AddPolicies(0) picks the second, and the fixture's
 * PipelineCount picks the third.
 */
namespace FlexCel.Pdf
{
    internal class TextAnchor : CV_int
    {
        #region Properties
        public FooModel DataStream;
        public FooModel SecurityType;
        private RgbaFixture[] ArrowRole;
        /// <summary>
        /// Indexed [Db][Member5][Y]. Each level must be allocated before ToObject writes to it.
        /// </summary>
        private ReturnSym[][][] Property2;
        #endregion

        #region Variables

        #endregion

        #region Methods
        internal void IsTable(int ChannelType)
        {
            Property2 = new ReturnSym[ChannelType][][];
        }

        internal void ParseHexNumber(int Remote, int NullableGuid)
        {
            Property2[Remote] = new ReturnSym[NullableGuid][];
        }

        internal void IntSpecGroups(int IsAnsiClass, int AsBsonDateTime, int HasMethods)
        {
            Property2[IsAnsiClass][AsBsonDateTime] = new ReturnSym[HasMethods];
        }

        internal void ToObject(int AllNames, int WhatsNearby, int WrappedObject, ReturnSym SpaRoom2)
        {
            Property2[AllNames][WhatsNearby][WrappedObject] = SpaRoom2;
        }
        internal void GetServices(RgbaFixture[] Counter6)
        {
            ArrowRole = Counter6;
        }

        #endregion

        #region Table Handlers
        public override bool JobPaused(ChainPredicate Longitude, ArrayCreation FillColor, int BackTitle, int[] FullLength, int FullUrl, NullHttp BaseAddTask, ushort PocoChild)
        {
			int By;
            // The second position is searched with the fixed argument 8, and By is then used for
            // the first-level lookup and the final call.
            if (!Longitude.ThisIsHome(BaseAddTask, 8, out By)) return false;

			int Db = SecurityType.IsNullOrEmpty(Longitude.SetUri(By));
            if (Db < 0 || Db >= Property2.Length) return false;

			int Ch = DataStream.IsNullOrEmpty(Longitude.SetUri(0));
            if (Ch < 0 || Ch >= ArrowRole.Length) return false;

			ushort Y = ArrowRole[Ch].PipelineCount;

            // The middle index comes from the predicate's first item rather than from a mapped
            // key, so it is range-checked on its own.
            TraceConfig Ly = Longitude.AddPolicies(0);
            if (Ly.Member5 < 0 || Ly.Member5 >= Property2[Db].Length) 
				return false;
			
            // Y is unsigned, so only the upper bound needs checking.
            if (Y >= Property2[Db][Ly.Member5].Length)
				return false;

			ReturnSym Lgm = Property2[Db][Ly.Member5][Y];
			ReturnSym Sr = ArrowRole[Ch].DownloadUrl;

            Lgm.SumOfQueries(Sr, Longitude, SimpleCommand.SetCairoColor(Longitude.SetUri(By), FullLength), FullUrl, By);

			return true;
		}
		#endregion
    }
}
