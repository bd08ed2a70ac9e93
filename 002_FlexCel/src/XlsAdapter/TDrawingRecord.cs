/*
 * Base for drawing records read from and written to the xls stream. The constructor copies a
 * header's Pre, Id and Size into IsAssigned, Applied and OsFlavor. ExtensionsOnly counts the
 * loaded bytes, so AddMatcher reports a record complete only when the two match. Saving goes
 * through TestAddGet and the static chunk helpers, which break data at 8224 bytes minus a header
 * size and open a continuation through DummyTool at each boundary. Copying clones a record with
 * MemberwiseClone and stores the clone under the copy's exporter token, so children can find their
 * parent's clone through RehabService.
 */
namespace FlexCel.XlsAdapter
{
	internal abstract class TDrawingRecord : System.IComparable<TDrawingRecord>
	{
		protected TContainerRecord TheContentType;

		protected TDrawingContext InlineField;

		protected TDrawingGroupCache  NullRoleId;

		internal int IsAssigned;

		internal int Applied;

		internal int OsFlavor;

		internal int ExtensionsOnly;

		/// <summary>
		/// Unlimited holds this record's latest clone and EButton the exporter token it was made
		/// under; RehabService checks them as a pair.
		/// </summary>
		private TDrawingRecord Unlimited;

		private TgaExporter EButton;

		abstract internal void VerifyMembers(byte[] data);


		internal TDrawingRecord(TDrawingRecordHeader header, TDrawingGroupCache  owner, TDrawingContext context, TContainerRecord parent) 
		{
			ExtensionsOnly = 0;
			if (header != null)
			{
				// A size above int.MaxValue makes this checked cast throw OverflowException, and a
				// null header leaves all three fields at 0.
				OsFlavor = checked((int)header.Size);
				Applied = header.Id;
				IsAssigned = header.Pre;
			}
			NullRoleId = owner;
			InlineField = context;
			TheContentType = parent;		
		}


		virtual protected TDrawingRecord GetTestBitmap(int firstValue, int secondValue, TDrawingContext context, TDrawingGroupCache  owner, TCopyContext workflow) 
		{
			// The shallow copy still shares every other reference field; only owner, context and
			// parent are replaced. The parent becomes the parent's clone from the same copy if one
			// exists, else stays the original parent.
			TDrawingRecord clone = (TDrawingRecord)this.MemberwiseClone();
			clone.NullRoleId = owner;
			clone.InlineField = context;
			clone.TheContentType = null;
			if (this.TheContentType != null)
			{
				if (this.TheContentType.RehabService(workflow.pe947f8320cda4ca183d6aaeee8c2db0a) != null)
				{
					clone.TheContentType = (TContainerRecord)this.TheContentType.RehabService(workflow.pe947f8320cda4ca183d6aaeee8c2db0a);
				}
				else
				{
					clone.TheContentType = this.TheContentType;
				}
			}
			this.Unlimited = clone;
			this.EButton = workflow.pe947f8320cda4ca183d6aaeee8c2db0a;
			return clone;
		}


		internal virtual TContainerRecord Parent
		{
			get
			{
				return this.TheContentType;
			}
			set
			{
				this.TheContentType = value;
			}
		}


		virtual internal void Close2()
		{
		}


		virtual internal void CastAndInvoke(FlexCel.Core.ExcelFile workbook)
		{
		}


		internal TDrawingRecord RehabService(TgaExporter exporter)
		{
			// A different exporter means the stored clone belongs to another copy, so it is
			// dropped and null is returned.
			if (this.EButton != exporter)
			{
				this.Unlimited = null;
			}
			return this.Unlimited;
		}

		/// <summary>
		/// Example with headerSize 4, so the limit is 8220: position 8000 plus count 500 gives
		/// 8500, which wraps to 280. totalSize grows by 500 plus 8 for the new chunk's header, and
		/// OpenAssembly is called once for a full 8220-byte chunk.
		/// </summary>
		protected static void GetDataFields(ref int position, int count, ref int totalSize, DummyTool tool, int recordId, int headerSize)
		{
			if (position > checked(8224 - headerSize))
			{
				XlsMessages.ThrowException(XlsErr.ErrInternal);
			}
			position = checked(position + count);
			totalSize = checked(totalSize + count);
			while (position > checked(8224 - headerSize))
			{
				position = checked(position - (8224 - headerSize));
				totalSize = checked(totalSize + (4 + headerSize));
				if (tool != null)
				{
					tool.OpenAssembly(recordId, checked(8224 - headerSize));
				}
			}
		}

