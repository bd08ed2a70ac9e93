/*
 * Builds a palette by inserting each pixel color into a tree whose levels each take one bit of
 * red, green and blue, and summing colors in leaves at depth maxdepth. Every inner node is also
 * pushed onto a per-depth list, and HasOutput counts leaves. GetStatsValues folds the deepest
 * listed nodes into leaves until no more than the requested count remain, then numbers the leaves
 * and writes their averaged colors. GetMethodProps belongs after that step, since it returns the
 * number stored in the leaf a color's path reaches.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Draw
{
	internal class BecomeSlave //octree quantizer used to create a reduced color palette.
	{

		private static readonly int[] Mask = new int[]{0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01};

		 /// <summary>
		 /// A tree node: leaves hold a count and per-channel sums, while inner nodes hold up to
		 /// eight children and a link to the next inner node at the same depth.
		 /// </summary>
		 protected class Disable
		{
			private bool isLeaf;
			private uint count;
			private ulong total;
			private ulong totalG;
			private ulong totalB;
			private Disable[] son;
			private Disable next;
			private int index;

			public Disable(int depth, int maxdepth, BecomeSlave bd)
			{
				isLeaf = (depth == maxdepth);
				total = totalG = totalB = 0;
				count = 0;
				if (isLeaf)
				{
					bd.HasOutput++;
				
					next = null;
					son = null;
				}
				else
				{
					// Prepends this node to its depth's list, from which OnDisconnected later pops
					// nodes to merge.
					next = bd.Arbiters[depth];
					bd.Arbiters[depth] = this;

					son = new Disable[8];
				}
			}

			public void AsDeleteLeft(int rgb, int maxdepth, int depth, BecomeSlave bd)
			{
				if (isLeaf)
				{
					ToType(rgb);
					bd.SetModel(this);
				}
				else
				{
					int theLevel = 7 - depth;
					// Takes bit (7 - depth) of each channel, with red giving 4, green 2 and blue
					// 1, so at depth 0 the color 0xFF0000 gives child 4.
					int childIndex = ((((rgb >> 16) & 0xff & Mask[depth]) >> (theLevel - 2)) |
						(((rgb >> 8) & 0xff & Mask[depth]) >> (theLevel - 1)) |
						((rgb & 0xff & Mask[depth]) >> theLevel));
					Disable s = son[childIndex];
					if (s == null)
					{
						s = new Disable(depth + 1, maxdepth, bd);
						son[childIndex] = s;
					}

					s.AsDeleteLeft(rgb, maxdepth, depth + 1, bd);
				}
			}

			public Disable RogueProperty
			{
				get{return next;}
				set{next = value;}
			}

			public Disable[] ResponseLength
			{
				get{return son;}
			}

			/// <summary>
			/// Absorbs all children's sums and makes this node a leaf; the result is the net number
			/// of leaves lost, so three children give 2.
			/// </summary>
			public int Define()
			{
				total = totalG = totalB = 0;
				count = 0;
				int childnum = 0;
				for(int I = 0; I < 8; I++){
					if(son[I] != null)
					{
						total += son[I].total;
						totalG += son[I].totalG;
						totalB += son[I].totalB;
						count += son[I].count;
						childnum++;
						son[I] = null;
					}
				}
			
				isLeaf = true;
				return (childnum - 1);
			} 

			public void EmitCode(List<TUIColor> palette, ref int cont)
			{
				if(isLeaf)
				{
					// Leaves are numbered in the same depth-first order in which they are added,
					// so each index equals the leaf's palette position.
					index = cont++;
					long red = (long)(total/count);
					long green = (long)(totalG/count);
					long blue = (long)(totalB/count);

					palette.Add(TUIColor.FromArgb((int)(red),(int) green,(int) blue));
					return;
				}
				else
					for(int I = 0; I < 8; I++)
					{
						if(son[I] != null)
						{
							son[I].EmitCode(palette, ref cont);
						}
					}
			}

			public int IsLowSurrogate(int rgb, int depth)
			{
				int Res = index;
				if (!isLeaf)
				{
					int theLevel = 7 - depth;
					int childIndex = ((((rgb >> 16) & 0xff & Mask[depth]) >> (theLevel - 2)) |
						(((rgb >> 8) & 0xff & Mask[depth]) >> (theLevel - 1)) |
						((rgb & 0xff & Mask[depth]) >> theLevel));

					// A missing child means this color was never inserted.
					if (son[childIndex] != null)
						Res = son[childIndex].IsLowSurrogate(rgb, depth+1);
					else
						FlxMessages.ThrowException(FlxErr.ErrInternal);

				}
				return Res;
			}

			public void ToType(int rgb)
			{
				count++;

				total += (ulong)((rgb>>16) & 0xff);
				totalG += (ulong)((rgb>>8) & 0xff);
				totalB += (ulong)((rgb>>0) & 0xff);

			}

		}

		private int hCount;

		public int HasOutput
		{
			get{return hCount;}
			set{hCount = value;}
		}

		 protected Disable[] Arbiters
		{
			get{return arbInicio;}
		}

		protected void SetModel(Disable pos)
		{
			nextArbiter = pos;
		}
		private Disable[] arbInicio;
		private Disable nextArbiter;
		private Disable arbolfinal;

		private int maxdepth;

		public BecomeSlave(int ncolores)
		{		
			maxdepth = ncolores;
			hCount = 0;

			arbInicio = new Disable[9];

			arbolfinal = new Disable(0, maxdepth, this);
			currentrgb = 0;
			nextArbiter = null;

		}

		private int currentrgb;

		public void FromDirectory(int rgb)
		{
			
			// A repeat of the previous color reuses the leaf that SetModel stored, skipping the
			// walk down the tree.
			if (currentrgb == rgb) 
			{
				if (nextArbiter ==  null)
				{
					currentrgb = rgb;
					arbolfinal.AsDeleteLeft(rgb, maxdepth, 0, this);
				}
				else
					nextArbiter.ToType(rgb);
			}
			else
			{
				currentrgb = rgb;
				arbolfinal.AsDeleteLeft(rgb, maxdepth, 0, this);
			}

		}

		public void OnDisconnected()
		{
			int I;

			// Finds the deepest non-empty list of inner nodes, falling back to depth 0, the root,
			// when none is found.
			for(I = maxdepth-1; (I > 0); I--)
				if (arbInicio[I] != null) break;

			
			// Encuentra el primer nivel con nodos reducibles
			Disable node = arbInicio[I];      // Encuentra el nodo mas profundo
			arbInicio[I] = node.RogueProperty;

			hCount -= node.Define();
			// The cached leaf may have just been merged away, so the next color walks the tree
			// again.
			nextArbiter = null;

		}

		public List<TUIColor> GetStatsValues(int ncolores)
		{
			while(hCount > ncolores)
				OnDisconnected();


			List<TUIColor> palette = new List<TUIColor>(hCount);
			int cont = 0;
			arbolfinal.EmitCode(palette, ref cont);
			return palette;
		}

		public int GetMethodProps(int rgb)
		{
			return arbolfinal.IsLowSurrogate(rgb, 0);
		}
	}
}
