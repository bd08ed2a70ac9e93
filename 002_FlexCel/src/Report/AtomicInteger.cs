namespace FlexCel.Report
{
#if (COMPACTFRAMEWORK)
#else
#if (!FRAMEWORK30)
	using System.Security.Permissions;
#endif
#endif


	internal class AtomicInteger
	{
		private double point;
		
		public double IsDelegate
		{
			get {return point;}
			set 
			{
				if (value < 0) point  = 0;
				else point = value;
			}
		}

		private double maximum;
		public double Expand
		{
			get {return maximum;}
			set {maximum = value;}
		}

		private bool enabled;
		public bool MemberCache
		{
			get {return enabled;}
			set {enabled = value;}
		}


		internal AtomicInteger(double point, double maximum, bool enabled)
		{
			IsDelegate = point;
			Expand = maximum;
			MemberCache = enabled;
		}
	}
}