		/// <summary>
		/// The writer's position may reach tool.ComputeWidth() but never pass it; on reaching it, a
		/// new record header is written and UpdateHash is called.
		/// </summary>
		protected static void GetBaseMethod(IXlsStreamWriter writer, TSaveData applicable, DummyTool tool)
		{
			if (writer.yb6f990049d2e49088d77bc784cedeed5 > tool.ComputeWidth())
			{
				XlsMessages.ThrowException(XlsErr.ErrInternal);
			}
			if (writer.yb6f990049d2e49088d77bc784cedeed5 == tool.ComputeWidth())
			{
				TDrawingRecord.GetSentences4(writer, applicable, tool);
				tool.UpdateHash();
			}
		}

		private static void GetSentences4(IXlsStreamWriter writer, TSaveData applicable, DummyTool tool)
		{
			checked
			{
				writer.MakeVariable((ushort)tool.y2ab6bbc90b8e4b94a598eefeb80b53c4, (ushort)tool.yb424f94da9b54db19caf2ac3caaedf4e);
			}
			writer.CreatePush(tool.b88abe452e5c14343b1468d4ac4409396, tool.AutoShow());
		}

		/// <summary>
		/// Returns bits 4 to 15 of Pre, while FindTypeMember returns the low four bits; for Pre
		/// 0x0F they give 0 and 15.
		/// </summary>
		protected int PeekFirst()
		{
			return (IsAssigned >> 4) & 4095;
		}

		protected int FindTypeMember()
		{
			return IsAssigned & 15;
		}


		internal virtual bool ReadTestData()
		{
			return false;
		}

		internal virtual byte[] ImportSpan()
		{
			return null;
		}

		internal virtual void TestAddGet(IXlsStreamWriter writer, TSaveData applicable, DummyTool tool)
		{
			// A record whose loaded bytes fall short of its announced size cannot be written.
			if (!this.AddMatcher())
			{
				XlsMessages.ThrowException(XlsErr.ErrEscherNotLoaded, new object[0]);
			}
			// The header's size excludes its own 8 bytes, so the default ToPerson of 8 gives size
			// 0.
			TDrawingRecordHeader header = new TDrawingRecordHeader(this.IsAssigned, this.Applied, checked(this.ToPerson() - 8L));
			TDrawingRecord.GetBaseMethod(writer, applicable, tool);
			int remaining = checked((int)(tool.ComputeWidth() - writer.yb6f990049d2e49088d77bc784cedeed5));
			// If the 8 header bytes straddle a chunk boundary, for example with 3 bytes remaining,
			// the first 3 are written, a new chunk is started, and then the other 5 follow.
			if (header.Length > remaining)
			{
				writer.CreatePush(header.Data, remaining);
				TDrawingRecord.GetBaseMethod(writer, applicable, tool);
				writer.ResetVisited(header.Data, remaining, checked(header.Length - remaining));
				return;
			}
			writer.CreatePush(header.Data, header.Length);
		}

		internal static TDrawingRecord CallInGuard(TDrawingRecord source, int firstValue, int secondValue, TDrawingContext context, TDrawingGroupCache owner, TCopyContext workflow)
		{
			if (source == null)
			{
				return null;
			}
			return source.GetTestBitmap(firstValue, secondValue, context, owner, workflow);
		}

		internal virtual long ToPerson()
		{
			return 8L;
		}

		internal virtual bool AddMatcher()
		{
			// ExtensionsOnly above OsFlavor means more bytes were counted than the header
			// announced, and this is raised as an internal error.
			if (this.ExtensionsOnly > this.OsFlavor)
			{
				XlsMessages.ThrowException(XlsErr.ErrInternal);
			}
			return this.OsFlavor == this.ExtensionsOnly;
		}

