namespace FenviRio
{
    public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
    {
    }
}
