/*
 * Page whose OK button asks an Android-only implementation, resolved through DependencyService, to
 * close the app; on other platforms the button does nothing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VersionInformation : ContentPage
    {
        public string appPackageName;

        public VersionInformation()
        {
            InitializeComponent();
        }

        private void btnOK_Clicked(object sender, EventArgs e)
        {
            try
            {
                // This method will close the current app....
                if (Device.OS==TargetPlatform.Android)
                {
                    DependencyService.Get<IAndroidMethod>().CloseApp();
                }
            }
            catch (Exception)
            {
                // The bare throw passes any failure on unchanged and keeps its original stack
                // trace.
                throw;
            }
        }
    }
}
