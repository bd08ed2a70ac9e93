using System;
using System.Collections.Generic;
using FlexCel.Core;
#if (MONOTOUCH || ANDROID || NETFX_CORE)
using FlexCel.Render;
#else
#endif
#if (FRAMEWORK30 || COMPACTFRAMEWORK || WPF || METRO  || MONOTOUCH || ANDROID)
#else
#endif
namespace FlexCel.XlsAdapter
{
	internal class MessagePart<T> where T:QueuedHandler, new()
	{
		#region Variables
		private List<T> TheProperties;
		private readonly int Install;
		#endregion

		#region Constructors
		public MessagePart(int IsFailed)
		{
			Install = IsFailed;
			TheProperties = new List<T>();
		}
		#endregion

#region Methods

		private int ParseUndefined(int IsStaticCall)
		{
            int LowerBound = 0;
            int UpperBound = TheProperties.Count - 1;

            while (LowerBound <= UpperBound)
            {
                int SearchPoint = (LowerBound + UpperBound) / 2;

                int Cmp = TheProperties[SearchPoint].SomeLocalTime;
                if (Cmp < IsStaticCall)
                {
                    LowerBound = SearchPoint + 1;
                }
                else if (Cmp > IsStaticCall)
                {
                    UpperBound = SearchPoint - 1;
                }
                else
                    return SearchPoint;
            }

            return - (LowerBound + 1);  // not found
        }

        internal T SetPrinter(int OPIdentifier, out int OperationId)
        {
            OperationId = 0;
            if (OPIdentifier < 0 || OPIdentifier > Install) return null; 
            
            OperationId = ParseUndefined(OPIdentifier);

            if (OperationId >= 0)
                return TheProperties[OperationId];

            OperationId = ~ OperationId - 1;
            if (OperationId >=0 && OperationId < TheProperties.Count && TheProperties[OperationId].SomeLocalTime <= OPIdentifier && TheProperties[OperationId].ValueIsNull >= OPIdentifier)
                return TheProperties[OperationId];

            return null;
        }

        internal void BuildTree(T MailAddress)
        {
            if (MailAddress.SomeLocalTime < 0) MailAddress.SomeLocalTime = 0; 
            if (MailAddress.ValueIsNull > Install) MailAddress.ValueIsNull = Install; 

            int StartIndex;
            T StartProperty = SetPrinter(MailAddress.SomeLocalTime, out StartIndex);

            if (StartIndex >= 0 && TheProperties[StartIndex].ValueIsNull == MailAddress.SomeLocalTime - 1 && TheProperties[StartIndex].FindAssemblies(MailAddress))
                StartProperty = TheProperties[StartIndex];

            if (StartIndex >= 1 && TheProperties[StartIndex - 1].ValueIsNull == MailAddress.SomeLocalTime-1 && TheProperties[StartIndex - 1].FindAssemblies(MailAddress))
            {
                StartIndex--;
                StartProperty = TheProperties[StartIndex];
            }

            if (MailAddress.FindAssemblies(StartProperty))
            {
                StartProperty.ValueIsNull = Math.Max(StartProperty.ValueIsNull, MailAddress.ValueIsNull);
                MailAddress = StartProperty;
            }
            else
            {
                if (StartProperty != null) CtorBadXri(StartProperty, ref StartIndex, MailAddress.SomeLocalTime, MailAddress.ValueIsNull);                
                StartIndex++;
                TheProperties.Insert(StartIndex, MailAddress);
            }

            //Now eliminate overlapping
            var i = StartIndex + 1;
            while (i < TheProperties.Count)
            {
                if (TheProperties[i].ValueIsNull <= MailAddress.ValueIsNull)
                {
                    TheProperties.RemoveAt(i);
                    continue; //We need to repeat the same index because the list shrank.
                }

                if (TheProperties[i].SomeLocalTime > MailAddress.ValueIsNull + 1) break;

                if (TheProperties[i].FindAssemblies(MailAddress))
                {
                    MailAddress.ValueIsNull = TheProperties[i].ValueIsNull;
                    TheProperties.RemoveAt(i);
                    return;
                }

                TheProperties[i].SomeLocalTime = MailAddress.ValueIsNull + 1; //It can't happen that this causes its start to be > than the end.

                if (TheProperties[i].ValueIsNull < TheProperties[i].SomeLocalTime) //If it just went over, get out.
                {
                    TheProperties.RemoveAt(i);
                    return;
                }

                break;
            }
        }

