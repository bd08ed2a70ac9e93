/*
 * Holds ElseIf, Event9 and a DevStore array; OnCodeChanging updates Event9 in place through
 * MatchMethod by reference, and GetGrantUrl builds a copy via TryReadLast and each entry's
 * AddListener.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MappingEngine 
	{
		internal string ElseIf;
		public UsingNamespace Event9;
		internal SepiaEffect[] DevStore;


		internal void OnCodeChanging(CaseExpr NonceContext)
		{
			UsingNamespace.MatchMethod(ref Event9, NonceContext); 
		}

		internal MappingEngine GetGrantUrl()
		{
			var Action = new MappingEngine();
			Action.ElseIf = ElseIf;
			Action.Event9 = UsingNamespace.TryReadLast(Event9);

			// A null DevStore leaves the copy's array null too.
			if( DevStore != null) 
			{
				Action.DevStore = new SepiaEffect[DevStore.Length];
				for (int Neighbor = 0; Neighbor < DevStore.Length; Neighbor++)
				{
					Action.DevStore[Neighbor] = DevStore[Neighbor].AddListener();
				}
			}

			return Action;
		}
	}
}
