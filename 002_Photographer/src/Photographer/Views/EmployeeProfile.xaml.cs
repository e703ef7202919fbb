/*
 * Code-behind for an employee profile page. The constructor sets the category list's item
 * template, then starts profile binding and two service requests. Each request is a JObject
 * carrying a service code, an event name and App.Amid, passed to CallService with a tag naming the
 * action. OnEdit lets a row's quantity be edited in place and sends the new value when editing
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;
using Photographer.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Syncfusion.SfCalendar.XForms;
using Plugin.Media.Abstractions;
using Plugin.Connectivity;
using Plugin.DeviceInfo;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeProfile : ContentPage
    {
        private string st_id;
        private string base64Image;
        public int StateId;
        public string ImageBase64;
        private List<OfficeCategoryList> ofcList;
        private StringBuilder sbCategory;
        private StringBuilder sbDevice;

        public EmployeeProfile()
        {
            InitializeComponent();
            lstCategory.ItemTemplate = CreateCategoryTemplate();
          
            InitMasters();
            BindEmpProfile();
            loadEmpImages();
            LoadCategoryList();
            // The list is created here and starts empty.
            ofcList = new List<OfficeCategoryList>();

        }

        private void loadEmpImages()
        {
                dynamic body = new JObject();
                body["srvcID"] = "F200";
                body["eventID"] = "LOAD_EMP_IMG";
                body["mid"] = App.Amid;

                CallService("loadEmpImg", body);
        }

        public void OnEdit(object sender, System.EventArgs e)
        {
                var button = (Button)sender;
                var id = button.CommandParameter;
                // The layout is assumed to be a StackLayout holding the Entry at index 1 and the
                // edit button at index 2. Any other arrangement throws on the cast or the index.
                var stack = (StackLayout)button.Parent;
                var entry = (Entry)stack.Children[1];
                var editbtn = (Button)stack.Children[2];

                // Each click toggles the row. The first click unlocks the Entry and shows the save
                // icon. The next click locks it, restores the edit icon and sends the text.
                if (entry.IsEnabled == false)
                {
                    entry.IsEnabled = true;
                    editbtn.Image = "saveblue32.png";
                }
                else
                {
                    entry.IsEnabled = false;
                    string editvalue = entry.Text;
                    editbtn.Image = "edit32.png";

                    dynamic body = new JObject();
                    body["srvcID"] = "F100";
                    body["eventID"] = "EDIT_QTY";
                    body["qty"] = editvalue;
                    body["mid"] = App.Amid;
                    // If CommandParameter is null, ToString throws here and nothing is sent.
                    body["id"] = id.ToString();

                    CallService("editQty", body);


                }
        }

        private void LoadCategoryList()
        {
                dynamic body = new JObject();
                body["srvcID"] = "F200";
                body["eventID"] = "GET_CATEGORY";
                body["mid"] = App.Amid;

                CallService("loadCategoryList", body);
        }
       
   


    }
}
