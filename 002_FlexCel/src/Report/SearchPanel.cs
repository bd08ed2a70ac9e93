/*
 * Holds a text key, a value type and an integer, and applies them to a shared DynamicDrop state.
 * TestSetAliases fetches a record from the state's SpanStack, runs an overridable hook that clears
 * NextRoleIndex and sets GetOnly, then writes the new index onto the record. Virtual members
 * default to null, and Dispose does nothing here.
 */
using System;
using System.Security;
using FlexCel.Core;
using FlexCel.Render;



namespace FlexCel.Report
{
		internal class SearchPanel
		: IDisposable
 {
		
			internal TValueType FOrdinal;
			internal int ExplicitTarget;
			internal string JsonMetadata2;

			internal SearchPanel(string IsNegative, TValueType EventSourcing, int IsOther)
			{
				this.JsonMetadata2 = IsNegative;
				this.FOrdinal = EventSourcing;
				this.ExplicitTarget = IsOther;
			}

			/// <summary>
			/// Returns null without a SpanStack. Otherwise it looks up by JsonMetadata2 and
			/// NextRoleIndex, which is read here before BitwiseXor clears it.
			/// </summary>
			private TypeOfMember TrimRight( DynamicDrop BundleState)
			{
				TypeOfMember Result = null;
				if (BundleState.SpanStack != null)
				{
					Result = BundleState.SpanStack.GenerateId(JsonMetadata2, BundleState.NextRoleIndex);

					BundleState.SpanStack.GetCurrentDate();
				}

				return Result;
			}

			internal void BitwiseXor(DynamicDrop CurrentPolicy)
			{

				CurrentPolicy.NextRoleIndex = null;
				CurrentPolicy.GetOnly = FOrdinal;
			}

			/// <summary>
			/// Overrides may use the integers; the base ignores them.
			/// </summary>
			protected virtual void IsNullOrZero(int PublishedDate, int CopiedFiles, int AcceptEncoding, int ScanAndOrder, DynamicDrop LocalType)
			{
				BitwiseXor(LocalType);
			}

			internal void TestSetAliases(int InsertSQL, int Myself, int CurrentPC, int SasToken, DynamicDrop MainToolBar)
			{
				TypeOfMember tokenData = TrimRight(MainToolBar);

				IsNullOrZero(InsertSQL, Myself, CurrentPC, SasToken, MainToolBar);


				// Non-null only when SpanStack existed, so the call below has a target.
				if (tokenData != null)
				{
					tokenData.CDataName = MainToolBar.NextRoleIndex;
					MainToolBar.SpanStack.BoundLerp();
				}

			}


#region virtuals
			internal virtual TOneCellValue FromObjectUri(int UserHeaders, int AllEndpoints, int AsNullableGuid, int AllowDropOrder, ForeignKey FirstInWins, int HoistedReturn)
			{
				return null;
			}
			/// <summary>
			/// Passes zeros and a null ForeignKey to FromObjectUri.
			/// </summary>
			internal virtual TOneCellValue TestOkZero()
			{ return FromObjectUri(0, 0, 0, 0, null, 0);
			}
			internal virtual MasterWithList ExplicitUnsafe()
			{ return null;
			}
			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			protected virtual void Dispose(bool AsBoolean)
			{
			}
#endregion
		}

}
