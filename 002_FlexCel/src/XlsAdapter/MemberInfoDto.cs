/*
 * Indexes rectangles in a four-way spatial tree, so that point and rectangle queries visit only
 * nearby items. Each item gives inclusive bounds: Unchanged and IfPossible are its minimum x and
 * y, and AsymmetricKey and Roles are its maximum x and y. A node starts as a leaf that holds items
 * in InlineObjects. When the tenth item arrives, the node snaps its bounds to a power-of-two
 * square and moves each item into the quadrant child that wholly contains it; items that cross a
 * midline stay in SpeedOrders. Inserting outside an internal node's bounds builds a new parent, so
 * callers must keep the node that GetMessageById returns as the root.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Note that this class is internal, and we do not guarantee its stability in the future.
	/// </summary>
	/// <typeparam name="T">Type of objects stored in the tree</typeparam>
	internal class MemberInfoDto<T> where T : AlphaFixture
	{
		/// <summary>
		/// A leaf splits when its count reaches this value, that is, on the tenth insert.
		/// </summary>
		private const int NormalState = 10;//should be multiple of two. Not too high to lose too much memory in leaves not complete, not too low to have to create too many nodes.
		/// <summary>
		/// Inclusive node bounds. After TestCNoId they form a square whose side is a power of two,
		/// aligned to a multiple of that side.
		/// </summary>
		private int MinX, MinY;
		private int MaxX, MaxY;

		/// <summary>
		/// Holds the items an internal node keeps because they cross a midline or cannot be split
		/// further, plus the item that caused a new parent to be built; every query that reaches
		/// the node scans them.
		/// </summary>
		private List<T> SpeedOrders;
		/// <summary>
		/// Leaf storage, filled from index 0, with SdkVersion entries in use; null marks the node
		/// as internal.
		/// </summary>
		private T[] InlineObjects;
		private int SdkVersion;

		/// <summary>
		/// Quadrant children split at the FromInt64 midpoints: Route is low x and low y,
		/// NormalModeImpl is low x and high y, Annotation is high x and low y, and Calltype is high
		/// x and high y.
		/// </summary>
		private MemberInfoDto<T> Route;
		private MemberInfoDto<T> NormalModeImpl;
		private MemberInfoDto<T> Annotation;
		private MemberInfoDto<T> Calltype;

		/// <summary>
		/// Starts a leaf whose bounds are exactly the first item's box.
		/// </summary>
		public MemberInfoDto(T UserStateId)
		{
			InlineObjects = new T[NormalState];
			InlineObjects[0] = UserStateId;
			SdkVersion = 1;

			MinX = UserStateId.Unchanged;
			MinY = UserStateId.IfPossible;
			MaxX = UserStateId.AsymmetricKey;
			MaxY = UserStateId.Roles;
		}

		/// <summary>
		/// Starts a leaf whose bounds come from the parent's quadrant rather than from the item.
		/// </summary>
		public MemberInfoDto(T BinaryValue, int CorEval, int HasFiles, int MetaInfo, int BaseAddress)
		{
			InlineObjects = new T[NormalState];
			InlineObjects[0] = BinaryValue;
			SdkVersion = 1;

			MinX = CorEval;
			MinY = HasFiles;
			MaxX = MetaInfo;
			MaxY = BaseAddress;
		}

		/// <summary>
		/// Builds a parent above HasInput when DataPath does not fit inside it. The bounds are the
		/// union of both, snapped by TestCNoId, and DataPath goes into SpeedOrders. HasInput
		/// becomes the single child whose quadrant wholly holds it.
		/// </summary>
		public MemberInfoDto(T DataPath, MemberInfoDto<T> HasInput)
		{
			MinX = DataPath.Unchanged;
			MinY = DataPath.IfPossible;
			MaxX = DataPath.AsymmetricKey;
			MaxY = DataPath.Roles;


			OnCopy(HasInput);
			TestCNoId();

			SpeedOrders = new List<T> { DataPath };

			FromInt64(out int midX, out int midY);
			if (HasInput.MaxY <= midY)
			{
				if (HasInput.MaxX <= midX) { Route = HasInput; return; }
				if (HasInput.MinX > midX) { Annotation = HasInput; return; }
			}
			else if (HasInput.MinY > midY)
			{
				if (HasInput.MaxX <= midX) { NormalModeImpl = HasInput; return; }
				if (HasInput.MinX > midX) { Calltype = HasInput; return; }
			}
			// Reached only when HasInput crosses a midline of the snapped square; it is reported
			// as XlsErr.ErrInternal.
			ClientType.NewObjectId(XlsErr.ErrInternal);
		}

		internal MemberInfoDto<T> GetMessageById(T NewIntent)
		{
			if (InlineObjects != null)
			{
				InlineObjects[SdkVersion] = NewIntent;
				SdkVersion++;

				// A leaf grows its bounds to fit any item, so inserting into a leaf always returns
				// the leaf itself.
				if (NewIntent.Unchanged < MinX) MinX = NewIntent.Unchanged;
				if (NewIntent.IfPossible < MinY) MinY = NewIntent.IfPossible;
				if (NewIntent.AsymmetricKey > MaxX) MaxX = NewIntent.AsymmetricKey;
				if (NewIntent.Roles > MaxY) MaxY = NewIntent.Roles;

				// The bounds must be snapped before GetBody computes the midpoints, and SdkVersion
				// is reset only afterwards because GetBody loops over that count.
				if (SdkVersion < NormalState) return this;
				TestCNoId();
				GetBody();
				SdkVersion = 0;
				InlineObjects = null;
				return this;
			}

			// This is a whole-box containment test, so an item that only partly overlaps the node
			// also gets a new parent.
			if (NewIntent.Unchanged >= MinX && NewIntent.AsymmetricKey <= MaxX && NewIntent.IfPossible >= MinY && NewIntent.Roles <= MaxY)
			{
				FromInt64(out int midX, out int midY);
				GetRegions(midX, midY, NewIntent);
				return this;
			}
			return new MemberInfoDto<T>(NewIntent, this);
		}

		private void GetBody()
		{
			FromInt64(out int midX, out int midY);
			for (int i = 0; i < SdkVersion; i++)
			{
				T curItem = InlineObjects[i];
				GetRegions(midX, midY, curItem);
			}
		}

		/// <summary>
		/// A node with zero width or zero height cannot be split, so its items stay in SpeedOrders.
		/// An item that ends exactly on a midpoint goes to the low side, because the quadrants are
		/// min..mid and mid+1..max.
		/// </summary>
		private void GetRegions(int StepRanges, int DeviceType, T TheTextBox)
		{
			if (MaxX > MinX && MaxY > MinY)
			{
				if (TheTextBox.Roles <= DeviceType)
				{
					if (TheTextBox.AsymmetricKey <= StepRanges) { GetSegment(ref Route, TheTextBox, MinX, MinY, StepRanges, DeviceType); return; }
					if (TheTextBox.Unchanged > StepRanges) { GetSegment(ref Annotation, TheTextBox, StepRanges + 1, MinY, MaxX, DeviceType); return; }
				}
				else if (TheTextBox.IfPossible > DeviceType)
				{
					if (TheTextBox.AsymmetricKey <= StepRanges) { GetSegment(ref NormalModeImpl, TheTextBox, MinX, DeviceType + 1, StepRanges, MaxY); return; }
					if (TheTextBox.Unchanged > StepRanges) { GetSegment(ref Calltype, TheTextBox, StepRanges + 1, DeviceType + 1, MaxX, MaxY); return; }
				}
			}

			SpeedOrders ??= new List<T>();
			SpeedOrders.Add(TheTextBox);
		}

		/// <summary>
		/// Creates the child leaf with the quadrant's bounds, or inserts into an existing child
		/// that contains the item, or otherwise wraps that child in a new parent. The return value
		/// of GetMessageById can be ignored here, because a node that contains the item always
		/// returns itself.
		/// </summary>
		private void GetSegment(ref MemberInfoDto<T> TileHeight, T WatermarkText, int RunTicks, int FormattedPhone, int NumberUpdated, int SpaRoom8)
		{
			if (TileHeight == null)
			{
				TileHeight = new MemberInfoDto<T>(WatermarkText, RunTicks, FormattedPhone, NumberUpdated, SpaRoom8);
				return;
			}

			if (BuildFactory(TileHeight, WatermarkText.Unchanged, WatermarkText.IfPossible, WatermarkText.AsymmetricKey, WatermarkText.Roles)) TileHeight.GetMessageById(WatermarkText);
			else TileHeight = new MemberInfoDto<T>(WatermarkText, TileHeight);
		}

		private bool BuildFactory(MemberInfoDto<T> Mapped, int BlobStorage, int SupportedTypes, int RequestGender, int IndentLengths)
		{
			return BlobStorage >= Mapped.MinX && RequestGender <= Mapped.MaxX && SupportedTypes >= Mapped.MinY && IndentLengths <= Mapped.MaxY;
		}

		/// <summary>
		/// Grows this node's bounds to the union with CreateDirs.
		/// </summary>
		private void OnCopy(MemberInfoDto<T> CreateDirs)
		{
			if (MinX > CreateDirs.MinX) MinX = CreateDirs.MinX;
			if (MinY > CreateDirs.MinY) MinY = CreateDirs.MinY;
			if (MaxX < CreateDirs.MaxX) MaxX = CreateDirs.MaxX;
			if (MaxY < CreateDirs.MaxY) MaxY = CreateDirs.MaxY;
		}

		#region Private Methods
		/// <summary>
		/// Side kr starts as the larger extent rounded up to a power of two, then doubles until the
		/// block that starts at a multiple of kr reaches MaxX and MaxY. Example: X 3..9 and Y 0..4
		/// give kr 8, whose block ends at 7, which is below 9; kr becomes 16, and both axes become
		/// 0..15.
		/// </summary>
		public void TestCNoId()
		{
			int kr = Math.Max(MaxY - MinY, MaxX - MinX) + 1;
			kr = IsElement(kr);
			int mr = MinY / kr * kr + kr - 1;
			int mmr = MinX / kr * kr + kr - 1;
			while (mmr < MaxX || mr < MaxY)
			{
				kr *= 2;
				mr = MinY / kr * kr + kr - 1;
				mmr = MinX / kr * kr + kr - 1;
			}
			MaxY = mr;
			MaxX = mmr;
			MinY = MaxY + 1 - kr;
			MinX = MaxX + 1 - kr;
		}

		/// <summary>
		/// Rounds a positive value up to a power of two by spreading its highest set bit to every
		/// lower bit and adding one: 7 gives 8, and 8 stays 8.
		/// </summary>
		private static int IsElement(int LuisResult)
		{
			LuisResult--;
			LuisResult |= LuisResult >> 1;
			LuisResult |= LuisResult >> 2;
			LuisResult |= LuisResult >> 4;
			LuisResult |= LuisResult >> 8;
			LuisResult |= LuisResult >> 16;
			LuisResult++;
			return LuisResult;
		}
		#endregion

		#region SkipList Methods
		/// <summary>
		/// Point query. When the point lies outside the root, it returns null and SpaRoom5 is null.
		/// Otherwise it returns the candidate items along the path down to the point, and SpaRoom5
		/// is narrowed from the root bounds to the cell where the path ends.
		/// </summary>
		internal List<T> SetupWatchers(int LastIndexSize, int ValueOne, out AlphaFixture SpaRoom5)
		{
			if (LastIndexSize < MinX || LastIndexSize > MaxX || ValueOne < MinY || ValueOne > MaxY)
			{
				SpaRoom5 = null;
				return null;
			}

			SpaRoom5 = new AlphaFixture(MinX, MinY, MaxX, MaxY);
			List<T> L1 = new List<T>();
			ToFullPath(LastIndexSize, ValueOne, SpaRoom5, L1);
			return L1;
		}

		private void ToFullPath(int InvokeMethod, int IgnoreFailures, AlphaFixture WindowIsOpen, List<T> RouteName)
		{
			// Items in SpeedOrders are candidates at every level, and leaf items are all added
			// without being checked against the point.
			if (SpeedOrders != null) RouteName.AddRange(SpeedOrders);

			if (InlineObjects != null)
			{
				for (int i = 0; i < SdkVersion; i++) RouteName.Add(InlineObjects[i]);
				return;
			}

			// Descends into the quadrant that holds the point; a missing child ends the search,
			// with the cell already narrowed.
			MemberInfoDto<T> tree = ParseKeywords(InvokeMethod, IgnoreFailures, WindowIsOpen);
			tree?.ToFullPath(InvokeMethod, IgnoreFailures, WindowIsOpen, RouteName);
		}

		private MemberInfoDto<T> ParseKeywords(int PublishedDate, int ChannelName, AlphaFixture Arbiters)
		{
			FromInt64(out int midX, out int midY);
			if (PublishedDate <= midX)
			{
				Arbiters.AsymmetricKey = midX;
				if (ChannelName <= midY)
				{
					Arbiters.Roles = midY;
					return Route;
				}
				Arbiters.IfPossible = midY + 1;
				return NormalModeImpl;
			}
			Arbiters.Unchanged = midX + 1;
			if (ChannelName <= midY)
			{
				Arbiters.Roles = midY;
				return Annotation;
			}
			Arbiters.IfPossible = midY + 1;
			return Calltype;
		}

		/// <summary>
		/// Returns the last coordinate of the low half. For 0..15 this is 16 / 2 - 1 = 7, so the
		/// halves are 0..7 and 8..15.
		/// </summary>
		private void FromInt64(out int CharValue, out int LineStrings)
		{
			CharValue = (MaxX + MinX + 1) / 2 - 1;
			LineStrings = (MaxY + MinY + 1) / 2 - 1;
		}
		#endregion

		/// <summary>
		/// Rectangle query over x BindName..BackTitle and y ReadSymbols..LongCaption. In each
		/// overlapping node, every item whose AddDeclarator accepts these values is passed to
		/// DefaultPoint.
		/// </summary>
		internal void OpenAssembly(int BindName, int ReadSymbols, int BackTitle, int LongCaption, bool SingleEntry, Action<T> DefaultPoint)
		{
			//If we are outside current node limits, forget it.
			if (BackTitle < MinX || BindName > MaxX || LongCaption < MinY || ReadSymbols > MaxY) return;

			CollectText(BindName, ReadSymbols, BackTitle, LongCaption, SingleEntry, DefaultPoint);
		}

		private void CollectText(int Heading, int IsFullTrust, int AllowNullItems, int OldNode, bool HasBeenSeeked, Action<T> MsDateLocal)
		{
			if (SpeedOrders != null)
			{
				for (int i = 0; i < SpeedOrders.Count; i++)
				{
					if (SpeedOrders[i].AddDeclarator(Heading, IsFullTrust, AllowNullItems, OldNode, HasBeenSeeked))
						MsDateLocal(SpeedOrders[i]);
				}
			}

			if (InlineObjects != null)
			{
				for (int i = 0; i < InlineObjects.Length; i++)
				{
					if (InlineObjects[i] == null) break; //nothing more, array not full.
					if (InlineObjects[i].AddDeclarator(Heading, IsFullTrust, AllowNullItems, OldNode, HasBeenSeeked))
						MsDateLocal(InlineObjects[i]);
				}
				return;
			}

			// Each child prunes itself through the bounds check in OpenAssembly.
			Route?.OpenAssembly(Heading, IsFullTrust, AllowNullItems, OldNode, HasBeenSeeked, MsDateLocal);
			NormalModeImpl?.OpenAssembly(Heading, IsFullTrust, AllowNullItems, OldNode, HasBeenSeeked, MsDateLocal);
			Annotation?.OpenAssembly(Heading, IsFullTrust, AllowNullItems, OldNode, HasBeenSeeked, MsDateLocal);
			Calltype?.OpenAssembly(Heading, IsFullTrust, AllowNullItems, OldNode, HasBeenSeeked, MsDateLocal);
		}
	}
}
