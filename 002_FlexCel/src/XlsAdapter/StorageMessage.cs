/*
 * Stores items with integer rectangular bounds in a region tree and answers point and rectangle
 * lookups. A node starts as a leaf holding up to Disposing items. When the leaf is full, its
 * bounds are snapped to a power-of-two square and each item moves to the one quadrant child that
 * contains it, or stays in the node's Allocations list if it crosses a midpoint. FormatLines
 * inserts an item and returns the root to keep, which is a new parent when the item lies outside
 * the current bounds. GetUsedFields collects the items along the path to one point, and GetReason
 * visits the nodes that overlap a rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.XlsAdapter
{
   internal class StorageMessage<T> where T: AnnotationList
   {
      #region Tree initialization
      /// <summary>
      /// Leaf capacity: the tenth insert into a leaf splits it.
      /// </summary>
      private const int Disposing = 10;
      /// <summary>
      /// Items held by an inner node because they cross one of its midpoints. In a leaf this stays
      /// null.
      /// </summary>
      private List<T> Allocations;
      /// <summary>
      /// Leaf storage, filled from index 0 up to MethCallConv. It is null once the node has been
      /// split, and FormatLines, OnGetPing and HandleInvite use that to tell a leaf from an inner
      /// node.
      /// </summary>
      private T[] ImportLess;
      private int MethCallConv;

      /// <summary>
      /// Node bounds. Ambience..InsertionIndex is matched against an item's TokenLength..CurveG,
      /// and NdProperty..Template against its MaxRevision..Params.
      /// </summary>
      private int Ambience;
      private int NdProperty;
      private int InsertionIndex;
      private int Template;

      /// <summary>
      /// Quadrant children: CallVirt is low in both spans, KeyName is high in the first,
      /// PageLocation is high in the second, and CenterButton is high in both.
      /// </summary>
      private StorageMessage<T> CallVirt;
      private StorageMessage<T> PageLocation;
      private StorageMessage<T> KeyName;
      private StorageMessage<T> CenterButton;

      public StorageMessage(T MemberProvider)
      {
         ImportLess = new T[Disposing];
         ImportLess[0] = MemberProvider;
         MethCallConv = 1;
         Ambience = MemberProvider.TokenLength;
         NdProperty = MemberProvider.MaxRevision;
         InsertionIndex = MemberProvider.CurveG;
         Template = MemberProvider.Params;
      }

      public StorageMessage(T HasErrors, int ImageName, int Behaviors, int ImageFormats, int Orientation)
      {
         ImportLess = new T[Disposing];
         ImportLess[0] = HasErrors;
         MethCallConv = 1;
         Ambience = ImageName;
         NdProperty = Behaviors;
         InsertionIndex = ImageFormats;
         Template = Orientation;
      }

      /// <summary>
      /// Builds a parent over KeyContainer for an item that lies outside it. The bounds become the
      /// union of both, snapped by TestRedInfo. The item stays in this node's Allocations, and the
      /// old node becomes the child whose quadrant holds its bounds.
      /// </summary>
      public StorageMessage(T TypeOfToken, StorageMessage<T> KeyContainer)
      {
         Ambience = TypeOfToken.TokenLength;
         NdProperty = TypeOfToken.MaxRevision;
         InsertionIndex = TypeOfToken.CurveG;
         Template = TypeOfToken.Params;
         OnEndRequest(KeyContainer);
         TestRedInfo();
         Allocations = new List<T>();
         Allocations.Add(TypeOfToken);
         int AllowFontLinking;
         int AllowMsoHeader;
         DoClearToolBar(out AllowFontLinking, out AllowMsoHeader);
         if (KeyContainer.Template <= AllowMsoHeader)
         {
            if (KeyContainer.InsertionIndex <= AllowFontLinking) { CallVirt = KeyContainer; return; }
            if (KeyContainer.Ambience > AllowFontLinking) { KeyName = KeyContainer; return; }
         }
         else if (KeyContainer.NdProperty > AllowMsoHeader)
         {
            if (KeyContainer.InsertionIndex <= AllowFontLinking) { PageLocation = KeyContainer; return; }
            if (KeyContainer.Ambience > AllowFontLinking) { CenterButton = KeyContainer; return; }
         }

         // Reached only when the old node's bounds cross a midpoint of the new square.
         NancyViewData.TestFind(XlsErr.ErrInternal);
      }



      /// <summary>
      /// Callers must keep the returned node as the root, since an item outside the bounds produces
      /// a new parent.
      /// </summary>
      internal StorageMessage<T> FormatLines(T IntendedFiles)
      {

         // Leaf path: the bounds grow to cover the item without snapping. On reaching Disposing
         // items, the node snaps its bounds, redistributes its items and becomes an inner node.
         if (ImportLess != null)
         {
            ImportLess[MethCallConv] = IntendedFiles;
            MethCallConv++;
            if (IntendedFiles.TokenLength < Ambience) Ambience = IntendedFiles.TokenLength;
            if (IntendedFiles.MaxRevision < NdProperty) NdProperty = IntendedFiles.MaxRevision;
            if (IntendedFiles.CurveG > InsertionIndex) InsertionIndex = IntendedFiles.CurveG;
            if (IntendedFiles.Params > Template) Template = IntendedFiles.Params;

            if (MethCallConv < Disposing) return this;
            TestRedInfo();
            InferType();
            MethCallConv = 0;
            ImportLess = null;
            return this;
         }

         // The item fits inside this inner node, so it is routed down.
         if (IntendedFiles.TokenLength >= Ambience && IntendedFiles.CurveG <= InsertionIndex 
            && IntendedFiles.MaxRevision >= NdProperty && IntendedFiles.Params <= Template)
         {
            int AllowFontLinking;
            int AllowMsoHeader;
            DoClearToolBar(out AllowFontLinking, out AllowMsoHeader);
            CloseMethod(AllowFontLinking, AllowMsoHeader, IntendedFiles);
            return this;
         }
         return new StorageMessage<T>(IntendedFiles, this);
      }

      private void InferType()
      {
         int AllowFontLinking;
         int AllowMsoHeader;
         DoClearToolBar(out AllowFontLinking, out AllowMsoHeader);
         for (int Addresses = 0; Addresses < MethCallConv; Addresses++)
         {
            T IntendedFiles = ImportLess[Addresses];
            CloseMethod(AllowFontLinking, AllowMsoHeader, IntendedFiles);
            
         }
      }

      private void CloseMethod(int HasVariables, int RotationX, T Value5)
      {
         // A node whose span is a single value in either dimension cannot be split, so its items
         // land in Allocations.
         if (InsertionIndex > Ambience && Template > NdProperty)
         {
            // Example with bounds 0..15 in both spans: the midpoints are 7, so an item spanning
            // 2..5 by 9..12 goes to PageLocation with child bounds 0..7 by 8..15. An item spanning
            // 6..9 in the first span stays here.
            if (Value5.Params <= RotationX)
            {
               if (Value5.CurveG <= HasVariables) { TryPeek(ref CallVirt, Value5, Ambience, NdProperty, HasVariables, RotationX); return; }
               if (Value5.TokenLength > HasVariables) { TryPeek(ref KeyName, Value5, HasVariables + 1, NdProperty, InsertionIndex, RotationX); return; }
            }
            else if (Value5.MaxRevision > RotationX)
            {
               if (Value5.CurveG <= HasVariables) { TryPeek(ref PageLocation, Value5, Ambience, RotationX + 1, HasVariables, Template); return; }
               if (Value5.TokenLength > HasVariables) { TryPeek(ref CenterButton, Value5, HasVariables + 1, RotationX + 1, InsertionIndex, Template); return; }
            }
         }
         if (Allocations == null) Allocations = new List<T>();
         Allocations.Add(Value5);
      }

      /// <summary>
      /// Creates the child with the quadrant bounds on first use. An item outside an existing
      /// child's bounds gets a new node built above that child.
      /// </summary>
      private void TryPeek(ref StorageMessage<T> IsHideBySig, T CustomProperty, int DateTimeValue, int IsOver9000, int ABoolean, int LoginName)
      {
         if (IsHideBySig == null) { IsHideBySig = new StorageMessage<T>(CustomProperty, DateTimeValue, IsOver9000, ABoolean, LoginName); return; }
         if (GoToDefinition(IsHideBySig, CustomProperty.TokenLength, CustomProperty.MaxRevision, CustomProperty.CurveG, CustomProperty.Params))
         { IsHideBySig.FormatLines(CustomProperty); return; }
         IsHideBySig = new StorageMessage<T>(CustomProperty, IsHideBySig);
      }

      private bool GoToDefinition(StorageMessage<T> HttpResponse, int ProductName, int IsBsonNull, int InitString, int OnlyInC)
      {
         return (ProductName >= HttpResponse.Ambience && InitString <= HttpResponse.InsertionIndex &&
                IsBsonNull >= HttpResponse.NdProperty && OnlyInC <= HttpResponse.Template);
      }

      private void OnEndRequest(StorageMessage<T> PrivateWrite)
      {
         if (Ambience > PrivateWrite.Ambience) Ambience = PrivateWrite.Ambience;
         if (NdProperty > PrivateWrite.NdProperty) NdProperty = PrivateWrite.NdProperty;
         if (InsertionIndex < PrivateWrite.InsertionIndex) InsertionIndex = PrivateWrite.InsertionIndex;
         if (Template < PrivateWrite.Template) Template = PrivateWrite.Template;
      }

      /// <summary>
      /// Snaps the bounds to a square whose side is a power of two, aligned to a multiple of that
      /// side, doubling the side until it covers both maxima. Example: 5..12 by 3..6 gives side 8
      /// with ends 7 and 7, which miss 12, so side 16 gives 0..15 by 0..15.
      /// </summary>
      public void TestRedInfo()
      {
         int NeedsUpdates = Math.Max(Template - NdProperty, InsertionIndex - Ambience) + 1;
         NeedsUpdates = AddSyntaxError(NeedsUpdates);
         int ArrayAppend = NdProperty / NeedsUpdates * NeedsUpdates + NeedsUpdates - 1;
         int NewSmtpFrom = Ambience / NeedsUpdates * NeedsUpdates + NeedsUpdates - 1;
         while (NewSmtpFrom < InsertionIndex || ArrayAppend < Template)
         {
            NeedsUpdates *= 2;
            ArrayAppend = NdProperty / NeedsUpdates * NeedsUpdates + NeedsUpdates - 1;
            NewSmtpFrom = Ambience / NeedsUpdates * NeedsUpdates + NeedsUpdates - 1;
         }
         Template = ArrayAppend;
         InsertionIndex = NewSmtpFrom;
         NdProperty = Template + 1 - NeedsUpdates;
         Ambience = InsertionIndex + 1 - NeedsUpdates;
      }

      /// <summary>
      /// Rounds up to the next power of two by spreading the highest set bit rightwards: 5 becomes
      /// 8, and 8 stays 8.
      /// </summary>
      private static int AddSyntaxError(int HasTypes)
      {
         HasTypes--;
         HasTypes |= HasTypes >> 1;
         HasTypes |= HasTypes >> 2;
         HasTypes |= HasTypes >> 4;
         HasTypes |= HasTypes >> 8;
         HasTypes |= HasTypes >> 16;
         HasTypes++;
         return HasTypes;
      }

      #endregion
      /// <summary>
      /// Returns null, with a null LessSource, when the point lies outside the root. Otherwise
      /// LessSource starts as the root bounds and is narrowed at each inner node to the quadrant
      /// holding the point, even when that child is absent.
      /// </summary>
      internal List<T> GetUsedFields(int MaxServerCount, int OutputCount, out AnnotationList LessSource)
      {
         if (MaxServerCount < Ambience || MaxServerCount > InsertionIndex || OutputCount < NdProperty || OutputCount > Template) { LessSource = null; return null; }
         LessSource = new AnnotationList(Ambience, NdProperty, InsertionIndex, Template);
         List<T> AsBsonMaxKey = new List<T>();
         OnGetPing(MaxServerCount, OutputCount, LessSource, AsBsonMaxKey);
         return AsBsonMaxKey;
      }

      /// <summary>
      /// Collects the crossing items of each inner node on the way down, plus all the items of the
      /// final leaf.
      /// </summary>
      private void OnGetPing(int HasFields, int TableEndpoint, AnnotationList GlobalLock, List<T> AsBsonMaxKey)
      {
         if (Allocations != null) AsBsonMaxKey.AddRange(Allocations);
         if (ImportLess != null) { for (int i = 0; i < MethCallConv; i++) AsBsonMaxKey.Add(ImportLess[i]); return; }
         StorageMessage<T> WrittenDateTimeCached = SetIsChecked(HasFields, TableEndpoint, GlobalLock);
         if (WrittenDateTimeCached != null) WrittenDateTimeCached.OnGetPing(HasFields, TableEndpoint, GlobalLock, AsBsonMaxKey);
      }

      private StorageMessage<T> SetIsChecked(int EntireSurface, int AssertMessage, AnnotationList TimeAcquiring)
      {
         int AllowFontLinking;
         int AllowMsoHeader;
         DoClearToolBar(out AllowFontLinking, out AllowMsoHeader);
         if (EntireSurface <= AllowFontLinking)
         {
            TimeAcquiring.CurveG = AllowFontLinking;
            if (AssertMessage <= AllowMsoHeader) { TimeAcquiring.Params = AllowMsoHeader; return CallVirt; }
            { TimeAcquiring.MaxRevision = AllowMsoHeader + 1; return PageLocation; }
         }
         TimeAcquiring.TokenLength = AllowFontLinking + 1;
         if (AssertMessage <= AllowMsoHeader) { TimeAcquiring.Params = AllowMsoHeader; return KeyName; }
         { TimeAcquiring.MaxRevision = AllowMsoHeader + 1; return CenterButton; }
      }

      /// <summary>
      /// Lower-half ends of the two spans. For 0..15 this gives 7, so the halves are 0..7 and
      /// 8..15.
      /// </summary>
      private void DoClearToolBar(out int ControllerType, out int IsVerbatim)
      {
         ControllerType = (InsertionIndex + Ambience + 1) / 2 - 1;
         IsVerbatim = (Template + NdProperty + 1) / 2 - 1;
      }

      /// <summary>
      /// Skips the subtree when the rectangle FirstSegment..BeginRegexType by IsFinal..LogDate
      /// misses the node bounds.
      /// </summary>
      internal void GetReason(int FirstSegment, int IsFinal, int BeginRegexType, int LogDate, bool CurrentBlock, Action<T> Truncated)
      {
         if (BeginRegexType < Ambience || FirstSegment > InsertionIndex || LogDate < NdProperty || IsFinal > Template) return;
         HandleInvite(FirstSegment, IsFinal, BeginRegexType, LogDate, CurrentBlock, Truncated);
      }

      /// <summary>
      /// Each stored item that passes its own ToByte test with the query arguments is handed to
      /// Truncated. A leaf stops at its first empty slot.
      /// </summary>
      private void HandleInvite(int ContainerName, int UseProperties, int IncludeOutput, int ContainerType, bool Succeeded, Action<T> Secondaries)
      {
         if (Allocations != null)
         {
            for (int IsConverted = 0; IsConverted < Allocations.Count; IsConverted++)
            {
               if (Allocations[IsConverted].ToByte(ContainerName, UseProperties, IncludeOutput, ContainerType, Succeeded))
                  Secondaries(Allocations[IsConverted]);
            }
         }
         if (ImportLess != null)
         {
            for (int IsExtended = 0; IsExtended < ImportLess.Length; IsExtended++)
            {
               if (ImportLess[IsExtended] == null) break;
               if (ImportLess[IsExtended].ToByte(ContainerName, UseProperties, IncludeOutput, ContainerType, Succeeded))
                  Secondaries(ImportLess[IsExtended]);
            } 
            return; 
         }
         if (CallVirt != null) CallVirt.GetReason(ContainerName, UseProperties, IncludeOutput, ContainerType, Succeeded, Secondaries);
         if (PageLocation != null) PageLocation.GetReason(ContainerName, UseProperties, IncludeOutput, ContainerType, Succeeded, Secondaries);
         if (KeyName != null) KeyName.GetReason(ContainerName, UseProperties, IncludeOutput, ContainerType, Succeeded, Secondaries);
         if (CenterButton != null) CenterButton.GetReason(ContainerName, UseProperties, IncludeOutput, ContainerType, Succeeded, Secondaries);
      }
   }
}
