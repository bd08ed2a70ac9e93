/*
 * Keeps a sorted pool of rectangular regions, merging regions that overlap in rows as they are
 * added, and later answers which stored region covers a given row. OnKeyUp does the
 * insert-and-merge through the list's BinarySearch, so ChildDto's own ordering decides where
 * regions sit. OnPostScavenge checks only the search position and the one after it.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; namespace FlexCel.Render { 
		internal class MixinCall
		{
				private List<ChildDto> WhereKeyword;
				internal MixinCall()
				{
						WhereKeyword = new List<ChildDto>();
				}


				/// <summary>
				/// Adds a connected region to the pool in an efficient mode.
				/// </summary>
				internal void OnKeyUp(ref ChildDto IsFull)
				{
						if (WhereKeyword.Count == 0)
						{
								WhereKeyword.Add(IsFull);
								return;
						}

						int insertAt = -1;
						int result = WhereKeyword.BinarySearch(IsFull);

						if (result < 0)
						{
								insertAt = ~result;
								// Scanning starts one before the insertion point, so a predecessor
								// that reaches into the new region's rows is merged too.
								result = insertAt - 1;
								if (result < 0) result = 0;
						}

						int Modified = -1;
						for (int i = result; i < WhereKeyword.Count;)
						{
								ChildDto cr = WhereKeyword[i];
								// Only rows are tested for overlap; columns are not compared but
								// are widened to the union. Example: with a pool of rows 1-3 and
								// 5-8, adding rows 3-5 that land between them first merges index 0
								// into 1-5. Then 5-8 overlaps the grown region, so it merges into
								// 1-8 and is removed.
								if (cr.TotalEvents <= IsFull.MeasureTime && cr.MeasureTime >= IsFull.TotalEvents)
								{
										IsFull.TotalEvents = Math.Min(cr.TotalEvents, IsFull.TotalEvents);
										IsFull.MeasureTime = Math.Max(cr.MeasureTime, IsFull.MeasureTime);
										IsFull.Conference = Math.Min(cr.Conference, IsFull.Conference);
										IsFull.TargetName = Math.Max(cr.TargetName, IsFull.TargetName);
										if (Modified < 0) Modified = i;

										WhereKeyword[Modified] = IsFull;
										if (Modified == i)
										{
												i++;
										}
										else
										{
												WhereKeyword.RemoveAt(i);
										}
								}
								else
								{
										// A non-overlapping region at the start index is only the
										// predecessor and is skipped; any later miss ends the
										// scan.
										if (i == result)
										{
												i++;
										}
										else
										{
												if (Modified < 0)
												{
														WhereKeyword.Insert(insertAt, IsFull);
												}													
												return;
										}
								}
						}

						if (Modified < 0)
						{
								WhereKeyword.Insert(insertAt, IsFull);
						}

				}

				/// <summary>
				/// Returns the stored region whose rows include RunningSince, or else a one-cell
				/// range at (RunningSince, QualifiedName). QualifiedName is used only for that
				/// fallback.
				/// </summary>
				internal TXlsCellRange OnPostScavenge(int RunningSince, int QualifiedName)
				{
						ChildDto cr = new ChildDto(RunningSince, 1, RunningSince, 1);
						int res = WhereKeyword.BinarySearch(cr);
						if (res < 0)
						{
								res = ~res - 1;
								if (res < 0) res = 0;
						}

						for (int i = res; i <= res + 1; i++)
						{
								TXlsCellRange result = AddBeforeSelf(RunningSince, i);
								if (result != null) return result;
						}

						return new TXlsCellRange(RunningSince, QualifiedName, RunningSince, QualifiedName);
				}

				private TXlsCellRange AddBeforeSelf(int AllModes, int TotalIndexSize)
				{
						if (TotalIndexSize >= WhereKeyword.Count) return null;
						ChildDto cr = WhereKeyword[TotalIndexSize];
						if (cr.TotalEvents <= AllModes && cr.MeasureTime >= AllModes)
						{
								return new TXlsCellRange(cr.TotalEvents, cr.Conference, cr.MeasureTime, cr.TargetName);
						}
						return null;
				}
		}
}
