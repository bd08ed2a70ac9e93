/*
 * Base for lookups that search a range or an array for a value and return an entry from a given
 * column; subclasses supply the search through four abstract methods. TryGetType reads an optional
 * boolean flag, the column index, the source and the searched value. It then picks one of the four
 * methods, depending on whether the source came as an array and whether the flag is set.
 * TestBsonArray and NewCombGuid are helpers for subclasses: value equality with case-insensitive
 * text, and keeping a best candidate as a search advances.
 */
using System;

namespace FlexCel.Core
{
	[Alias("Object", "TFormulaValue")]
	internal abstract class ClassWithTitle : CSDemo
	{
		protected abstract object GetBounds(ExcelFile IsAutoInc, int TestServer, int MethodCall, int Headers, int IsHoisted, int IsByReference, object NewImageHeight, int Tooltip,
			TEvalState ColorOutLow, CodeTimer ObjectsLoaded);

		protected abstract object EmitCode(object[,] AsBsonMaxKey, object BuildingEngine, int GivenName, bool IncludeLength);

		protected abstract object DoMaxima(ExcelFile Extension, int BlobEndpoint, int SymMethod, int Primary, int ItemsMoved, int MessageList, object IndexFilePath, int ListName, TEvalState ConferenceName, CodeTimer Recipient);

		protected abstract object ObtainLock(object[,] Authenticate, object RBraceToken, int CallbackUrl, bool Signum);
		
		internal ClassWithTitle(int MergePolicy, OAuthProvider OrderedNodes, TrampolineSym CallZone) : base(MergePolicy, OrderedNodes, CallZone)
		{
		}

		/// <summary>
		/// Null matches only null. Two strings match ignoring case: through PolyType.GetMemberType
		/// with the current culture when UploadDate is set, and ordinally otherwise. Anything else,
		/// including a string against a non-string, falls to Equals.
		/// </summary>
		internal static bool TestBsonArray(object BasisSet, object NumberMoved, bool UploadDate)
		{
			if (BasisSet == null)
				return (NumberMoved == null);

			if (BasisSet is string s1)
			{
				if (NumberMoved is string s2)
				{
					if (UploadDate)
						return PolyType.GetMemberType(s2, s1, StringComparison.CurrentCultureIgnoreCase, true);
					return string.Equals(s2, s1, StringComparison.OrdinalIgnoreCase);
				}
			}

			return BasisSet.Equals(NumberMoved);
		}

		/// <summary>
		/// Only TrackingList and TextContent update the candidate, with direction 1 and -1
		/// respectively; any other mode returns InSendBytes unchanged.
		/// </summary>
		protected static object NewCombGuid(ChannelID OneTimeMode, object InSendBytes, object Padding, object SimpleProperty, ref int AccessTokenUrl, int SimpleVersion)
		{
			switch (OneTimeMode)
			{
				case ChannelID.TrackingList:
					InSendBytes = ForbiddenIfNot(Padding, SimpleProperty, InSendBytes, 1, ref AccessTokenUrl, SimpleVersion);
					break;

				case ChannelID.TextContent:
					InSendBytes = ForbiddenIfNot(Padding, SimpleProperty, InSendBytes, -1, ref AccessTokenUrl, SimpleVersion);
					break;
			}
			return InSendBytes;
		}

		/// <summary>
		/// FullText becomes the new best only if its comparison with Details, times LocationImage,
		/// is negative. If a best already exists, its comparison with that best, times
		/// LocationImage, must also be positive. MessagesSent then records IsForwarder. A null
		/// FullText compares as 0, so it is never chosen here.
		/// </summary>
		private static object ForbiddenIfNot(object FullText, object Details, object Rectangle, int LocationImage, ref int MessagesSent, int IsForwarder)
		{
			var Err = TFlxFormulaErrorValue.ErrNA;
			var r1 = (FullText == null) ? 0 : NotFound.ReplaceNumber(FullText, Details, out Err);

			// For direction -1, a null value still records IsForwarder while MessagesSent is -1.
			if ((FullText == null) && LocationImage == -1 && MessagesSent == -1) MessagesSent = IsForwarder;

			if (Err == (TFlxFormulaErrorValue)255 && checked(r1 * LocationImage) < 0)
			{
				if (Rectangle == null)
				{
					Rectangle = FullText;
					MessagesSent = IsForwarder;
				}
				else
				{
					var Err2 = TFlxFormulaErrorValue.ErrNA;
					var r2 = (FullText == null) ? 0 : NotFound.ReplaceNumber(FullText, Rectangle, out Err2);

					if (Err2 == (TFlxFormulaErrorValue)255 && checked(r2 * LocationImage) > 0)
					{
						Rectangle = FullText;
						MessagesSent = IsForwarder;
					}
				}
			}

			return Rectangle;
		}

		internal override object TryGetType(ChangePassword OnceProp, DoubleOps IsFrozen, MisfireHandler Sharing, TEvalState LengthLength, CodeTimer DequeueCount)
		{
			var Lookup = true;
			// The flag stays true when there is no fourth argument; a value TestUpdate cannot read
			// gives ErrValue.
			if (OldParameter > 3)
			{
				var valy = OnceProp.Reshow(IsFrozen, LengthLength, DequeueCount);
				if (valy is TFlxFormulaErrorValue)
					return valy;

				if (!NotFound.TestUpdate(valy, out Lookup))
					return TFlxFormulaErrorValue.ErrValue;
			}

			var oCol = OnceProp.Reshow(IsFrozen, LengthLength, DequeueCount);
			if (oCol is TFlxFormulaErrorValue)
				return oCol;
				
			// A column index below 1 is rejected by returning Err.
			if (!NotFound.SetChildByRole(oCol, out int Col, out var Err) || Col < 1)
				return Err; 

			TCellRef t1;
			TCellRef t2;
			object[,] TempR;
			var Bailiff = NotFound.RuleTypeFor(OnceProp, IsFrozen, LengthLength, DequeueCount, out t1, out t2, out TempR, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (Bailiff != (TFlxFormulaErrorValue)255) return Bailiff;

			// A range spanning two files or two sheets is rejected.
			if (t1 != null && (t1.UseProperties != t2.UseProperties || t1.Current != t2.Current)) return TFlxFormulaErrorValue.ErrRef;
			NotFound.IntroCard(ref t1, ref t2); //order arguments.

			object b = OnceProp.Reshow(IsFrozen, LengthLength, DequeueCount);
			if (b is TFlxFormulaErrorValue)
				return b;
				
			// An array source goes to ObtainLock or EmitCode, and a cell range goes to DoMaxima or
			// GetBounds. Only the paths taken with the flag false reject a null or FoodTypeInfo
			// value with ErrNA.
			if (TempR != null)
			{
				if (Lookup)
					return ObtainLock(TempR, b, Col, IsFrozen.TableName);
					
				if (b == null || b is FoodTypeInfo)
					return TFlxFormulaErrorValue.ErrNA;

				return EmitCode(TempR, b, Col, IsFrozen.TableName);
			}

			if (Lookup)
				return DoMaxima(t1.UseProperties, t1.Current, t1.Connection, t1.Forwarders, t2.Connection, t2.Forwarders, b, Col, LengthLength, DequeueCount);

			if (b == null || b is FoodTypeInfo)
				return TFlxFormulaErrorValue.ErrNA;
				
			return GetBounds(t1.UseProperties, t1.Current, t1.Connection, t1.Forwarders, t2.Connection, t2.Forwarders, b, Col, LengthLength, DequeueCount);
		}
	}
}
