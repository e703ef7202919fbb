/*
 * Runs a Xamarin.Forms sign-up page that collects company, contact, state, category and photo data
 * and posts it as JSON to App.RestUrl. On construction it stores the device id, wires Enter-key
 * focus moves between entries, and requests master lists through CallService. Each server reply,
 * for masters or registration, goes through OnDataReceived, which picks its branch from the
 * CallingPageId string. The state picker fills StateId and the photo tap fills ImageBase64, and
 * btnPayNow_Clicked checks both before it sends the form. A successful registration moves on to
 * the OTP page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using Photographer.ViewModel;
using Plugin.DeviceInfo;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUP : ContentPage
    {
        OfficeCategoryViewModel vm;
        DeviceViewModel dvm;
        StringBuilder sbCategory;
        StringBuilder sbDevice;
        /// <summary>
        /// Base64 text of the picked photo. It stays null until TapGestureRecognizer_Tapped
        /// succeeds and is checked before registration.
        /// </summary>
        public string ImageBase64;
        /// <summary>
        /// Categories shown in lstCategory. IsValid requires at least one entry and
        /// btnCatRemove_Clicked removes entries by Id.
        /// </summary>
        List<OfficeCategoryList> ofcList;
        List<States> StatesList;
        /// <summary>
        /// Set by PState_SelectedIndexChanged and sent as "State". It stays 0 until a state is
        /// picked.
        /// </summary>
        public int StateId;
        /// <summary>
        /// Passed to Merge when the registration payload is built.
        /// </summary>
        OfficeCategoryList ofc;
        public SignUP()
	    {
            try
            {
                // Runs before the view exists because it only writes App.DeviceID.
                getDeviceInfo();
                vm = new OfficeCategoryViewModel();
                ofcList = new List<OfficeCategoryList>();
                ofc = new OfficeCategoryList();
                InitializeComponent();
                // Must follow InitializeComponent because the reply handler writes to Category and
                // PState. CallService is not awaited, so the constructor returns before the
                // masters arrive.
                InitMasters();
                // Each Completed handler moves focus to the next entry, in the order company name,
                // owner name, address, website, email, phone.
                txtCompanyName.Completed += (sender, e) => { txtname.Focus(); };
                txtname.Completed += (sender, e) => { txtCompanyadd.Focus(); };
                txtCompanyadd.Completed += (sender, e) => { txtWebsite.Focus(); };
                txtWebsite.Completed += (sender, e) => { txtEmail.Focus(); };
                txtEmail.Completed += (sender, e) => {
                    var email = txtEmail.Text;

                    // A blank email leaves focus where it is and shows no alert, so the field
                    // stays optional.
                    if (!string.IsNullOrWhiteSpace(txtEmail.Text))
                    {
                        Regex r = new Regex(@"^([\w\.\-\+]+)@([\w\-]+)((\.(\w){2,3})+)$");

                        if (r.Match(email).Success)
                            txtPhone.Focus();
                        else
                        {
                            DisplayAlert("Alert", "Invalid Email Id", "OK");
                            txtEmail.Focus();
                        }
                    }

                };
                txtPhone.Completed += (sender, e) => {
                    if (!string.IsNullOrWhiteSpace(txtPhone.Text))
                    {
                        // Only the length is tested. "12345" shows the alert and focus stays on
                        // the phone entry.
                        if (txtPhone.Text.Length != 10)
                        {
                            DisplayAlert("Alert", "Enter Valid Phone No", "OK");
                            return;
                        }
                        else
                            txtPassword.Focus();
                    }
                };
                
            }
            catch (Exception ex)
            {
                // Any exception during construction, including a missing control, ends in the same
                // offline toast.
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
           

        }

        private void getDeviceInfo()
        {
            App.DeviceID = CrossDeviceInfo.Current.Id;
        }
        public void InitMasters()
        {
            try
            {
                JObject job = new JObject();
                // The request is told apart only by these two strings, and the reply is routed by
                // the "BindMasters" tag.
                job["srvcID"] = "F200";
                job["eventID"] = "GET_MASTERS";
                CallService("BindMasters", job);
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
          
        }
        /// <summary>
        /// Returns false and shows one alert at the first failing rule. Required fields are checked
        /// before the password match, so a blank confirmation gets the mandatory-fields alert, not
        /// the mismatch alert.
        /// </summary>
        public bool IsValid()
        {
            
            try
            {
                if (string.IsNullOrWhiteSpace(txtname.Text) || string.IsNullOrWhiteSpace(txtCompanyadd.Text) ||
                  string.IsNullOrWhiteSpace(txtPhone.Text) || ofcList.Count == 0 || string.IsNullOrWhiteSpace(txtPassword.Text) ||
                  string.IsNullOrWhiteSpace(txtRePassword.Text))
                {

                    DisplayAlert("Alert", "Please Fill Mandatory Fields", "OK");
                    return false;
                }
                if (txtPassword.Text != txtRePassword.Text)
                {
                    DisplayAlert("Error", "Password Doesn't Match Please Try Again", "OK");
                    txtPassword.Focus();
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
                return false;
            }
        }
        public int GenerateRandomNo()
        {
            int _min = 1000;
            int _max = 9999;
            Random _rdm = new Random();
            // Random.Next excludes its upper bound, so adding 1 makes 9999 reachable and the
            // result lies in 1000..9999.
            return _rdm.Next(_min, _max + 1);
        }
        /// <summary>
        /// Copies whatever remains of input into memory, then encodes it. Every 3 bytes become 4
        /// characters, so a 300,000-byte photo yields 400,000 characters.
        /// </summary>
        public static string StreamToBase64String(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return System.Convert.ToBase64String(ms.ToArray());
            }
        }
        
        /// <summary>
        /// Focus handlers like this one reveal the caption label over their entry. Nothing shown
        /// here hides it again.
        /// </summary>
        public void displayTextName(object sender, FocusEventArgs e)
        {
            disCompanyName.IsVisible = true;
        }
        public void displayTextName1(object sender, FocusEventArgs e)
        {
            dispName.IsVisible = true;
        }
        public void displayTextName2(object sender, FocusEventArgs e)
        {
            dispWeb.IsVisible = true;
        }
        public void displayTextName3(object sender, FocusEventArgs e)
        {
            dispEmail.IsVisible = true;
        }
        public void displayTextName4(object sender, FocusEventArgs e)
        {
            dispPhone.IsVisible = true;
        }
        public void displayTextName5(object sender, FocusEventArgs e)
        {
            dispPassword.IsVisible = true;
        }
        public void displayTextName6(object sender, FocusEventArgs e)
        {
            dispRepassword.IsVisible = true;
        }
        private async void btnPayNow_Clicked(object sender, EventArgs e)
        {
            if (IsValid())
            {
                // IsValid has already rejected an empty list, so this alert is reached only if the
                // list empties between the two checks.
                if (ofcList.Count == 0)
                {
                    await DisplayAlert("Alert", "Please Add Category", "Ok");
                    return;

                }
                // StateId is filled only when a picker item is chosen, so this check keeps a state
                // id of 0 from being sent.
                if (PState.SelectedItem == null)
                {
                    await DisplayAlert("Alert", "Select State", "Ok");
                    return;
                }

                if (ImageBase64 == null)
                {
                    await DisplayAlert("Alert", "Select image", "Ok");
                    return;
                }
                // A string of ten characters or fewer is treated the same as no image.
                if(ImageBase64.Length <= 10)
                {
                    await DisplayAlert("Alert", "Select image", "Ok");
                    return;
                }
                activityIndicator.IsVisible = true;
                JObject job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "REGISTRATION";
                job["CompanyName"] = txtCompanyName.Text?.Trim();
                job["CompanyAddr"] = txtCompanyadd.Text.Trim();
                job["State"] = StateId;
                job["Website"] = txtWebsite.Text;
                job["Email"] = txtEmail.Text;
                job["photo"] = ImageBase64;
                job["Phone"] = txtPhone.Text;
                job["Password"] = txtPassword.Text;
                job["SignupID"] = 7;
                job["OwnerName"] = txtname.Text;
                JObject dev = new JObject();

                // The payload is assembled by merging job's properties into a fresh JObject, and
                // ofc is merged after it.
                dev.Merge(job);
                dev.Merge(ofc);
                var httpContent = new StringContent(dev.ToString(), Encoding.UTF8, "text/json");
                string result = "";
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.BaseAddress = new Uri(App.RestUrl);
                        // The form is posted to the same URL as the masters request and is told
                        // apart by eventID "REGISTRATION".
                        var response = await httpClient.PostAsync(App.RestUrl, httpContent);
                        result = await response.Content.ReadAsStringAsync();
                    }
                }
                catch (Exception ex)
                {
                    // The spinner must be hidden here because OnDataReceived, which normally hides
                    // it, is skipped on a failed post.
                    activityIndicator.IsVisible = false;
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
                    return;
                }

                // The "Registraion" tag must match the spelling compared in OnDataReceived.
                OnDataReceived("Registraion", result);
            }
        }
        /// <summary>
        /// Shows the offline toast without posting when App.CheckConnection is false. Otherwise it
        /// posts job and hands the raw reply text to OnDataReceived under CallingPageId.
        /// </summary>
        public async Task CallService(string CallingPageId, JObject job)
        {
            if (!App.CheckConnection())
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
                return;
            }
            try
            {
                string json = JsonConvert.SerializeObject(job);
                var httpContent = new StringContent(json, Encoding.UTF8, "text/json");


                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);
                HttpResponseMessage response = await client.PostAsync(App.RestUrl, httpContent);
                // The body is read through .Result, which blocks until the response content has
                // been read, instead of awaiting it.
                string result = response.Content.ReadAsStringAsync().Result;
                OnDataReceived(CallingPageId, result);
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Expects a reply with "r_code" and, for masters, an "r_data" string that itself holds
        /// JSON. Any parse or index error lands in the catch as the offline toast.
        /// </summary>
        public async void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                activityIndicator.IsVisible = false;
                JObject job = JObject.Parse(oj.ToString());
                if (CallingPageId == "BindMasters")
                {
                    // Master lists are bound only when r_code is "100". Any other code leaves both
                    // pickers empty with no alert.
                    if (job["r_code"].ToString() == "100")
                    {
                        List<OfficeCategoryList> categories = new List<OfficeCategoryList>();
                        // result[0] holds the category rows and result[1] the state rows. Each row
                        // is read by position, so a row ["3","Name"] becomes Id 3 with the name
                        // "Name".
                        var values = JObject.Parse(job["r_data"].ToString())["result"][0].ToArray();
                        if (values.Count() > 0)
                        {
                            for (int i = 0; i < values.Count(); i++)
                            {

                                var row = values[i].ToArray();
                                categories.Add(new OfficeCategoryList()
                                {
                                    Id = int.Parse(row[0].ToString()),
                                    CategoryName = row[1].ToString()
                                });
                            }
                            Category.ItemsSource = categories;
                            // Also stored on App, so other pages can reuse the list without asking
                            // the server again.
                            App.GetOfcCatList = categories;
                            
                        }

                        List<States> states = new List<States>();
                        var StateValues = JObject.Parse(job["r_data"].ToString())["result"][1].ToArray();
                        if (StateValues.Count() > 0)
                        {
                            for (int i = 0; i < StateValues.Count(); i++)
                            {

                                var row = StateValues[i].ToArray();
                                states.Add(new States()
                                {
                                    state_id = int.Parse(row[0].ToString()),
                                    state_name = row[1].ToString()

                                });
                            }
                            PState.ItemsSource = states;
                            App.GetStatesList = states;
                            
                        }



                    }
                }

                else if (CallingPageId == "Registraion")
                {

                    // Codes other than "100" with r_data "Success" lead to the same image-size
                    // alert. Only the "101" case is named here.
                    if (job["r_code"].ToString() == "101")
                    {
                        await DisplayAlert("Alert", "Please Upload the Image size less then 1mb", "Ok");
                        Image1.Focus();
                        return;
                    }

                    else
                        if (job["r_code"].ToString() == "100" && job["r_data"].ToString() == "Success")
                    {
                        // Only this outcome leaves the page. Every other reply keeps the user on
                        // the form with focus on the image.
                        await Navigation.PushAsync(new OTP("2"));

                    }
                    else
                    {
                        await DisplayAlert("Alert", "Please Upload the Image size less then 1mb", "Ok");
                        Image1.Focus();
                        return;

                    }

                }
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();

            }


        }

        private void Category_SelectedIndexChanged(object sender, EventArgs e)
        {

        }


       
        private void btnCatRemove_Clicked(object sender, EventArgs e)
        {
            try
            {
                var button = (Button)sender;
                // CommandParameter must hold an int Id. A missing or differently typed value
                // throws and shows the offline toast.
                var id = (int)button.CommandParameter;

                // SingleOrDefault throws if two entries share the Id, and the catch then shows the
                // toast.
                OfficeCategoryList itemToRemove = ofcList.SingleOrDefault(r => r.Id == id);

                if (itemToRemove != null)
                {
                    ofcList.Remove(itemToRemove);
                }
                // Clearing ItemsSource first makes the list redraw, since List<T> raises no change
                // notifications.
                lstCategory.ItemsSource = null;
                lstCategory.ItemsSource = ofcList;
            }

            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }

        }

        private void PState_SelectedIndexChanged(object sender, EventArgs e)
        {
            dispState.IsVisible = true;
            // A null selection fails this cast and the exception is not caught here.
            StateId = ((States)PState.SelectedItem).state_id;
        }

        private  async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Alert", "picking a photo is not supported", "ok");
                    return;
                }
                imgText.IsVisible = true;
                var options = new PickMediaOptions()
                {
                    CompressionQuality = 100,
                    PhotoSize = PhotoSize.Small
                };

                var file = await CrossMedia.Current.PickPhotoAsync(options);

                // A cancelled pick returns null and leaves any earlier ImageBase64 and preview as
                // they were.
                if (file == null)
                {

                    return;
                }
                using (var stream = file.GetStream())
                    ImageBase64 = SignUP.StreamToBase64String(stream);

                // The preview opens a fresh stream through the factory, because the stream used
                // for encoding has already been disposed.
                Image1.Source = ImageSource.FromStream(() => file.GetStream());
            }
            catch (Exception ex)
            {
                // Every failure here, not only a permission denial, shows this storage-permission
                // toast.
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "Please allow storage Permission", Android.Widget.ToastLength.Long).Show();
            }
        }

        public bool IsValidCat()
        {

            try
            {
                // A Picker reports -1 while nothing is selected.
                if (Category.SelectedIndex == -1)
                {
                    DisplayAlert("Alert", "Please Select Category", "OK");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
                return false;
            }
        }
    }
}
