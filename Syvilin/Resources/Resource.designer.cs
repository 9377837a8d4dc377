#pragma warning disable 1591
// The resource ids the Android build generates from Resources/ (layout/splash.xml,
// values/strings.xml).

namespace Syvilin
{
	
	public partial class Resource
	{
		
		public partial class Layout
		{
			
			public const int splash = 2130903040;
		}
		
		public partial class String
		{
			
			public const int app_name = 2130968576;
			
			public const int DataSvcUrl = 2130968577;
		}
	}
}
#pragma warning restore 1591