        internal T TestDistinctB(int ReflectedType)
        {
            int Dummy;
            return SetPrinter(ReflectedType, out Dummy);
        }

        internal T WpfDoEvents(int LargeImage)
        {
            return TheProperties[LargeImage];
        }

        internal void ClearDirtyFlag()
        {
            TheProperties.Clear();
        }

        internal void CreateConsumer(int VersionMajor, int DefaultHeight)
        {
            int VersionMinor = VersionMajor + DefaultHeight - 1;

		    int StartIndex;
            T StartProperty = SetPrinter(VersionMajor, out StartIndex);
            if (StartProperty != null) CtorBadXri(StartProperty, ref StartIndex, VersionMajor, VersionMinor);

            //Now eliminate overlapping
            int Count = 0;
            for (int i = StartIndex + 1; i < TheProperties.Count; i++)
            {
                if (TheProperties[i].ValueIsNull <= VersionMinor) Count++;
                else
                {
                    if (TheProperties[i].SomeLocalTime <= Install) TheProperties[i].SomeLocalTime -= DefaultHeight;
                    if (TheProperties[i].SomeLocalTime < VersionMajor) TheProperties[i].SomeLocalTime = VersionMajor; //If it was going to be part of the deleted one.

                    if (TheProperties[i].ValueIsNull < Install -1) TheProperties[i].ValueIsNull -= DefaultHeight;                    
                }
            }

            if (Count > 0)
                TheProperties.RemoveRange(StartIndex + 1, Count);

            //Is there any case in which we have to combine two blocks? . yes, when you delete the union col. Here we join, 
            if (StartIndex >= 0 && StartIndex + 1 < TheProperties.Count)
                if (TheProperties[StartIndex].ValueIsNull + 1 == TheProperties[StartIndex + 1].SomeLocalTime && TheProperties[StartIndex].FindAssemblies(TheProperties[StartIndex + 1]))
                {
                    TheProperties[StartIndex].ValueIsNull = TheProperties[StartIndex + 1].ValueIsNull;
                    TheProperties.RemoveAt(StartIndex + 1);
                }

		}

        internal void FinilizeStatus(int RememberMe, int MatchCaseText)
		{
            int StartIndex;
            T StartProperty = SetPrinter(RememberMe, out StartIndex);

            if (StartProperty != null)
            {
                if (StartProperty.SomeLocalTime < RememberMe)
                {
                    T NewProperty = (T)StartProperty.Delete6();
                    NewProperty.SomeLocalTime = RememberMe;
                    TheProperties.Insert(StartIndex + 1, NewProperty);
                    StartProperty.ValueIsNull = RememberMe - 1;
                }
                else
                    StartIndex--;
            }

            for (int i = TheProperties.Count - 1; i > StartIndex; i--)
            {
                TheProperties[i].SomeLocalTime += MatchCaseText;
                TheProperties[i].ValueIsNull += MatchCaseText;
            }			
		}
		#endregion

		#region Properties

        internal int IsVector
		{
			get{return TheProperties.Count;}
		}
		#endregion

        internal void OpenWrite(MessagePart<T> LoadedScripts)
        {
            for (int i = 0; i < LoadedScripts.IsVector; i++)
                TheProperties.Add((T)LoadedScripts.WpfDoEvents(i).Delete6());
        }

