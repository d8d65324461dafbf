/*
 * Exposes the generated Android resource constants under the application namespace by inheritance.
 */
using Android.Runtime;
using _Microsoft.Android.Resource.Designer;

namespace ZALRERIX.Applications {
	public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
	{
		public Resource() : base() { }
	}
}
