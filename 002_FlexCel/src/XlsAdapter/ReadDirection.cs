/*
 * Keeps rectangles in a spatial tree so they can be found by a point lookup or by an overlapping
 * rectangle. NullAstNode holds the root, which is replaced whenever an insert falls outside its
 * bounds and a larger enclosing node is built. Each ReadDirection node starts as a leaf holding up
 * to ten items. On the tenth it snaps its bounds to an aligned power-of-two square and pushes each
 * item into one of four quadrant children, or keeps the item in its own list when it crosses a
 * split line. Lookups walk down through the quadrants, collecting the kept items at each level.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class NullAstNode<T> where T: NodeData
	{
		private ReadDirection<T> Emit1Data = null;

		/// <summary>
		/// The first item creates a leaf root. After that, BeginExists may return a new parent
		/// enclosing the old root, so its result must replace the stored root.
		/// </summary>
		public void FirstMatch(T Dropped)
		{
			if (Emit1Data == null)
			{
				Emit1Data = new ReadDirection<T>(Dropped);
				return;
			}
			Emit1Data = Emit1Data.BeginExists(Dropped);
		}

		/// <summary>
		/// Returns null when the tree is empty or the point lies outside the root's bounds.
		/// Otherwise it returns the candidate items, which may be an empty list.
		/// </summary>
		public List<T> CloseContainer(int ServerHi, int MessageCounter, out NodeData AsInt32)
		{
			if (Emit1Data == null)
			{
				AsInt32 = null;
				return null;
			}
			return Emit1Data.DoMatch(ServerHi, MessageCounter, out AsInt32);
		}

		internal void ShowLocalFile()
		{
			Emit1Data = null;
		}

		/// <summary>
		/// Does nothing on an empty tree; otherwise every stored item passing the filter, across
		/// all nodes the rectangle overlaps, is handed to the callback.
		/// </summary>
		internal void TestJoin(int ServerTimeout, int AllSchedulers, int ItemsMoved, int FindNextText, bool NotNullOne, Action<T> RealInput)
		{
			if (Emit1Data == null) return;
			Emit1Data.SetOption(ServerTimeout, AllSchedulers, ItemsMoved, FindNextText, NotNullOne, RealInput);
		}
	}

	internal class ReadDirection<T>
		where T: NodeData
	{
		/// <summary>
		/// Leaf capacity: the tenth item fills the array and triggers the split in BeginExists.
		/// </summary>
		private const int MinPointsPerNode = 10;

		/// <summary>
		/// Inclusive bounds: Qubitization..Personal on x (compared with PasswordHash and AmOrPm),
		/// ConditionalAnd..ProfilePhoto on y (TryHarder and MappingSource).
		/// </summary>
		private int Qubitization;
		private int ConditionalAnd;
		private int Personal;
		private int ProfilePhoto;

		/// <summary>
		/// Items crossing this node's split lines, so they belong to no single quadrant.
		/// </summary>
		private List<T> FubuFacility = null;
		/// <summary>
		/// Non-null only while the node is a leaf; VariableRole counts the filled slots.
		/// </summary>
		private T[] GroupHasItems = null;
		private int VariableRole;

		/// <summary>
		/// Quadrants: MdPrivateScope is low x and low y, TestRunner low x and high y, MimeTypes
		/// high x and low y, GroupNames high x and high y.
		/// </summary>
		private ReadDirection<T> MdPrivateScope = null;
		private ReadDirection<T> TestRunner = null;
		private ReadDirection<T> MimeTypes = null;
		private ReadDirection<T> GroupNames = null;

		/// <summary>
		/// Root leaf whose bounds start as the item's own and grow as items are added.
		/// </summary>
		public ReadDirection(T InstanceCache)
		{
			GroupHasItems = new T[MinPointsPerNode];
			GroupHasItems[0] = InstanceCache;
			VariableRole = 1;
			Qubitization = InstanceCache.PasswordHash;	
			ConditionalAnd = InstanceCache.TryHarder;
			Personal = InstanceCache.AmOrPm;
			ProfilePhoto = InstanceCache.MappingSource;
		}

		/// <summary>
		/// Leaf with fixed bounds, used for a quadrant of a parent node.
		/// </summary>
		public ReadDirection(T MyCollection, int PictureUrl, int BestPhoto, int TokenPosition, int MaximumAge)
		{
			GroupHasItems = new T[MinPointsPerNode];
			GroupHasItems[0] = MyCollection;
			VariableRole = 1;
			Qubitization = PictureUrl;		
			ConditionalAnd = BestPhoto;
			Personal = TokenPosition;
			ProfilePhoto = MaximumAge;
		}

		/// <summary>
		/// Builds a parent that encloses an existing node and a new item lying outside it.
		/// </summary>
		public ReadDirection(T Tagline, ReadDirection<T> SourceContext)
		{
			Qubitization = Tagline.PasswordHash;		
			ConditionalAnd = Tagline.TryHarder;
			Personal = Tagline.AmOrPm;
			ProfilePhoto = Tagline.MappingSource;

			// Union first, then snap to an aligned square, so that the centre computed by
			// ReverseMap splits the area into whole quadrants.
			ParseFilters(SourceContext);

			ToEventInfo();  //resize.

			// The new item stays in this node's straddle list rather than being pushed into a
			// quadrant.
			FubuFacility = new List<T>();
			FubuFacility.Add(Tagline);
            int BalanceSym, FormUi;
            ReverseMap(out BalanceSym, out FormUi);

            if (SourceContext.ProfilePhoto <= FormUi)
            {
                if (SourceContext.Personal <= BalanceSym)
                {
                    MdPrivateScope = SourceContext;
                }
                else if (SourceContext.Qubitization > BalanceSym)
                {
                    MimeTypes = SourceContext;
                }
                else  //SourceContext is in the same x
                {
                    XlsMessages.ThrowException(XlsErr.ErrInternal);  //SourceContext is totally inside the bounds of our node. 
                }
            }
            else if (SourceContext.ConditionalAnd > FormUi)
            {
                if (SourceContext.Personal <= BalanceSym)
                {
                    TestRunner = SourceContext;
                }
                else if (SourceContext.Qubitization > BalanceSym)
                {
                    GroupNames = SourceContext;
                }
                else //SourceContext is in the same x
                {
                    XlsMessages.ThrowException(XlsErr.ErrInternal);  //SourceContext is totally inside the bounds of our node. 
                }
            }
            else  //SourceContext is in the same y
            {
                XlsMessages.ThrowException(XlsErr.ErrInternal);  //SourceContext is totally inside the bounds of our node. 
            }
		}

		/// <summary>
		/// Returns this node unless an internal node gets an item outside its bounds. In that case
		/// the caller receives the new enclosing parent.
		/// </summary>
		internal ReadDirection<T> BeginExists(T Customer)
		{
			if (GroupHasItems != null)
			{
				GroupHasItems[VariableRole] = Customer;
				VariableRole++;
				if (Customer.PasswordHash < Qubitization) Qubitization = Customer.PasswordHash;
				if (Customer.TryHarder < ConditionalAnd) ConditionalAnd = Customer.TryHarder;
				if (Customer.AmOrPm > Personal) Personal = Customer.AmOrPm;
				if (Customer.MappingSource > ProfilePhoto) ProfilePhoto = Customer.MappingSource;

				// Only a leaf grows its bounds to fit the item; an internal node keeps its aligned
				// square.
				if (VariableRole < MinPointsPerNode) return this;

				// Snapping must come before distribution so the centre is aligned. The array is
				// cleared only afterwards, because ToBufferPool reads it.
				ToEventInfo();
				ToBufferPool();
				VariableRole = 0;
				GroupHasItems = null;
				return this;
			}

			if (Customer.PasswordHash >= Qubitization && Customer.AmOrPm <= Personal && Customer.TryHarder >= ConditionalAnd && Customer.MappingSource <= ProfilePhoto)
			{
                int BalanceSym, FormUi;
                ReverseMap(out BalanceSym, out FormUi);
                EnterBusy(BalanceSym, FormUi, Customer);
				return this;
			}

			return new ReadDirection<T>(Customer, this);
		}

		private void ToBufferPool()
		{
            int BalanceSym, FormUi;
            ReverseMap(out BalanceSym, out FormUi);

			for (int ArtistName = 0; ArtistName < VariableRole; ArtistName++)
			{
				T Emp = GroupHasItems[ArtistName];
                EnterBusy(BalanceSym, FormUi, Emp);
			}
		}

		/// <summary>
		/// Sends an item to the quadrant that fully contains it, splitting on the centre
		/// (JsonResponses, Property3). Items crossing either centre line stay in FubuFacility.
		/// </summary>
		private void EnterBusy(int JsonResponses, int Property3, T NoConflicts)
		{
			// A node only one cell wide or tall cannot be halved, so every item stays here.
			if (Personal > Qubitization && ProfilePhoto > ConditionalAnd)
			{
				if (NoConflicts.MappingSource <= Property3)
				{
					if (NoConflicts.AmOrPm <= JsonResponses)
					{
                        ParseJsonDate(ref MdPrivateScope, NoConflicts, Qubitization, ConditionalAnd, JsonResponses, Property3);
					}
					else if (NoConflicts.PasswordHash > JsonResponses)
					{
                        // For bounds 0..15 the centre is 7, so this quadrant spans x 8..15 and y
                        // 0..7.
                        ParseJsonDate(ref MimeTypes, NoConflicts, JsonResponses + 1, ConditionalAnd, Personal, Property3);
					}
					else //NoConflicts is in the same x.
					{
						FubuFacility = FubuFacility ?? new List<T>();
						FubuFacility.Add(NoConflicts);  
					}
				}
				else if (NoConflicts.TryHarder > Property3)
				{
					if (NoConflicts.AmOrPm <= JsonResponses)
					{
                        ParseJsonDate(ref TestRunner, NoConflicts, Qubitization, Property3 + 1, JsonResponses, ProfilePhoto);
					}
					else if (NoConflicts.PasswordHash > JsonResponses)
					{
                        ParseJsonDate(ref GroupNames, NoConflicts, JsonResponses + 1, Property3 + 1, Personal, ProfilePhoto);
					}
					else //NoConflicts is in the same x.
					{
						FubuFacility = FubuFacility ?? new List<T>();
						FubuFacility.Add(NoConflicts);  
					}
				}
				else //NoConflicts is in the same y.
				{
					FubuFacility = FubuFacility ?? new List<T>();
					FubuFacility.Add(NoConflicts);  
				}
			}
			else //NoConflicts is in the same x or y
			{
				FubuFacility = FubuFacility ?? new List<T>();
				FubuFacility.Add(NoConflicts);  
			}
		}

		/// <summary>
		/// Puts an item into a quadrant slot. It creates a leaf with the quadrant's bounds, adds to
		/// the existing child, or replaces the child with a parent enclosing both.
		/// </summary>
		private void ParseJsonDate(ref ReadDirection<T> SegmentCount, T Employee, int HostName, int IsBinary, int FalseBool, int SpaRoom4)
		{
			if (SegmentCount == null)
			{
				SegmentCount = new ReadDirection<T>(Employee, HostName, IsBinary, FalseBool, SpaRoom4);
			}
			else if (NDCTest1(SegmentCount, Employee.PasswordHash, Employee.TryHarder, Employee.AmOrPm, Employee.MappingSource))
			{
				// The return value can be ignored: the item is inside SegmentCount, and in that
				// case BeginExists returns SegmentCount itself.
				SegmentCount.BeginExists(Employee);
			}
			else
			{
				SegmentCount = new ReadDirection<T>(Employee, SegmentCount);
			}
		}

		/// <summary>
		/// True when the rectangle lies fully inside ShowNext's bounds.
		/// </summary>
		private bool NDCTest1(ReadDirection<T> ShowNext, int RememberMeText, int LBracketToken, int IsDisplayClass, int SaveAs)
		{
			return RememberMeText >= ShowNext.Qubitization && IsDisplayClass <= ShowNext.Personal && LBracketToken >= ShowNext.ConditionalAnd && SaveAs <= ShowNext.ProfilePhoto;
		}

		private void ParseFilters(ReadDirection<T> Utilities)
		{
			if (Qubitization > Utilities.Qubitization) Qubitization = Utilities.Qubitization;
			if (ConditionalAnd > Utilities.ConditionalAnd) ConditionalAnd = Utilities.ConditionalAnd;
			if (Personal < Utilities.Personal) Personal = Utilities.Personal;
			if (ProfilePhoto < Utilities.ProfilePhoto) ProfilePhoto = Utilities.ProfilePhoto;
		}

		/// <summary>
		/// Turns the bounds into the smallest aligned power-of-two square that still covers them.
		/// Example: x 14..17 starts at size 4; each of sizes 4, 8 and 16 ends its x block at 15,
		/// which is below 17, so size 32 gives x 0..31.
		/// </summary>
		public void ToEventInfo()
		{
			int SizeNeeded = Math.Max(ProfilePhoto - ConditionalAnd, Personal - Qubitization) + 1;
			SizeNeeded = ReadDirection<T>.SetIsChecked(SizeNeeded);

			// The last coordinate of the size-aligned block containing the minimum; if that block
			// ends before the maximum, the loop doubles the size.
			int newY = (ConditionalAnd / SizeNeeded) * SizeNeeded + SizeNeeded - 1;
			int newX = (Qubitization / SizeNeeded) * SizeNeeded + SizeNeeded - 1;

			while (newX < Personal || newY < ProfilePhoto)
			{
				SizeNeeded *= 2;

				newY = (ConditionalAnd / SizeNeeded) * SizeNeeded + SizeNeeded - 1;
				newX = (Qubitization / SizeNeeded) * SizeNeeded + SizeNeeded - 1;

			}

			ProfilePhoto = newY;
			Personal = newX;
			ConditionalAnd = ProfilePhoto + 1 - SizeNeeded;
			Qubitization = Personal + 1 - SizeNeeded;
		}

		/// <summary>
		/// Rounds up to the next power of two by copying the top bit into every lower bit. Example:
		/// 10 becomes 9, then 15, then 16; 16 stays 16.
		/// </summary>
		private static int SetIsChecked(int OwnerEmail)
		{
			OwnerEmail--;
			OwnerEmail |= OwnerEmail >> 1;
			OwnerEmail |= OwnerEmail >> 2;
			OwnerEmail |= OwnerEmail >> 4;
			OwnerEmail |= OwnerEmail >> 8;
			OwnerEmail |= OwnerEmail >> 16;
			OwnerEmail++;
			return OwnerEmail;
		}

        /// <summary>
        /// Besides the list, returns the area around the point where this same result holds. It
        /// starts as this node's bounds and is narrowed at each level.
        /// </summary>
        internal List<T> DoMatch(int ClrNamespace, int BigInteger, out NodeData InStandbyMode)
        {
            if (ClrNamespace < Qubitization || ClrNamespace > Personal || BigInteger < ConditionalAnd || BigInteger > ProfilePhoto)
            {
                InStandbyMode = null;
                return null;
            }

            InStandbyMode = new NodeData(Qubitization, ConditionalAnd, Personal, ProfilePhoto);
            List<T> ResultData = new List<T>();
            OnSend(ClrNamespace, BigInteger, InStandbyMode, ResultData);

            return ResultData;
        }

        /// <summary>
        /// Collects straddling items at every level along the point's path, then every item of the
        /// leaf reached.
        /// </summary>
        private void OnSend(int IsOneInteger, int ShowModuleName, NodeData HasAutoIncPK, List<T> HardwareId)
        {
            if (FubuFacility != null)
            {
                HardwareId.AddRange(FubuFacility);
            }

            if (GroupHasItems != null)	//Copy vector
            {
                for (int i = 0; i < VariableRole; i++) HardwareId.Add(GroupHasItems[i]);
                return;
            }

            ReadDirection<T> DestinationNode = TestCreation(IsOneInteger, ShowModuleName, HasAutoIncPK);
            if (DestinationNode != null) DestinationNode.OnSend(IsOneInteger, ShowModuleName, HasAutoIncPK, HardwareId);
        }

        /// <summary>
        /// Picks the quadrant holding the point and shrinks the bounds to it. The shrinking happens
        /// even when that quadrant is empty, so the returned area matches the empty region.
        /// </summary>
        private ReadDirection<T> TestCreation(int Value4, int CustomKeys, NodeData FavoriteTeams)
        {
            int minBX, minbY;
            ReverseMap(out minBX, out minbY);

            if (Value4 <= minBX)
            {
                FavoriteTeams.AmOrPm = minBX;

                if (CustomKeys <= minbY)
                {
                    FavoriteTeams.MappingSource = minbY;
                    return MdPrivateScope;
                }
                else
                {
                    FavoriteTeams.TryHarder = minbY + 1;
                    return TestRunner;
                }
            }
            else
            {
                FavoriteTeams.PasswordHash = minBX + 1;
                if (CustomKeys <= minbY)
                {
                    FavoriteTeams.MappingSource = minbY;
                    return MimeTypes;
                }
                else
                {
                    FavoriteTeams.TryHarder = minbY + 1;
                    return GroupNames;
                }
            }
        }

        /// <summary>
        /// Last coordinate of the low half on each axis. Example: bounds 0..15 give (16)/2-1 = 7,
        /// so the halves are 0..7 and 8..15.
        /// </summary>
        private void ReverseMap(out int ConnectionPool, out int NLogDir)
        {
            ConnectionPool = (Personal + Qubitization + 1) / 2 - 1;
            NLogDir = (ProfilePhoto + ConditionalAnd + 1) / 2 - 1;
        }

        /// <summary>
        /// Skips this subtree when the query rectangle (LowerBound,
        /// AcceptLanguage)..(ReceivedEvents, SmartInterior) does not overlap the node's bounds.
        /// </summary>
        internal void SetOption(int LowerBound, int AcceptLanguage, int ReceivedEvents, int SmartInterior, bool ChildPopup, Action<T> GitCommitId)
        {

            if (ReceivedEvents < Qubitization || LowerBound > Personal || SmartInterior < ConditionalAnd || AcceptLanguage > ProfilePhoto)
            {
                return;
            }

            FindUsername(LowerBound, AcceptLanguage, ReceivedEvents, SmartInterior, ChildPopup, GitCommitId);
        }

        /// <summary>
        /// Checks the straddle list, then either the leaf items or all four children, which each
        /// run their own overlap test.
        /// </summary>
        private void FindUsername(int IsModifiable, int GlobalReadLock, int LogOutput, int HasCoordinates, bool AuthorizeLabel, Action<T> ControllerType)
        {
            if (FubuFacility != null)
            {
                for (int ItemIndex = 0; ItemIndex < FubuFacility.Count; ItemIndex++)
                {
                    if (FubuFacility[ItemIndex].IsSameDate(IsModifiable, GlobalReadLock, LogOutput, HasCoordinates, AuthorizeLabel))
                    {
                        ControllerType(FubuFacility[ItemIndex]);
                    }
                }
            }

            if (GroupHasItems != null)	//Copy vector
            {
                for (int PolyLine = 0; PolyLine < GroupHasItems.Length; PolyLine++)
                {
                    // Leaf slots are filled in order, so the first null marks the end of the
                    // items.
                    if (GroupHasItems[PolyLine] == null) break;
                    if (GroupHasItems[PolyLine].IsSameDate(IsModifiable, GlobalReadLock, LogOutput, HasCoordinates, AuthorizeLabel))
                    {
                        ControllerType(GroupHasItems[PolyLine]);
                    }
                }

                return;
            }

            if (MdPrivateScope != null) MdPrivateScope.SetOption(IsModifiable, GlobalReadLock, LogOutput, HasCoordinates, AuthorizeLabel, ControllerType);
            if (TestRunner != null) TestRunner.SetOption(IsModifiable, GlobalReadLock, LogOutput, HasCoordinates, AuthorizeLabel, ControllerType);
            if (MimeTypes != null) MimeTypes.SetOption(IsModifiable, GlobalReadLock, LogOutput, HasCoordinates, AuthorizeLabel, ControllerType);
            if (GroupNames != null) GroupNames.SetOption(IsModifiable, GlobalReadLock, LogOutput, HasCoordinates, AuthorizeLabel, ControllerType);
        }
    }

    /// <summary>
    /// A node rectangle that also carries an array of ChannelCurve values.
    /// </summary>
    internal class ErrorStatus : NodeData
    {
 
        public ChannelCurve[] ScopeDelimiter;

        public ErrorStatus(int InnerBehavior, int CommitStampEnd, int Param2, int DirectionToken, ChannelCurve[] ShowEmailIndex)
			: base(InnerBehavior, CommitStampEnd, Param2, DirectionToken)
        {
            ScopeDelimiter = ShowEmailIndex;
		}
    }

}
