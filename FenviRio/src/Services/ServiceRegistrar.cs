/*
 * Startup registers the login and local services with factory lambdas, binding the Android local
 * service to the local-service interface. It also registers three view models by type; it must run
 * before anything resolves these from ServiceContainer.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Java.Lang;
using Java.Util;

using ObviLio.Services;
using ObviLio.ViewModels;
using ObviLio.Utilities;
using ObviLio.API;

namespace FenviRio.Services
{
    public static class ServiceRegistrar
    {
        public static void Startup ()
        {
            ServiceContainer.Register<ILoginService>(() => new ObviLio.API.LoginService());
            ServiceContainer.Register<IR2CLocalService>(() => new SELRALINAndroidLocalService());

            ServiceContainer.Register<LoginViewModel>();
            ServiceContainer.Register<PreUseCheckUserFormsViewModel>();
            ServiceContainer.Register<PreUseCheckUserFormItemsViewModel>();

            
        }
    }
}
