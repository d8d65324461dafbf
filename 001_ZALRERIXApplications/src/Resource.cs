namespace ZALRERIX.Applications
{
    /// <summary>
    /// Empty subclass that exposes the generated Android resource IDs here.
    /// </summary>
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }
}
