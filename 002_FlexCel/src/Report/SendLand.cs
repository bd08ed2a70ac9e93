/*
 * Three plain holders of settings and integers.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class SampleDialog
	{
		internal MvxImage BaseMethod;
		internal double IntentProperty;
		internal int Readers;
		internal bool Customers;
		internal TAutofitMerged DefaultHorSize;

		internal SampleDialog()
		{
			// Each SampleDialog starts with factor 1.0, Customers true and OnLastCell.
			BaseMethod = MvxImage.WebException;
			IntentProperty = 1.0;
			Customers = true;
			DefaultHorSize = TAutofitMerged.OnLastCell;
		}
	}


	internal class DerivedDto
	{
		internal int PQRSTermType;
		internal int AppSettings;
		internal int AddHandler;

		internal DerivedDto(int First, int Second, int Third)
		{
			PQRSTermType = First;
			AppSettings = Second;
			AddHandler = Third;
		}
	}


	internal class ReplicaSetTag
	{
		internal int LoggerFactory;
		internal int Shopping;
		internal SampleDialog Reader3;

		/// <summary>
		/// Both ints start at -1, and each instance owns a new SampleDialog with its defaults.
		/// </summary>
		internal ReplicaSetTag()
		{
			LoggerFactory = -1;
			Shopping = -1;
			Reader3 = new SampleDialog();
		}
	}
} //namespace