		internal virtual bool InsertAll(ref TAwaitedObjectRecord state)
		{
			{
				// The base default sets SlotToken and returns false; TClientTextBox overrides it.
				state = TAwaitedObjectRecord.SlotToken;
			}
			return false;
		}

		internal virtual void CountRead(TObjectData target, bool flag)
		{
			XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
		}

		internal virtual void RunImmortal(FlexCel.Core.ExcelFile workbook, ref int position, ref int totalSize, ref int pendingId, DummyTool tool, int recordId, int headerSize)
		{
			// A pending record id first has its chunk opened at the current position and 4 header
			// bytes counted. Counting then restarts at 0 with pendingId -1, and the record's own 8
			// header bytes follow.
			if (pendingId > 0)
			{
				if (tool != null)
				{
					tool.OpenAssembly(pendingId, position);
				}
				totalSize = checked(totalSize + 4);
				position = 0;
				pendingId = -1;
			}
			TDrawingRecord.GetDataFields(ref position, 8, ref totalSize, tool, recordId, headerSize);
		}

        internal virtual void GetBottom(FlexCel.Core.TXlsCellRange range, int firstValue, int secondValue, TCopyContext workflow, bool flag)
		{
		}

		internal virtual void NewString(FlexCel.Core.TXlsCellRange range, int firstValue, int secondValue, TCopyContext workflow)
		{
		}

		virtual internal void TestTicks(string first, string second)
		{
		}
		internal TDrawingRecord SanityTest()
		{
			// Climbs parents until it reaches the record whose parent is Payment. Returns null if
			// the chain ends first, and this record itself when there is no context.
			TDrawingRecord current = this;
			if (InlineField == null)
			{
				return current;
			}
			while (current != null && current.TheContentType != InlineField.Payment)
			{
				current = current.TheContentType;
			}
			return current;
		}

		internal virtual T GetListRoot<T>() where T : TDrawingRecord
		{
			return default(T);
		}

		internal PreludeScript ReadRandomJson()
		{
			if (InlineField == null)
			{
				return null;
			}
			return InlineField.Payment;
		}

		internal TDrawingRecord GetModuleName(int firstValue, int secondValue, TCopyContext workflow)
		{
			// Needs both Payment and a top-level ancestor. The ancestor is cloned and handed to
			// Payment.CommandCaches, then this record's own clone is looked up by the copy's
			// token, which gives null if none was recorded.
			if (InlineField.Payment == null || SanityTest() == null)
			{
				XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
			}
			InlineField.Payment.CommandCaches.UnDeleteFolder(TDrawingRecord.CallInGuard(SanityTest(), firstValue, secondValue, InlineField, NullRoleId, workflow));
			return RehabService(workflow.pe947f8320cda4ca183d6aaeee8c2db0a);
		}


		internal virtual int HasExplicit(TDrawingRecord other)
		{
			// Orders by Applied, then IsAssigned, then OsFlavor; a null other returns -1, so this
			// record sorts before null.
			if (other == null)
			{
				return -1;
			}
			if (Applied < other.Applied)
			{
				return -1;
			}
			if (Applied > other.Applied)
			{
				return 1;
			}
			if (IsAssigned < other.IsAssigned)
			{
				return -1;
			}
			if (IsAssigned > other.IsAssigned)
			{
				return 1;
			}
			if (OsFlavor < other.OsFlavor)
			{
				return -1;
			}
			if (OsFlavor > other.OsFlavor)
			{
				return 1;
			}
			return 0;
		}
		#region IComparable Members

		#pragma warning disable 1591

        /// <summary>
        /// Applies the same comparison to an untyped object; a non-record becomes null through the
        /// as cast and gets -1.
        /// </summary>
        public int WriteDateTime(object obj)
		{
			return this.HasExplicit(obj as TDrawingRecord);
		}

		public int CompareTo(TDrawingRecord other)
		{
			return this.HasExplicit(other);
		}

		#pragma warning restore 1591

		#endregion

		internal virtual bool RemoveEnd()
		{
			return false;
		}

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal TContainerRecord d563a5293f58145e9bd3f9a41d0d93c5b { get { return Parent; } }
		#endregion
	}
}
