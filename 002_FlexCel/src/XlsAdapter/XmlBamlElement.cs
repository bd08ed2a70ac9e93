/*
 * CachedMethods subclass whose GetMutexName, also returned through TrimFragment, copies its fields
 * after PassesSource handles the base state.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class XmlBamlElement: CachedMethods
	{
		/// <summary>
		/// A new instance starts at 1.5 here and 0.75 in OPTIONS.
		/// </summary>
		internal double IteratorClass = 1.5;
		internal double OPTIONS = 0.75;
		internal AtomicInteger Factories;
		internal AXmlDocument SspiHandle;
		internal double Initializing;
		internal long[] Hash2;
		internal readonly List<TObjectProperties> DrawFrame = new List<TObjectProperties>();

		public XmlBamlElement GetMutexName()
		{
			XmlBamlElement NewObj = new XmlBamlElement();
			PassesSource(NewObj);
			NewObj.IteratorClass = IteratorClass; 
			NewObj.OPTIONS = OPTIONS;
			NewObj.Factories = Factories; 
			NewObj.SspiHandle = SspiHandle; 
			NewObj.Initializing = Initializing; 
			// Hash2 is copied through IsComAttribute, and each DrawFrame entry is cloned through
			// ICloneable, in order, into the copy's own list, which starts empty.
			NewObj.Hash2 = IsComAttribute(Hash2); 
			if (DrawFrame != null) 
			{
				for (int i = 0; i<DrawFrame.Count; i++)
				{
					NewObj.DrawFrame.Add((TObjectProperties)((ICloneable)DrawFrame[i]).Clone());
				}
			}

			return NewObj;
		}
 

		public override ClientOptions TrimFragment()
		{
			return GetMutexName();
		}
	}
}
