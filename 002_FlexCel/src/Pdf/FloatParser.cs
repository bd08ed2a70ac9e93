/*
 * Output writer for PDF bytes. When a signature is given, the target stream is wrapped in a
 * ManualQueue fed by a signer, and writes can also be routed through an XmlDocRenderer. A pending
 * end-text command, set through PositionEvent, is emitted before the next bytes reach the stream.
 * While a CommandB tag buffer is active, ClearWith stores bytes in the buffer. OnRowChanged then
 * replays them to the real stream and discards the buffer.
 */
# region Using directives

using System;
using System.IO;
using FlexCel.Core;

#endregion

namespace FlexCel.Pdf
{
	#region FloatParser
	/// <summary>
	/// Answers to a pdf command, or other general commands.
	/// </summary>
	/// <remarks>
	/// This class is used to write a pdf command (real text) to some specified stream.
	/// This just writes whatever you pass to it, so it is the responsability of the caller to write a
	/// correct pdfcommand.
	/// </remarks>
	internal sealed class FloatParser: IDisposable
	{
		#region Variables
		/// <summary>
		/// Either the caller's stream or a ManualQueue wrapping it, when a signer exists.
		/// </summary>
		private Stream Serializer;
		/// <summary>
		/// Null when there is no signer, so Nullreal, DrawSpline and IsIgnored need a signature.
		/// </summary>
		private readonly ManualQueue Inclock;
		private bool StdOut;
		private XmlDocRenderer BinderTypeName;
		/// <summary>
		/// When set, the next write first emits NewSaltLength and then clears the flag.
		/// </summary>
		internal bool PositionEvent;
		/// <summary>
		/// Bytes of the CommandEndText token followed by a newline.
		/// </summary>
		private readonly byte[] NewSaltLength;

		private TPdfSignature DataScopeUris;
		private TPdfSigner FuntionalTest;
		private readonly TPdfType MachineKeyImpl;
		private CommandB OpenFoldings;
		/// <summary>
		/// True only while OnRowChanged replays the buffer. This makes VariableName false, so
		/// replayed bytes go to Serializer instead of back into the buffer.
		/// </summary>
		private bool BackGc;
		private readonly bool FileFound;
		private readonly TPdfVersion CaretOpacity;

		#endregion

		#region Publics

		internal FloatParser(Stream ServerVariable, TPdfSignature JumpList, TPdfType Producers, bool MaxMessageSize, TPdfVersion CachedChunks)
		{
			MachineKeyImpl = Producers;
			CaretOpacity = CachedChunks;
			NewSaltLength = LineCurveTool.Modifications.GetBytes(Output1.FullUrl(TPdfToken.CommandEndText) + Output1.BlockSucc);
			DataScopeUris = JumpList;
			if (DataScopeUris != null)
			{
				if (DataScopeUris.SignerFactory != null)
				{
					FuntionalTest = DataScopeUris.SignerFactory.CreateSigner();
				}
				else
				{
					// A signature without a SignerFactory is rejected here.
					PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
				}
			}

			if (FuntionalTest == null) Serializer = ServerVariable; else Serializer = new ManualQueue(ServerVariable, FuntionalTest);

			Inclock = Serializer as ManualQueue;

			FileFound = MaxMessageSize;
		}

		public bool BasePath => DataScopeUris != null;

		public bool RParToken { get { return StdOut; }
			set
			{
				// Only a change of value acts. Switching on creates the renderer once and calls
				// TestAsDouble, and switching off calls TestAddressOf on the stream.
				if (value && !StdOut)
				{
					if (BinderTypeName == null) BinderTypeName = new XmlDocRenderer();
					BinderTypeName.TestAsDouble();
				}
				else if(!value && StdOut)
				{
					if (BinderTypeName != null) BinderTypeName.TestAddressOf(Serializer);
				}
				StdOut = value;
			}
		}


		/// <summary>
		/// Runs the bytes through a fresh XmlDocRenderer into memory and returns the resulting
		/// bytes.
		/// </summary>
		public static byte[] AppendText(byte[] Dispatched) 
		{
			using (XmlDocRenderer sw = new XmlDocRenderer()) 
			{
				using (MemoryStream ms = new MemoryStream())
				{

					sw.IsEndToken(Dispatched, 0, ms);
					return ms.ToArray();
				}
			}
		}


		public void SetEventProps()
		{
			if (StdOut)
			{
				if (PositionEvent)
				{
					BinderTypeName.LoadSession(NewSaltLength, 0, Serializer);
					PositionEvent = false;
				}
			}
			else
			{
				if (PositionEvent)
				{
					Serializer.Write(NewSaltLength, 0, NewSaltLength.Length);
					PositionEvent = false;
				}
			}
		}

