/*
 * Wraps the PDF output stream and routes every byte written through it. Bytes go directly to the
 * stream, through a PInvokeInfo while CornerRadius is on, or into a CompatMixins collector while
 * one is active. When a signature is given, the stream is wrapped in a LayerPosition driven by a
 * signer from the signature's factory. A pending end-text command, flagged by CbStkMax, is written
 * just before the next direct output. Collectors are started with ExecuteAsGet, fed object numbers
 * with GetTextRun, and written out with CheckField.
 */
using System;
using System.IO;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal class SimpleObjectC: IDisposable
	{
		private readonly Stream Chunk0;
		[Borrower]
		private readonly LayerPosition ButtonCancel;

		private bool UseProperties;
		private PInvokeInfo DeltaBackoff;
		internal bool CbStkMax;
		/// <summary>
		/// End-text command plus newline, encoded once and written whenever CbStkMax is pending.
		/// </summary>
		private readonly byte[] HttpClient;

		private readonly TPdfSignature EmptyIndexMap;
		private readonly TPdfSigner Expiry;

		internal SimpleObjectC(Stream InXmlMode, TPdfSignature CreatingStream, TPdfType BeginRegexType, bool CanonicalID, TPdfVersion LastExtentSize)
		{
			CorILFrame = BeginRegexType;
			ReadOnlyS = LastExtentSize;
			HttpClient = TableItem.MockScheduler.GetBytes(TPdfTokens.GetString(TPdfToken.CommandEndText) + TPdfTokens.NewLine);

			EmptyIndexMap = CreatingStream;
			if (EmptyIndexMap != null)
			{
				if (EmptyIndexMap.SignerFactory != null)
				{
					Expiry = EmptyIndexMap.SignerFactory.CreateSigner();
				}
				else
				{
					PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
				}
			}

			// Without a signer, output goes straight to the given stream, and ButtonCancel is then
			// null.
			if (Expiry == null) Chunk0 = InXmlMode;
			else Chunk0 = new LayerPosition(InXmlMode, Expiry);

			ButtonCancel = Chunk0 as LayerPosition;
			MongoDefault = CanonicalID;
		}

		private readonly TPdfType CorILFrame;
		public bool OutputMode
		{
			get
			{
				return EmptyIndexMap != null;
			}
		}

		public bool CornerRadius
		{
			get { return UseProperties; }
			set
			{
				// Turning the mode on restarts the PInvokeInfo, and turning it off calls
				// MoreParens to finish into the stream. Setting the current value again does
				// nothing.
				if (value && !UseProperties)
				{
					if (DeltaBackoff == null)
						DeltaBackoff = new PInvokeInfo();
					DeltaBackoff.ClearForUpdate();
				}
				else if (!value && UseProperties && DeltaBackoff != null)
					DeltaBackoff.MoreParens(Chunk0);
				UseProperties = value;
			}
		}


		public static byte[] FromInt32(byte[] Participants)
		{
			using (PInvokeInfo bi = new PInvokeInfo())
			using (MemoryStream ms = new MemoryStream())
			{
				bi.BetterFunction(Participants, 0, ms);
				return ms.ToArray();
			}
		}

		public void TestHexInfo()
		{
			if (UseProperties)
			{
				if (CbStkMax)
				{
					DeltaBackoff.TestSerialize2(HttpClient, 0, Chunk0);
					CbStkMax = false;
				}
			}
			else
			{
				if (CbStkMax)
				{
					Chunk0.Write(HttpClient, 0, HttpClient.Length);
					CbStkMax = false;
				}
			}
		}

		public void GetRuleSet(byte[] MaxForwards)
		{
			VisitConstant(MaxForwards, 0, MaxForwards.Length);
		}

		public void VisitConstant(byte[] PoolSize, int StartTimeUtc, int CurrentObject)
		{
			// While a collector is active, bytes go to it and any pending end-text command stays
			// pending.
			if (EqualsKeyword)
			{
				IsTrue.OnEndRequest(PoolSize, StartTimeUtc, CurrentObject);
				return;
			}

			if (UseProperties)
			{
				if (CbStkMax)
				{
					DeltaBackoff.TestSerialize2(HttpClient, 0, Chunk0);
					CbStkMax = false;
				}
				DeltaBackoff.TestNaN(PoolSize, StartTimeUtc, CurrentObject, Chunk0);
			}
			else
			{
				if (CbStkMax)
				{
					Chunk0.Write(HttpClient, 0, HttpClient.Length);
					CbStkMax = false;
				}
				Chunk0.Write(PoolSize, StartTimeUtc, CurrentObject);
			}
		}

		public Stream ResetMode()
		{
			TestHexInfo();
			return Chunk0;
		}

		public long MainWindow
		{
			get { return Chunk0.Length; }
		}

		public long SnapshotTime
		{
			get { return Chunk0.Position; }
		}

		public long SelectNone
		{
			get { return ButtonCancel.ResolutionUsec; }
		}

		public void HwndHook(int StringA)
		{
			ButtonCancel.TryHandlePaste(StringA);
		}

		public void DownloadText(byte[] IsInUpdate, int WhenExpression)
		{
			ButtonCancel.SetItemSource(IsInUpdate, WhenExpression);
		}

		internal int ShouldMatch()
		{
			return Expiry.EstimateLength();
		}

		/// <summary>
		/// This is false while CheckField writes the collector out, so the collector's own object
		/// goes to the real stream instead of back into itself.
		/// </summary>
		internal bool EqualsKeyword { get { return IsTrue != null && !OffColumnStart; } }
		private CompatMixins IsTrue;
		private bool OffColumnStart;
		private readonly bool MongoDefault;

		private readonly TPdfVersion ReadOnlyS;

		internal void ExecuteAsGet(ArraySeq_bool FirstItem)
		{
			// With NoObjectStreams no collector is ever created, so EqualsKeyword stays false and
			// all output is direct.
			if (ReadOnlyS == TPdfVersion.NoObjectStreams) return;
			CheckField(FirstItem);
			IsTrue = new CompatMixins(MongoDefault);
		}

		internal void CheckField(ArraySeq_bool LengthInMeters)
		{
			if (IsTrue != null)
			{
				// The finally block clears the flag even if writing fails.
				OffColumnStart = true;
				try
				{
					IsTrue.SchedulePurge(this, LengthInMeters);
				}
				finally
				{
					OffColumnStart = false;
				}
				IsTrue.Dispose();
				IsTrue = null;
			}
		}

		internal void GetTextRun(ArraySeq_bool Minimum, int MonthlyToken)
		{
			if (!EqualsKeyword)
				return;

			// A collector is flushed once it holds 91 entries; for example, the 92nd object
			// becomes entry 0 of a fresh collector.
			if (IsTrue.AutoCreate > 90)
			{
				CheckField(Minimum);
				ExecuteAsGet(Minimum);
			}
			IsTrue.GetSqlName(MonthlyToken);
		}

		internal int GetBackend(ArraySeq_bool InheritsType)
		{
			if (!EqualsKeyword)
				return -1;
			// The collector's object id is reserved on first request and kept until the collector
			// is written out.
			if (IsTrue.InternalIpEnv < 0)
				IsTrue.InternalIpEnv = InheritsType.VerifyToken();
			return IsTrue.InternalIpEnv;
		}

		internal int DefaultSchema
		{
			get
			{
				if (!EqualsKeyword)
					return -1;

				// Index of the most recently added entry; it is -1 when no collector is active or
				// the collector is still empty.
				return IsTrue.AutoCreate - 1;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (Expiry != null) Expiry.Dispose();
			if (DeltaBackoff != null) DeltaBackoff.Dispose();
			if (ButtonCancel != null) ButtonCancel.Close();
			if (IsTrue != null) IsTrue.Dispose();
			System.GC.SuppressFinalize(this);
		}
		#endregion

		public bool Performers
		{
			// False only for PDFA1 output.
			get { return CorILFrame != TPdfType.PDFA1; }
		}
	}
}
