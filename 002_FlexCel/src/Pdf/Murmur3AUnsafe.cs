using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
	internal class Murmur3AUnsafe:
		GenderEncoder
	{
		public PluginFixture Users;
		public PluginFixture AwaitBlock;
		private PrepareInfo[] ServerProxy;
		private JsonSchemaType[][][] Seekable;
		#region Constructors
        #region Private Methods
        internal void EmitSetResult(int ShowToDoList)
        {
            this.Seekable = new JsonSchemaType[ShowToDoList][][];
        }

        internal void TestLightness(int Placement, int Employer)
        {
            this.Seekable[Placement] = new JsonSchemaType[Employer][];
        }

        internal void SetException(int CurrentPath, int OpenFileImpl, int FormName)
        {
            this.Seekable[CurrentPath][OpenFileImpl] = new JsonSchemaType[FormName];
        }

        internal void ToConvertible(int IsNLogPresent, int HasParameters, int IndentChars, JsonSchemaType Street1)
        {
            this.Seekable[IsNLogPresent][HasParameters][IndentChars] = Street1;
        }

        internal void ProcessWrite(PrepareInfo[] IsEndTag)
        {
            this.ServerProxy = IsEndTag;
        }

        #endregion

        #endregion
        public override bool TestBit(GenClass IsMapReduce, TcpService CalendarName, int UseSsl, int[] RequiredText, int HasLayoutInfo, LiftedOperator CallbackUrl, ushort ProgressSpeed)
        {

            int InterfacesNum;
		    if (!IsMapReduce.GetRegion(CallbackUrl, 8, out InterfacesNum)) {return false;}

		    int AdllLev = AwaitBlock.AddNamespaces(IsMapReduce.AddNewChunk(InterfacesNum));
		    if (AdllLev < 0 || AdllLev >= this.Seekable.Length) {return false;}
		    int AdllNum = Users.AddNamespaces(IsMapReduce.AddNewChunk(0));
		    if (AdllNum < 0 || AdllNum >= this.ServerProxy.Length) {return false;}

		    ushort AdllLst = ServerProxy[AdllNum].CommitterID;
		    Midpoint Myid = IsMapReduce.TypesEqual(0);
            if (Myid.APIToken < 0 || Myid.APIToken >= this.Seekable[AdllLev].Length) { return false; }
            if (AdllLst >= Seekable[AdllLev][Myid.APIToken].Length) { return false; }

		    JsonSchemaType MarkLoc = this.Seekable[AdllLev][Myid.APIToken][AdllLst];
		    JsonSchemaType Idx = ServerProxy[AdllNum].Flyweight;

		    MarkLoc.ToBigInt(Idx, IsMapReduce, ValueSet.AddBefore(IsMapReduce.AddNewChunk(InterfacesNum), RequiredText), HasLayoutInfo, InterfacesNum);

		    return true;
        }
    }
}
