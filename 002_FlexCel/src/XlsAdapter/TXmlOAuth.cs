using System;
using System.Collections.Generic;
using FlexCel.Core;

#if (MONOTOUCH || ANDROID)
using Color = System.Drawing.Color;
#elif (WPF)
using Color = System.Windows.Media.Color;
#endif

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class OAuthWorkflow<T>
        where T: LongOps
	{
		protected List<T> StopReading;
		protected IComparer<T> LineCount;

		protected bool Encrypted;
		protected bool OldOffset;

		internal OAuthWorkflow()
		{
			Encrypted = false;
			StopReading = new List<T>();
		}
        
		internal void IsToken(T VisualLineMode)
		{       
            StopReading.Add(VisualLineMode);
			Encrypted = false;
			OldOffset = true;
		}
        
		internal void WithUsingScope(int HasResources, T IsNLogPresent)
		{			
            StopReading.Insert(HasResources, IsNLogPresent);
			OldOffset = true;			
		}

		protected void GetRules(T PathInfo, int ModeKind)
		{
			StopReading[ModeKind] = PathInfo;
			OldOffset = true;
		}

		internal T this[int OpenMethods]
		{
			get
			{
				return StopReading[OpenMethods];
			}

			set
			{
				GetRules(value, OpenMethods);
			}
		}
        
		internal int NoElement
		{
			get
			{
				return StopReading.Count;
			}
		}

        internal void ToFunc(TXlsCellRange ComboBox, int TestDatabase, int HasPublicKey, ChainForwarder HandlerFactory, bool ThreadId)
		{			
			for (int i = 0; i < this.NoElement; i++)
			{
                this[i].IsTypeOf(ComboBox, TestDatabase, HasPublicKey, HandlerFactory, ThreadId); 
			}			
		}

		internal void GetRange(TXlsCellRange OwnerName, int Formats, int Invoked, ChainForwarder CodeSize)
		{
			for (int i = 0; i < this.NoElement; i++)
			{
				this[i].Issue328(OwnerName, Formats, Invoked, CodeSize);
			}			
		}

		
		internal void ParseString()
		{
			this.StopReading.Sort(LineCount);
			Encrypted = true;
			OldOffset = true;
		}

		internal void Unmap2(int AllocSize)
		{
			StopReading.RemoveAt(AllocSize);
			OldOffset = true;
		}
	
		internal void WriteBuffer(T ShouldIgnore)
		{
			StopReading.Remove(ShouldIgnore);
			OldOffset = true;
        }
	}

	internal class TypeElement
	{
		internal Assumes Chains;
        internal FullInput AngleValue;
        internal ThisIsNoJoke MovedToPath;
        
        public TypeElement()
		{}

		internal void ToTypeSystem()
		{
			Chains = null;
			AngleValue = null;
			MovedToPath = null;
		}		
	}
}