        /// <summary>
        /// Walks a range, copying the existing properties and creating new ones in the gaps.
        /// </summary>
        /// <param name="TheInt1">Method applied to each property before it is added.</param>
        /// <param name="PaddingRight">Method that creates a property for a gap.</param>
        internal void FromString(int DBProvider, int TargetFolder, Action<T> TheInt1, Func<int, int, T> PaddingRight)
        {
            int Index;
            T TheIntNext = SetPrinter(DBProvider, out Index);

            for(int i = DBProvider; i <= TargetFolder;)
            {
                int LastL;
                T XHub;

                if (TheIntNext == null)
                {
                    LastL = (Index + 1 < IsVector) ?
                        Math.Min(TheProperties[Index + 1].SomeLocalTime - 1, TargetFolder)
                        : TargetFolder;

                    XHub = PaddingRight(i, LastL);
                }
                else
                {
                    LastL = Math.Min(TheIntNext.ValueIsNull, TargetFolder);
                    XHub = (T)TheIntNext.Delete6();
                    XHub.SomeLocalTime = i;
                    XHub.ValueIsNull = LastL;
                }

                if (XHub != null)
                {
                    TheInt1(XHub);

                    BuildTree(XHub);

                    if (Index >= TheProperties.Count) Index = TheProperties.Count - 1;
                    while (Index > 0 && TheProperties[Index].SomeLocalTime > i) Index--;
                    while (Index + 1 < TheProperties.Count && TheProperties[Index + 1].SomeLocalTime <= i) Index++;

                }
                
                i = LastL + 1;
                if (Index + 1 < TheProperties.Count && i >= TheProperties[Index + 1].SomeLocalTime)
                {
                    Index++;
                    TheIntNext = TheProperties[Index];
                }
                else
                    TheIntNext = default(T);
            }
        }

        internal void GetHmacLength(int CreatedType, int ReceiveCalls)
        {
            int StartIndex;
            T Wallet = SetPrinter(CreatedType, out StartIndex);
            if (Wallet != null) CtorBadXri(Wallet, ref StartIndex, CreatedType, ReceiveCalls);

            StartIndex++;
            int Count = 0;
            for (int j = StartIndex; j < TheProperties.Count; j++)
            {
                if (TheProperties[j].ValueIsNull > ReceiveCalls) break;
                Count++;
            }

            if (Count > 0)
                TheProperties.RemoveRange(StartIndex, Count);

            if (StartIndex >= TheProperties.Count) return;

            Wallet = TheProperties[StartIndex];
            if (Wallet.SomeLocalTime < ReceiveCalls + 1)
                Wallet.SomeLocalTime = ReceiveCalls + 1;
        }

        private void CtorBadXri(T AdditionalKeys, ref int ResultString, int MyAddress, int Accepts)
        {
            if (AdditionalKeys.SomeLocalTime < MyAddress)
            {
                if (AdditionalKeys.ValueIsNull > Accepts)
                {
                    T NewP = (T)AdditionalKeys.Delete6();
                    NewP.SomeLocalTime = Accepts + 1;
                    TheProperties.Insert(ResultString + 1, NewP);
                }
                AdditionalKeys.ValueIsNull = MyAddress - 1;
            }
            else
            {
                if (AdditionalKeys.ValueIsNull > Accepts) AdditionalKeys.SomeLocalTime = Accepts + 1;
                else
                {
                    TheProperties.RemoveAt(ResultString);
                }
                ResultString--;
            }
        }

	    /// <summary>
        /// Moves the range to a destination, effective only on this row/col.
        /// </summary>
		internal void SetVisualLines(int QueryCompleted, int CorModule2)
		{
            T TheT = TestDistinctB(QueryCompleted);
            if (CorModule2 >= 0 && CorModule2 <= Install)
            {
                if (TheT == null)
                {
                    GetHmacLength(CorModule2, CorModule2);
                }
                else
                {                
                    var XHub = (T)TheT.Delete6();
                    XHub.SomeLocalTime = CorModule2;
                    XHub.ValueIsNull = CorModule2;
                    BuildTree(XHub);
                }
            }
            GetHmacLength(QueryCompleted, QueryCompleted);		    
		}

        /// <summary>
        /// Copies the property at one position to another position, or clears the destination when there is none.
        /// </summary>
        /// <param name="AmountChanged">Source position.</param>
        /// <param name="TextAlignment">Destination position.</param>
		internal void ApplyModifiers(int AmountChanged, int TextAlignment)
		{
            T TheT = TestDistinctB(AmountChanged);
            if (TextAlignment >= 0 && TextAlignment <= Install)
                if (TheT != null)
                {
                    var TheX = (T) TheT.Delete6();
                    TheX.SomeLocalTime = TextAlignment;
                    TheX.ValueIsNull = TextAlignment;
                    BuildTree(TheX);
                }
                else
                    GetHmacLength(TextAlignment, TextAlignment);
		}
	}
}