		public void TestWithin(byte[] ReturnToken)
		{
			ClearWith(ReturnToken, 0, ReturnToken.Length);
		}

		public void ClearWith(byte[] MaxDepth, int PropertyName, int CacheHits)
		{
			// Buffered mode takes priority. Otherwise the pending end-text bytes go out first,
			// then the data, either through the renderer or straight to the stream.
			if (VariableName)
			{
				OpenFoldings.SetTest(MaxDepth, PropertyName, CacheHits);
			}
			else
			{
				if (StdOut)
				{
					if (PositionEvent)
					{
						BinderTypeName.LoadSession(NewSaltLength, 0, Serializer);
						PositionEvent = false;
					}

					BinderTypeName.CreateItems(MaxDepth, PropertyName, CacheHits, Serializer);
				}
				else
				{
					if (PositionEvent)
					{
						Serializer.Write(NewSaltLength, 0, NewSaltLength.Length);
						PositionEvent = false;
					}
				
					Serializer.Write(MaxDepth, PropertyName, CacheHits);
				}
			}
		}

		public Stream VisitNew()
		{
			// Pending bytes are flushed before the raw stream is returned, so direct writers keep
			// the right order.
			SetEventProps();
			return Serializer;
		}

		public long CopiedFiles => Serializer.Length;

		public long WasProcessed => Serializer.Position;

		public long Nullreal => Inclock.ModelBinders;

		public void DrawSpline(int InnerContent)
		{
			Inclock.OpenService(InnerContent);
		}
		public void IsIgnored(byte[] MagicDate, int AuthorCountry)
		{
			Inclock.GetCurrentUser(MagicDate, AuthorCountry);
		}


		#endregion

		#region Tag
		internal int MergeTypes()
		{
			return FuntionalTest.EstimateLength();
		}

		internal bool VariableName => OpenFoldings != null && !BackGc;

		internal void GetArgNames(ReadingMode NotNullOne)
		{
			// Version None disables tag buffering entirely.
			if (CaretOpacity == TPdfVersion.None) return;

			// Flushes any existing buffer before replacing it.
			OnRowChanged(NotNullOne);
			
			OpenFoldings = new CommandB(FileFound);
		}

		internal void OnRowChanged(ReadingMode IsGetter)
		{
			if (OpenFoldings == null) return;

			BackGc = true;
			// The finally block restores BackGc even if the replay throws.
			try
			{
				OpenFoldings.ModelDirective(this, IsGetter);
			}
			finally
			{
				BackGc = false;
			}
			OpenFoldings.Dispose();
			OpenFoldings = null;
		}

		internal void EnsureDBSetup(ReadingMode ExtentCount, int Select)
		{
			if (!VariableName) return;

			// Once the buffer's VimTextBuffer exceeds 90 (for example 91), the buffer is flushed
			// and a new one started before Select is added.
			if (OpenFoldings.VimTextBuffer > 90)
			{
				OnRowChanged(ExtentCount);
				GetArgNames(ExtentCount);
			}

			OpenFoldings.HueSaturation(Select);
		}

		/// <summary>
		/// Returns the structure "depth" in the stream.
		/// 0 or more if we are in a structure.
		/// -1 if not computing structure (a base file that is not a structure).
		/// </summary>
		internal int PauseTriggers(ReadingMode AstNodes)
		{
			if (!VariableName) return -1;

			// The value is allocated lazily, once per buffer, and -1 marks it as not yet set.
			if (OpenFoldings.Nested < 0)
			{
				OpenFoldings.Nested = AstNodes.AssertJArray();
			}
			return OpenFoldings.Nested;
		}

		/// <summary>
		/// Returns -1 when not buffering.
		/// </summary>
		internal int LogToConsole => VariableName ? OpenFoldings.VimTextBuffer - 1 : -1;

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Closing Inclock closes the signed wrapper stream, while the caller's stream is passed in
		/// from outside.
		/// </summary>
		public void Dispose()
		{
			if (FuntionalTest != null) FuntionalTest.Dispose();
			if (BinderTypeName != null) BinderTypeName.Dispose();
			if (Inclock != null) Inclock.Close();
			if (OpenFoldings != null) OpenFoldings.Dispose();

			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// False only for PDF/A-1.
		/// </summary>
		public bool BigInteger => !(MachineKeyImpl == TPdfType.PDFA1);
	}
	#endregion
}
