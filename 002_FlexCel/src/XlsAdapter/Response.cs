using FlexCel.Core;
#if CLR40
using System.Numerics;
#endif


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Base class for Xls Records.
	/// </summary>
	internal abstract class Response : TracedNode
	{
		#region Variables
		internal int TotalSend;
		internal int ResizeCursorH;
		
		#endregion
		#region Methods
        #region Constructors

        internal Response(FloodTool LastExtent, UIUtilities IsSslRequired, WhenFooFilter OriginalEvent, AuthIdentity Mapped1) : base(LastExtent, IsSslRequired, OriginalEvent, Mapped1)
		{
            RegisterArray();
		}

        protected void RegisterArray()
        {
            if (Dropdown.NamespaceStack != null) Dropdown.NamespaceStack.GetStatistics(this);
			if (FalseStatement != null) FalseStatement.HtmlFallback = this;
        }
		#endregion


		internal override void ProcessLine()
		{
			base.ProcessLine();
			if (Dropdown.NamespaceStack != null) Dropdown.NamespaceStack.CanExecuteUndo(this);
            if (FalseStatement != null) FalseStatement.HtmlFallback = null;
		}

		internal abstract byte[] CanInsert(SelectTool GroupBy);

		internal virtual bool ReplyConflict(bool AutoPostBack, int GroupHeight, int OpenTime, int SyntaxErrors, int IsThis, out bool Dashes)
		{
			Dashes = false;
			return false;
		}


		internal virtual bool FullPath(int WithException, int PrivateWrite, int Declarators, int AsBsonMinKey)
		{
			return false;
		}




		internal virtual void UpdateBehavior(SelectTool PurgingStorage)
		{
		}

		internal virtual void AppRelative(SelectTool TokenGenerator)
		{
		}


		private static int DrawGradient(byte[] FlushCount, int StartsLine, int UniversalTime)
		{
			int res = FlushCount[StartsLine] + (FlushCount[StartsLine + 1] << 8);
			if (res > UniversalTime) return UniversalTime;
			return res;
		}

        private static uint InternalCreate(byte[] Policy, int VerticalRuler, uint RequiredInput)
		{
            long res = Policy[VerticalRuler] + (Policy[VerticalRuler + 1] << 8) + (Policy[VerticalRuler + 2] << 16) + (Policy[VerticalRuler + 3] << 24);
            if (res > RequiredInput) return RequiredInput;
            return (uint)res;
		}


        protected void NullSubstitute(ref int IsPInvokeImpl, byte[] NaughtyStuff, int NamespaceURI, int IsolationLevel, int NewRangeStop)
		{
			if (NamespaceURI < WcfName) return;
			if (NamespaceURI - WcfName + 2 > NewRangeStop) return;

			IsPInvokeImpl = DrawGradient(NaughtyStuff, NamespaceURI - WcfName, IsolationLevel);
		}

        protected void TestFalseFalse(ref uint SomeProp, byte[] Orderer, int OriginalPath, uint MyProperty, int NewImageWidth)
		{
			if (OriginalPath < WcfName) return;
			if (OriginalPath - WcfName + 2 > NewImageWidth) return;

            SomeProp = InternalCreate(Orderer, OriginalPath - WcfName, MyProperty);
		}
		#endregion

		#region Overrides
		internal override void BadInput(BsonObjectId FileChunks, BsonBinaryType Compilation, VBLanguage ShowVersion)
		{
			base.BadInput(FileChunks, Compilation, ShowVersion);
			
			byte[] newIntArr = CanInsert(Compilation.TheInvoker);

			if (NameKey > 0)
			{
				int tfd = NameKey;
				while (tfd > ShowVersion.MapWithRemap1() - FileChunks.HeaderFontSize)
				{
					int tfd2 = (int)(ShowVersion.MapWithRemap1() - FileChunks.HeaderFontSize);
					PInvoke(FileChunks, Compilation, ShowVersion);
					FileChunks.ConvertPath(newIntArr, NameKey - tfd, tfd2);
					tfd -= tfd2;
				}
				PInvoke(FileChunks, Compilation, ShowVersion);
				FileChunks.ConvertPath(newIntArr, NameKey - tfd, tfd); //The rest.
			}
		}

		internal override long EndOfLine3()
		{
			return base.EndOfLine3() + NameKey;
		}

		internal override void TestInnerEnum(ref int RootClass, ref int ResetPalette, ref int MessageOrdinal, VBLanguage PrimaryAddress, int OAuthVersion, int TimeLocked)
		{
			base.TestInnerEnum(ref RootClass, ref ResetPalette, ref MessageOrdinal, PrimaryAddress, OAuthVersion, TimeLocked);
            TracedNode.NoSemiColon3(ref RootClass, NameKey, ref ResetPalette, PrimaryAddress, OAuthVersion, TimeLocked);
		}
		#endregion
	}

}
