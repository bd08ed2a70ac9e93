/*
 * Wraps the output stream of a PDF writer, and InStates routes each write one of three ways: into
 * TypeUri while it is active, through the DynamicUtils instance while TypeSpec is on, or straight
 * to the stream. When a signature is given, the stream is wrapped in a ResultHelper that feeds the
 * signer, and the signing members work through it. SelectForLock marks IsForced as pending, and it
 * is written ahead of the next stream write or by CreateScanner. IsBetween starts TypeUri, and
 * GetSymReader flushes it back through this instance.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal class RefundStatus : IDisposable
		{
		private readonly Stream ClaimedIdLabel;
		[Borrower]private readonly ResultHelper ParentModule;
		private bool NodeContent;
		private DynamicUtils MaxReadCount;
		internal bool SelectForLock;
		private readonly byte[] IsForced;
		private readonly TPdfSignature OpenIdProvider;
		private readonly TPdfSigner Unresolved;
		private readonly TPdfType IsEnumerated;
		private NLogXmlElement TypeUri;
		private bool SocketTimeout;
		private readonly bool MockModule2;
		private readonly TPdfVersion Constructed;

		internal RefundStatus(Stream TryToken, TPdfSignature Whatever, TPdfType MenuIcon, bool IsInt32, TPdfVersion InDocument)
		{
			IsEnumerated = MenuIcon;
			Constructed = InDocument;
			// IsForced is built once from the CommandEndText token and SchemaScope.DurableField,
			// and it is written only when SelectForLock is set.
			IsForced = MisfireJob.RecOEM.GetBytes(TPdfTokens.GetString(TPdfToken.CommandEndText) + SchemaScope.DurableField);

			OpenIdProvider = Whatever;
			if (OpenIdProvider != null)
			{
				if (OpenIdProvider.SignerFactory == null)
				{
					PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
				}
				Unresolved = OpenIdProvider.SignerFactory.CreateSigner();
			}

			// With a signer, every byte passes through ResultHelper on its way out. ParentModule
			// is null when unsigned, so the signing members below need a signature.
			ClaimedIdLabel = Unresolved == null? (Stream)TryToken: new ResultHelper(TryToken, Unresolved);
			ParentModule = ClaimedIdLabel as ResultHelper;
			MockModule2 = IsInt32;
		}

		public bool DropDatabase
		{
			get
			{
				return OpenIdProvider != null;
			}
		}

		public bool TypeSpec
		{
			get
			{
				return NodeContent;
			}

			set
			{
				// Switching on starts the DynamicUtils instance, which is created once and reused.
				// Switching off calls GetAliases to push its remaining output to the stream.
				// Setting the current value again does nothing.
				if (value && !NodeContent)
				{
					MaxReadCount ??= new DynamicUtils();
					MaxReadCount.AfterTestRun();
				}
				else if (!value && NodeContent && MaxReadCount != null)
				{
					MaxReadCount.GetAliases(ClaimedIdLabel);
				}

				NodeContent = value;
			}
		}

		public static byte[] CompilePrelude(byte[] BinaryNull)
		{
			using DynamicUtils cf = new DynamicUtils();
			using MemoryStream opt = new MemoryStream();
			cf.TestFeeze(BinaryNull,0,opt);
			return opt.ToArray();
		
		}

		/// <summary>
		/// Writes the pending IsForced bytes, if any, by the route data would take, except that it
		/// never diverts to TypeUri.
		/// </summary>
		public void CreateScanner()
		{
			if (NodeContent)
			{
				if (SelectForLock)
				{
					MaxReadCount.InsertCalendar(IsForced,0,ClaimedIdLabel);
					SelectForLock = false;
				}
			}
			else
			{
				if (SelectForLock)
				{
					ClaimedIdLabel.Write(IsForced,0 , IsForced.Length);
					SelectForLock = false;
				}
			}
		}

		public void WordBoundary5(byte[] SelectionPath)
		{
			InStates(SelectionPath, 0, SelectionPath.Length);
		}

		public void InStates(byte[] UnderlyingName, int Quoting, int Pooled)
		{
			// While TypeUri is active, all bytes go there, and a pending IsForced stays pending
			// until a later stream write.
			if (XrdsUrl)
			{
				TypeUri.CreatePoints(UnderlyingName, Quoting, Pooled); 
				return;
			}

			if (NodeContent)
			{
				if (SelectForLock)
				{
					MaxReadCount.InsertCalendar(IsForced, 0, ClaimedIdLabel);
					SelectForLock = false;
				}
				MaxReadCount.Disjunction(UnderlyingName,Quoting, Pooled, ClaimedIdLabel);
			}
			else
			{
				if (SelectForLock)
				{
					ClaimedIdLabel.Write(IsForced, 0 , IsForced.Length);
					SelectForLock = false;
				}
				ClaimedIdLabel.Write(UnderlyingName, Quoting, Pooled);
			}
		}

		public Stream UseAlias()
		{
			CreateScanner();
			return ClaimedIdLabel;
		}

		public long SelectionBrush
		{
			get
			{
				return ClaimedIdLabel.Length; 
			}
		}
		
		public long AfterMap
		{
			get
			{
				return ClaimedIdLabel.Position; 
			}
		}

		public long TrackingLink
		{
			get
			{
				// Valid only with a signer, as are TestMinute, TestMySql10 and AddBaseTypes,
				// because ParentModule and Unresolved are null otherwise.
				return ParentModule.Updateable;
			}
		}

		public void TestMinute(int Before)
		{
			ParentModule.TestOneDouble(Before);
		}

		public void TestMySql10(byte[] ChunkNumber, int SnapshotAge)
		{
			ParentModule.PopToken(ChunkNumber, SnapshotAge);
		}

		internal int AddBaseTypes()
		{
			return Unresolved.EstimateLength();
		}

		internal bool XrdsUrl
		{
			get
			{
				// SocketTimeout is set while GetSymReader flushes TypeUri, so whatever
				// BuildIntroCard writes through this instance reaches the stream instead of
				// TypeUri.
				return TypeUri != null && !SocketTimeout;
			}
		}

		internal void IsBetween(TokenRegistry SharedSet)
		{
			// For PDF 1.4, TypeUri is never created, so XrdsUrl stays false and writes go straight
			// out.
			if (Constructed == TPdfVersion.Pdf14) return;
			GetSymReader(SharedSet);
			TypeUri = new NLogXmlElement(MockModule2);
		}

		internal void GetSymReader(TokenRegistry AutoPostBack)
		{
			if (TypeUri != null)
			{
				SocketTimeout = true;
				try
				{
					TypeUri.BuildIntroCard(this, AutoPostBack);
				}
				finally
				{
					SocketTimeout = false;
				}
				TypeUri.Dispose();
				TypeUri = null;
			}
		}

		internal void SetPooled(TokenRegistry BlobName, int OperationId)
		{
			if (!XrdsUrl) return; 

			// Once TypeUri.TestDataFile exceeds 90, the current TypeUri is flushed and a new one
			// is started before OperationId is recorded.
			if (TypeUri.TestDataFile > 90)
			{
				GetSymReader(BlobName);
				IsBetween(BlobName);
			}
			TypeUri.VerifyMatchIs(OperationId);
		}

		internal int LeftJoin(TokenRegistry ContentPreview)
		{
			if (!XrdsUrl) return -1;
			if (TypeUri.Orderer < 0) TypeUri.Orderer = ContentPreview.BindWhere();
			return TypeUri.Orderer;
		}

		internal int OpenImpl
		{
			get
			{
				if (!XrdsUrl) return -1;
				return TypeUri.TestDataFile - 1;
			}
		}

		/// <summary>
		/// The stream given to the constructor is not closed here; ParentModule.Close only releases
		/// ResultHelper's own buffer.
		/// </summary>
		public void Dispose()
		{
			Unresolved?.Dispose();
			MaxReadCount?.Dispose();
			ParentModule?.Close();
			TypeUri?.Dispose();
			GC.SuppressFinalize(this);
		}

		public bool MetaObject
		{
			get
			{
				return !(IsEnumerated == TPdfType.PDFA1);
			}
		}
		}
	}
