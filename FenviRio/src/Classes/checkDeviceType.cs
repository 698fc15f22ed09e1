/*
 * Declares an empty class with no members or behavior.
 */
using Android.App;
using Android.Content;
using Android.Widget;

namespace Classes
{
    public class checkDeviceType
    {
    }
}
