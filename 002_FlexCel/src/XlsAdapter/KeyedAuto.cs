/*
 * Holds a rectangle as four long edges, with LastUpdated/Cattrs as one corner and
 * StringHeap/Silent as the opposite one. It links itself into Aggregate.Ifaces whenever it is
 * built or remapped, and unlinks in CtorCountZero. Command5 adjusts the rectangle for rotation,
 * either in place or into a caller's array.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class KeyedAuto: BsonCreatorMap
	{
		internal KeyedAuto(ClassWithGuid CryptoKey, KayakRegistry DbBinaryType, DatabaseSchema IsAcquired, OpenImagesPad IdentifierType)
			: base(CryptoKey, DbBinaryType, IsAcquired, IdentifierType)
		{
			ReleaseChunk();
		}

		/// <summary>
		/// This function is for testing purposes only  
		/// </summary>
		internal static KeyedAuto TestPullAll(KayakRegistry ShardIndex, DatabaseSchema SingleValue, OpenImagesPad OtherDocType, TDrawingPoint Xv, long CryptoDriverName, long CombinationsTotal, double NotExhaustiveSchema)
		{

			// The right and bottom edges are the point's X and Y EMU plus CombinationsTotal and
			// CryptoDriverName respectively, and passing null to Command5 then rewrites the edges
			// in place.
			KeyedAuto ifaces = new KeyedAuto(new ClassWithGuid((byte)0, unchecked((ushort)(-4081)), 16), ShardIndex, SingleValue, OtherDocType)
			{
				LastUpdated = Xv.X.Emu,
				Cattrs = Xv.Y.Emu,
				StringHeap = Xv.X.Emu + CombinationsTotal,
				Silent = Xv.Y.Emu + CryptoDriverName
			};
			ifaces.AccessResult = ifaces.CurPos;
			ifaces.Command5(null, NotExhaustiveSchema);
			return ifaces;
		}

		public void Command5(long[] Db, double MigrationCode)
		{
			//normalice angle 0-359.9999
			for (; MigrationCode < 0; MigrationCode += 360) {}
			MigrationCode = (MigrationCode % 360);

			//If the shape is rotated near 90 or 270 degrees, swap width and height around the center.
			if (MigrationCode >= 45 && MigrationCode < 135 || MigrationCode >= 225 && MigrationCode < 315)
			{
				// Example: edges 0,0,100,40 at 90 degrees give centre (50,20) and half sizes 50
				// and 20, so the new edges are 30,-30,70,70, keeping the same centre with width
				// and height swapped.
				double gatewayCommand = (LastUpdated + StringHeap) / 2.0;
				double dotnetSchema = (Cattrs + Silent) / 2.0;
				long LockedResult = StringHeap - LastUpdated;
				double containerType = LockedResult / 2.0;
				long context = Silent - Cattrs;
				double WrapAsString = context / 2.0;


				// A non-null Db must hold at least four elements; it receives the result while the
				// fields stay unchanged.
				if (Db != null)
				{
					Db[0] = (long)Math.Round(gatewayCommand - WrapAsString);
					Db[1] = (long)Math.Round(dotnetSchema - containerType);
					Db[2] = Db[0] + context;
					Db[3] = Db[1] + LockedResult;
				}
				else
				{
					LastUpdated = (long)Math.Round(gatewayCommand - WrapAsString);
					Cattrs = (long)Math.Round(dotnetSchema - containerType);
					StringHeap = LastUpdated + context;
					Silent = Cattrs + LockedResult;
				}
			}
			else
			{
				if (Db != null)
				{
					Db[0] = LastUpdated;
					Db[1] = Cattrs;
					Db[2] = StringHeap;
					Db[3] = Silent;
				}
			}
		}

		protected void ReleaseChunk()
		{
			if (Aggregate != null) Aggregate.Ifaces = this;
		}

		internal override void CtorCountZero()
		{
			base.CtorCountZero();
			if (Aggregate != null) Aggregate.Ifaces = null;
		}

		protected override MvxSourceStep RemapNormal(int ImageIndex, int ImageId, DatabaseSchema SelectedIndex, KayakRegistry CardActionType, CoreTick Action)
		{
			KeyedAuto Style = (KeyedAuto)base.RemapNormal(ImageIndex, ImageId, SelectedIndex, CardActionType, Action);
			Style.ReleaseChunk();
			if (Style.Aggregate != null) Style.Aggregate.Ifaces = Style;
			return Style; 
		}
	}
}
