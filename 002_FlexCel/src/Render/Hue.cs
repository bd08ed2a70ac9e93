using FlexCel.Core;

#if (WPF)
using FlexCel.Render;
namespace FlexCel.Render
#elif (COMPACT_FRAMEWORK)
using FlexCel.Report; 
namespace FlexCel.Report
#elif (FlxSilverlight)
namespace FlexCelSilverlight  
#else
namespace FlexCel.Core
#endif
{
	#region Functions list

	#region Concrete Functions
	
	internal sealed class MvxReference: UrlModel //average
	{
		
		#region Methods
		internal MvxReference(int numargs, MouseLLHook ss, ThreadScope scope)
			: base(numargs, ss, scope, 0, true, false)
		{
		}

		internal override object ConsoleOutTest(BsonTypeMapper book, SimpleList sheet, TypeConverter a1, ModelDto3 arguments, Migration ps)
		{
			return KeyDown3(book, sheet, TaskStrings.FnDo14, arguments, ps, false);
		}
		#endregion
	}

	internal class Helper: UrlModel //+
	{
		#region Methods
		internal Helper(int numargs, MouseLLHook ss, ThreadScope scope)
			: base(numargs, ss, scope, 0, false, true)
		{
		}

		internal override object ConsoleOutTest(BsonTypeMapper book, SimpleList sheet, TypeConverter a1, ModelDto3 arguments, Migration ps)
		{
			return base.ConsoleOutTest(book, sheet, CaptureStream.CloseTypes, arguments, ps); //the dummy a1 argument is needed so that ref empty args are respected and assumed as zero.
		}

		internal override void FakeModule(double thisVal, ref double acum, bool wasEmpty, TypeConverter sc)
		{
			acum = acum + thisVal;
		}
		#endregion
	}

	internal class AliasedMember : UrlModel //*
	{
		#region Methods
		internal AliasedMember(int numargs, MouseLLHook ss, ThreadScope scope)
			: base(numargs, ss, scope, 0, false, true)
		{
		}

		internal override object ConsoleOutTest(BsonTypeMapper book, SimpleList sheet, TypeConverter a1, ModelDto3 arguments, Migration ps)
		{
			return base.ConsoleOutTest(book, sheet, GroupByInfo.Prior, arguments, ps); //the dummy a1 argument is needed so that ref empty args are respected and assumed as zero.
		}

		internal override void FakeModule(double thisVal, ref double acum, bool wasEmpty, TypeConverter sc)
		{
			if (!wasEmpty) 
				acum *= thisVal;
			else
				acum = thisVal;
		}
		#endregion
	}

	internal sealed class DeniedToHandle : UrlModel //min
	{
		#region Methods
		internal DeniedToHandle(int numargs, MouseLLHook ss, ThreadScope scope)
			: base(numargs, ss, scope, 0, true, false)
		{
		}

		internal override void FakeModule(double thisVal, ref double acum, bool wasEmpty, TypeConverter sc)
		{
			if (wasEmpty || thisVal < acum)
				acum = thisVal;
		}

		internal override object ConsoleOutTest(BsonTypeMapper book, SimpleList sheet, TypeConverter a1, ModelDto3 arguments, Migration ps)
		{
			return base.ConsoleOutTest(book, sheet, AjaxExtensions.AllStatistics, arguments, ps); //the dummy a1 argument is needed so that ref empty args are respected and assumed as zero.
		}
		#endregion
	}
	#endregion

	#endregion
}
