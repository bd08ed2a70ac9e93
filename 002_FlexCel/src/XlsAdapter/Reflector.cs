/*
 * Holds a rectangle as LuisService and Unlimited for the start point and TryAgain and
 * StateUnfocused for the far corner, and can turn it a quarter turn about its centre. DoBulkInsert
 * builds one from a point, a width, a height and an angle, then applies the angle with
 * MediaFeature. MediaFeature works either in place or into a caller's array. Each instance links
 * itself to FFunction as CallvirtGetter until EndDocument.
 */
using System;


namespace FlexCel.XlsAdapter
{
	internal class Reflector : BlockSym32
	{
		internal Reflector(FlexCel.Core.TypedValue attr, MvxStorePage data, SimpleAssign comm, WindowSettings ttl): base(attr, data, comm, ttl)
		{
			InPlaceDivRem();
		}

		internal static Reflector DoBulkInsert(MvxStorePage data, SimpleAssign comm, WindowSettings ttl, FlexCel.Core.TDrawingPoint position, Int64 height, Int64 width, double angle)
		{
			Reflector Result = new Reflector(new FlexCel.Core.TypedValue(0, 61455, 16), data, comm, ttl)
			{
				LuisService = position.X.Emu, Unlimited = position.Y.Emu, TryAgain = (position.X.Emu) + width, StateUnfocused = (position.Y.Emu) + height
			};

			Result.CheckLinked = Result.MHWND;
			Result.MediaFeature(null, angle);
			return Result;
		}

		public void MediaFeature(long[] newSize, double angle)
		{
			while (angle < 0) angle += 360;
			angle %= 360;
			// Only angles near a vertical quarter turn swap width and height about the centre. For
			// example, 0,0 to 400,200 at 90 degrees has centre 200,100 and becomes 100,-100 to
			// 300,300.
			if (angle >= 45 && angle < 135 || angle >= 225 && angle < 315)
			{
				double centerX = (LuisService + TryAgain) / 2.0;
				double centerY = (Unlimited + StateUnfocused) / 2.0;
				long oldWidth = TryAgain - LuisService;
				double halfOldWidth = oldWidth / 2.0;
				long oldHeight = StateUnfocused - Unlimited;
				double halfOldHeight = oldHeight / 2.0;

				if (newSize != null)
				{
					newSize[0] = (long)Math.Round(centerX - halfOldHeight);
					newSize[1] = (long)Math.Round(centerY - halfOldWidth);
					newSize[2] = (newSize[0]) + oldHeight;
					newSize[3] = (newSize[1]) + oldWidth;
				}
				else
				{
					LuisService = (long)Math.Round(centerX - halfOldHeight);
					Unlimited = (long)Math.Round(centerY - halfOldWidth);
					TryAgain = LuisService + oldHeight;
					StateUnfocused = Unlimited + oldWidth;
				}
			}
			else
			{
				// Without a swap, the current corners are copied out unchanged; newSize needs at
				// least four elements.
				if (newSize != null)
				{
					newSize[0] = LuisService;
					newSize[1] = Unlimited;
					newSize[2] = TryAgain;
					newSize[3] = StateUnfocused;
				}
			}
		}

		protected void InPlaceDivRem()
		{
			if (FFunction != null) ((ListItemData)FFunction).CallvirtGetter = this;
		}

		internal override void EndDocument()
		{
			base.EndDocument();
			if (FFunction != null) ((ListItemData)FFunction).CallvirtGetter = null;
		}

		protected override ParentSource TestUnsetArray(int first, int second, SimpleAssign comm, MvxStorePage data, OperatorCast context)
		{
			Reflector Result = (Reflector)base.TestUnsetArray(first, second, comm, data, context);
			Result.InPlaceDivRem();
			if (Result.FFunction != null) ((ListItemData)Result.FFunction).CallvirtGetter = Result;
			return Result;
		}
	}
}
