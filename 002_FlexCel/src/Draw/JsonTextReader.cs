/*
 * Reduces a set of 24-bit RGB colors to a limited palette with an octree of depth Ckfinite. Colors
 * are fed one at a time through AddOrReplace, and each one descends the tree one bit per level
 * until it reaches a leaf, where its channels are summed. CreateProperty then repeatedly merges
 * the deepest reducible node until the leaf count fits the requested size, and emits one averaged
 * color per leaf, numbering the leaves in tree order. PushObject maps a color to that palette
 * index, so it only gives meaningful results after CreateProperty has run. The tree shares its
 * leaf count, per-level node lists and last-used leaf with the outer class.
 */
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Draw
{
	internal class JsonTextReader
	{
		private NullProcessor Alterations;
		private int Engine;
		private NullProcessor[] Input;
		/// <summary>
		/// Bit masks indexed by tree level: level 0 tests the most significant bit of each channel,
		/// level 7 the least.
		/// </summary>
		private static readonly int[] InvokeAccessor = new int[] {0x80, 0x40, 0x20, 0x10, 0x08, 0x4, 0x2, 0x1};

		private int Ckfinite;

		/// <summary>
		/// One octree node: a leaf accumulates a pixel count and channel sums, while an inner node
		/// holds eight children and sits in a per-level linked list of nodes that can be merged.
		/// </summary>
		protected class NullProcessor
		{
			private bool FrontModel;
			private uint Field1;
			private ulong OriginalMargin;
			private ulong OutputModel;
			private ulong IsHidden;
			private NullProcessor[] ShiftLeftRole;
			private NullProcessor FieldMarshals;
			private int InEmacs;		

			public NullProcessor(int SerializeJson, int PropertyMap, JsonTextReader Longitude)
			{
				// A node becomes a leaf when its level equals the maximum depth; a leaf raises the
				// owner's leaf count, and an inner node is pushed onto the front of its level's
				// list so the most recently created node is merged first.
				FrontModel = SerializeJson == PropertyMap;
				OriginalMargin = OutputModel = IsHidden = 0;
				Field1 = 0;
				
				if (FrontModel)
				{
					Longitude.IsGenericTask++;
					FieldMarshals = null;
					ShiftLeftRole = null;
				}
				else
				{
					FieldMarshals = Longitude.TiltFactor[SerializeJson]; 
					Longitude.TiltFactor[SerializeJson] = this;
					ShiftLeftRole = new NullProcessor[8];
				}
			}
			
			/// <summary>
			/// Inserts a color below this node: a leaf adds it to its sums and remembers itself as
			/// the last leaf, while an inner node picks a child and creates it on demand.
			/// </summary>
			public void GdkColorAlpha(int RemoveAccessor, int BehaviorId, int TargetType, JsonTextReader DateTimeField)
			{
				if (FrontModel)
				{
					GetOnWindows(RemoveAccessor);
					DateTimeField.GetLoggerFor(this);
					return;
				}

				// The child index packs one bit per channel as red-green-blue; for example, at
				// level 0 color 0xFF8000 gives red 1, green 1 and blue 0, which is index 6.
				int SourceColumn = 7 - TargetType;
				int HttpPortJson = 
					(((RemoveAccessor >> 16 & 0xFF & InvokeAccessor[TargetType]) >> SourceColumn << 2) | 
					 ((RemoveAccessor >> 8 & 0xFF & InvokeAccessor[TargetType]) >> SourceColumn << 1) |
					 ((RemoveAccessor & 0xFF & InvokeAccessor[TargetType]) >> (SourceColumn))) ;

				NullProcessor NodeNames = ShiftLeftRole[HttpPortJson];
				if (NodeNames == null)
				{
					NodeNames = new NullProcessor(TargetType + 1, BehaviorId, DateTimeField);
					ShiftLeftRole[HttpPortJson] = NodeNames;
				}

				NodeNames.GdkColorAlpha(RemoveAccessor, BehaviorId, TargetType + 1, DateTimeField);

			}
			

			#region Properties
			public NullProcessor Algorithm
			{
				get {return FieldMarshals;}
				set {FieldMarshals = value;}
			}

			public NullProcessor[] PageLocation
			{
				get {return ShiftLeftRole;}
			}
			#endregion

			/// <summary>
			/// Merges all children into this node by adding their sums and counts, then turns it
			/// into a leaf; it returns the number of leaves removed, which is one less than the
			/// number of children.
			/// </summary>
			public int Detach()
			{
				OriginalMargin = OutputModel = IsHidden = 0;
				int A = 0;
				for (int B = 0; B < 8; B ++)
				{
					if (ShiftLeftRole[B] != null)
					{
						OriginalMargin = OriginalMargin + ShiftLeftRole[B].OriginalMargin;
						OutputModel = OutputModel + ShiftLeftRole[B].OutputModel;
						IsHidden = IsHidden + ShiftLeftRole[B].IsHidden;
						Field1 = Field1 + ShiftLeftRole[B].Field1;
						A ++;
						ShiftLeftRole[B] = null;
					}
				}

				FrontModel = true;
				return A - 1;
			}

			/// <summary>
			/// Walks the tree in child order, giving each leaf the next palette index from JobType
			/// and appending its average color.
			/// </summary>
			public void AddCookie(List<TUIColor> IsMetaData, ref int JobType)
			{
				if (FrontModel)
				{
					InEmacs = JobType++;
					// The average is each channel sum divided by the pixel count; a leaf with sums
					// 510, 0, 255 over 2 pixels yields (255, 0, 127).
					IsMetaData.Add(TUIColor.FromArgb((int)(OriginalMargin / Field1), (int)(OutputModel / Field1), (int)(IsHidden / Field1)));
				}
				else
				{
					for (int A = 0; A < 8; A ++)
					{
						if (ShiftLeftRole[A] != null)
						{
							ShiftLeftRole[A].AddCookie(IsMetaData, ref JobType);
						}
					}
				}
			}

			/// <summary>
			/// Follows the same bit path as insertion down to a leaf and returns the palette index
			/// that AddCookie stored there.
			/// </summary>
			public int AddressOf(int SQLite, int JobDataMap)
			{
				int RuleValue = InEmacs;
				if (!FrontModel)
				{
					int Stride = 7 - JobDataMap;
					int ProcessorTranslation = 
						(((SQLite >> 16 & 0xFF & InvokeAccessor[JobDataMap]) >> Stride << 2) | 
						((SQLite >> 8 & 0xFF & InvokeAccessor[JobDataMap]) >> Stride << 1) |
						((SQLite & 0xFF & InvokeAccessor[JobDataMap]) >> (Stride)));

					// A missing child means the color was never inserted, which is reported as an
					// internal error.
					if (ShiftLeftRole[ProcessorTranslation] != null)
						RuleValue = ShiftLeftRole[ProcessorTranslation].AddressOf(SQLite, JobDataMap + 1);
					else
						FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				return RuleValue;
			}
			
			/// <summary>
			/// Counts one pixel and adds its red, green and blue bytes to the running sums; ulong
			/// sums keep large pixel counts from overflowing.
			/// </summary>
			public void GetOnWindows(int Tracking)
			{
				Field1 ++;
				OriginalMargin = OriginalMargin + (ulong)((Tracking >> 16) & 0xFF);
				OutputModel = OutputModel + (ulong)((Tracking >> 8) & 0xFF);
				IsHidden = IsHidden + (ulong)((Tracking & 0xFF));
			}

		}

		public JsonTextReader(int Nested)
		{
			Ckfinite = Nested;
			Engine = 0;
			// Nine slots hold one reducible-node list for each level from 0 to 8.
			Input = new NullProcessor[9];
			Alterations = new NullProcessor(0, Ckfinite, this);
			QuitRequested = 0;		
			HttpPortJson = null;
		}

		private int QuitRequested;
		/// <summary>
		/// Adds one color, using a shortcut when it repeats the previous one: the remembered leaf
		/// is updated directly, skipping the descent.
		/// </summary>
		public void AddOrReplace(int RangeStop)
		{
			if (QuitRequested == RangeStop)
			{
				if (HttpPortJson == null)
				{ 
					QuitRequested = RangeStop;
					Alterations.GdkColorAlpha(RangeStop, Ckfinite, 0, this);
				}
				else
					HttpPortJson.GetOnWindows(RangeStop);
			}
			else
			{
				QuitRequested = RangeStop;
				Alterations.GdkColorAlpha(RangeStop, Ckfinite, 0, this);
			}
		}

		/// <summary>
		/// Merges one node at the deepest level below the leaves that still has a reducible node,
		/// then unlinks it and subtracts the leaves removed.
		/// </summary>
		public void Process32First()
		{
			int ToDo = Ckfinite - 1;
			while (ToDo > 0 && Input[ToDo] == null)
				ToDo --;
			NullProcessor SceneView = Input[ToDo];
			Input[ToDo] = SceneView.Algorithm;
			Engine -= SceneView.Detach();
			// The remembered leaf is cleared because the merge may have folded it into its parent,
			// so the next repeated color must descend again.
			HttpPortJson=null;
		}

		public int IsGenericTask
		{
			get {return Engine;}
			set {Engine = value;}
		}

		protected NullProcessor[] TiltFactor
		{
			get {return Input;}
		}

		private NullProcessor HttpPortJson;
		protected void GetLoggerFor(NullProcessor Scores)
		{
			HttpPortJson = Scores;
		}

		/// <summary>
		/// Merges until at most Notifications leaves remain, then builds the palette with one entry
		/// per remaining leaf.
		/// </summary>
		public List<TUIColor> CreateProperty(int Notifications)
		{
			while (IsGenericTask > Notifications)
				Process32First();

			List<TUIColor> NumberToTake = new List<TUIColor>(IsGenericTask);
			
			int Nested = 0;
			Alterations.AddCookie(NumberToTake, ref Nested);
			return NumberToTake;
		}



		public int PushObject(int Notnull)
		{
			return Alterations.AddressOf(Notnull, 0);
		}



	}


}
