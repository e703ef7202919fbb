/*
 * Builds the whole registration form in code: colors and two border styles go into the page
 * resources, and bordered entries, bound state and category pickers, a category list and a
 * Register button sit in a scroll view, each wired to the page's event handlers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    public partial class SignUP : ContentPage
    {
        private Label lblImage, lblCOMPANYNAME, lblName, MenName, lblCOMPANYADDRESS, lblComapnyAddr, lblState, lblWEBSITE, lblEMAIL, lblPhoneNo, MemPhone, lblOfcCategory, MemCategory, lblAboutUs, lblPassword, MemPassword1, lblRePassword, MemPassword;
        private StackLayout imgText, disCompanyName, dispName, dispState, dispWeb, dispEmail, dispPhone, dispCategory, disList, dispAbt, dispPassword, dispRepassword;
        private Entry txtCompanyName, txtname, txtWebsite, txtEmail, txtPhone, txtNoofDevice, txtPassword, txtRePassword;
        private Editor txtCompanyadd, txtAboutUs;
        private Picker PState, Category;
        private Button btnAddCategory, btnPayNow;
        private Image Image1;
        private ListView lstCategory;
        private ActivityIndicator activityIndicator;
        private ResourceDictionary AppDictionary;

        /// <summary>
        /// The XAML has to load first, because the category list takes its item template from the
        /// XAML element named "catignoreList".
        /// </summary>
        private void InitializeComponent()
        {
            this.LoadFromXaml(typeof(SignUP)); // Views/SignUP.xaml: the template of the category rows
            var captionColor = Settings.Constant.TextColor;
            var backgroundColor = Color.FromHex("#0071C1");
            var borderColor = Color.FromHex("#E1E1E1");

            AppDictionary = new ResourceDictionary();
            AppDictionary.Add("BackgroundColor", backgroundColor);
            AppDictionary.Add("BorderColor", borderColor);
            AppDictionary.Add("BackgroundColorButton", Color.FromHex("#000000"));
            AppDictionary.Add("BorderColorButton", Color.FromHex("#E1E1E1"));

            var internalViewStyle = new Style(typeof(ContentView));
            internalViewStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = backgroundColor });
            internalViewStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Fill });
            internalViewStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(1, 1, 1, 1) });
            AppDictionary.Add("InternalViewStyle", internalViewStyle);

            var borderStyle = new Style(typeof(ContentView));
            borderStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = borderColor });
            borderStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(3, 1, 1, 3) });
            AppDictionary.Add("BorderStyle", borderStyle);

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, true);
            Title = "ALL INDIA PHOTOGRAPHERS";
            BackgroundColor = Color.White;
            Resources = AppDictionary;

            double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Label Caption(string text) => new Label
            {
                Text = text,
                VerticalOptions = LayoutOptions.Center,
                TextColor = captionColor,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = smallSize,
                HorizontalTextAlignment = TextAlignment.Start
            };

            Label Required(double fontSize) => new Label
            {
                Text = "*",
                TextColor = Color.Red,
                FontAttributes = FontAttributes.Bold,
                FontSize = fontSize
            };

            StackLayout CaptionRow(Label caption, Label required) => new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(4, 0, 0, 0),
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Vertical, Children = { caption } },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                HorizontalOptions = LayoutOptions.Start,
                                Children = { required }
                            }
                        }
                    }
                }
            };

            ContentView Bordered(View content) => new ContentView
            {
                Style = borderStyle,
                Content = new ContentView { Style = internalViewStyle, Content = content }
            };

            Entry Field(string placeholder) => new Entry
            {
                Placeholder = placeholder,
                PlaceholderColor = Color.LightGray,
                BackgroundColor = Color.White
            };

            var heading = new Label
            {
                Text = " Member Registration",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 25,
                TextColor = captionColor,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // Profile image
            lblImage = Caption("Image: ");
            imgText = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                IsVisible = false,
                Padding = new Thickness(10, 0, 0, 0),
                Children = { lblImage }
            };

            Image1 = new Image
            {
                Source = "uploadimg.png",
                HeightRequest = 100,
                WidthRequest = 100
            };
            var imageTap = new TapGestureRecognizer();
            imageTap.Tapped += TapGestureRecognizer_Tapped;
            Image1.GestureRecognizers.Add(imageTap);

            var imageArea = new StackLayout { Children = { imgText, Image1 } };

            // Company name
            lblCOMPANYNAME = Caption("Company Name");
            disCompanyName = new StackLayout
            {
                Padding = new Thickness(4, 0, 0, 0),
                IsVisible = false,
                Children = { lblCOMPANYNAME }
            };
            txtCompanyName = Field("Company Name");
            txtCompanyName.Focused += displayTextName;

            // Name
            lblName = Caption("Name");
            MenName = Required(20);
            dispName = CaptionRow(lblName, MenName);
            dispName.IsVisible = false;
            txtname = Field("Name");
            txtname.Focused += displayTextName1;

            // Company address
            lblCOMPANYADDRESS = Caption("Company Address");
            lblComapnyAddr = Required(15);
            var companyAddressRow = CaptionRow(lblCOMPANYADDRESS, lblComapnyAddr);
            txtCompanyadd = new Editor
            {
                Keyboard = Keyboard.Plain,
                HeightRequest = 60,
                BackgroundColor = Color.White,
                TextColor = Color.Black
            };

            // State
            lblState = Caption("State");
            dispState = CaptionRow(lblState, Required(20));
            dispState.IsVisible = false;
            PState = new Picker
            {
                BackgroundColor = Color.White,
                ItemDisplayBinding = new Binding("state_name"),
                Title = "Select State",
                TextColor = Color.Black
            };
            PState.SetBinding(Picker.ItemsSourceProperty, "Stateslists");
            PState.SetBinding(Picker.SelectedItemProperty, "state_id");
            PState.SetBinding(Picker.SelectedIndexProperty, "state_id");
            PState.SelectedIndexChanged += PState_SelectedIndexChanged;

            // Website
            lblWEBSITE = Caption("WebSite");
            dispWeb = new StackLayout
            {
                Padding = new Thickness(4, 0, 0, 0),
                IsVisible = false,
                Children = { lblWEBSITE }
            };
            txtWebsite = Field("WebSite");
            txtWebsite.Keyboard = Keyboard.Url;
            txtWebsite.Focused += displayTextName2;

            // Email
            lblEMAIL = Caption("Email");
            dispEmail = new StackLayout
            {
                Padding = new Thickness(4, 0, 0, 0),
                IsVisible = false,
                Children = { lblEMAIL }
            };
            txtEmail = Field("Email");
            txtEmail.Keyboard = Keyboard.Email;
            txtEmail.Focused += displayTextName3;

            // Phone
            lblPhoneNo = Caption("Phone No");
            MemPhone = Required(20);
            dispPhone = CaptionRow(lblPhoneNo, MemPhone);
            dispPhone.IsVisible = false;
            txtPhone = Field("Phone No");
            txtPhone.Keyboard = Keyboard.Numeric;
            txtPhone.Focused += displayTextName4;

            // Office category
            lblOfcCategory = Caption("Office Category");
            MemCategory = Required(20);
            dispCategory = CaptionRow(lblOfcCategory, MemCategory);
            dispCategory.IsVisible = false;

            Category = new Picker
            {
                BackgroundColor = Color.White,
                Title = "Select Office Category",
                TextColor = Color.Black,
                ItemDisplayBinding = new Binding("CategoryName")
            };
            Category.SetBinding(Picker.ItemsSourceProperty, "CategoryList");
            Category.SelectedIndexChanged += Category_SelectedIndexChanged;
            Category.SetBinding(Picker.SelectedItemProperty, "Id");
            Category.SetBinding(Picker.SelectedIndexProperty, "Id");

            txtNoofDevice = Field("Qty");
            txtNoofDevice.Keyboard = Keyboard.Numeric;

            btnAddCategory = new Button
            {
                Text = "Add",
                BackgroundColor = captionColor,
                TextColor = Color.White
            };
            btnAddCategory.Clicked += btnAddCategory_Clicked;

            var categoryRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 0, 10, 0),
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Vertical, Children = { Bordered(Category) } },
                    new StackLayout { Orientation = StackOrientation.Vertical, Children = { Bordered(txtNoofDevice) } },
                    new StackLayout { Orientation = StackOrientation.Vertical, Children = { btnAddCategory } }
                }
            };

            lstCategory = new ListView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true
            };
            lstCategory.SetBinding(ListView.ItemsSourceProperty, "OfficeCategoryList");
            lstCategory.SetBinding(ListView.SelectedItemProperty, "Id");
            lstCategory.ItemTemplate = this.FindByName<ListView>("catignoreList").ItemTemplate;

            disList = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                IsVisible = false,
                HeightRequest = 200,
                Children = { lstCategory }
            };

            // About us
            lblAboutUs = Caption("About Us");
            dispAbt = new StackLayout
            {
                Padding = new Thickness(4, 0, 0, 0),
                Children = { lblAboutUs }
            };
            txtAboutUs = new Editor
            {
                HeightRequest = 80,
                TextColor = Color.Black,
                BackgroundColor = Color.White
            };

            // Password
            lblPassword = Caption("Password");
            MemPassword1 = Required(20);
            dispPassword = CaptionRow(lblPassword, MemPassword1);
            dispPassword.IsVisible = false;
            txtPassword = Field("Password");
            txtPassword.IsPassword = true;
            txtPassword.Focused += displayTextName5;

            // Confirm password
            lblRePassword = Caption("Confirmed Password");
            MemPassword = Required(20);
            dispRepassword = CaptionRow(lblRePassword, MemPassword);
            dispRepassword.IsVisible = false;
            txtRePassword = Field("Confirmed Password");
            txtRePassword.IsPassword = true;
            txtRePassword.Focused += displayTextName6;

            var form = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 0),
                Children =
                {
                    imageArea,
                    disCompanyName,
                    Bordered(txtCompanyName),
                    dispName,
                    Bordered(txtname),
                    companyAddressRow,
                    Bordered(txtCompanyadd),
                    dispState,
                    Bordered(PState),
                    dispWeb,
                    Bordered(txtWebsite),
                    dispEmail,
                    Bordered(txtEmail),
                    dispPhone,
                    Bordered(txtPhone),
                    dispCategory,
                    categoryRow,
                    disList,
                    dispAbt,
                    Bordered(txtAboutUs),
                    dispPassword,
                    Bordered(txtPassword),
                    dispRepassword,
                    Bordered(txtRePassword)
                }
            };

            btnPayNow = new Button
            {
                Text = "Register",
                BackgroundColor = captionColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                BorderRadius = 15
            };
            btnPayNow.Clicked += OnButtonClicked;

            activityIndicator = new ActivityIndicator { IsVisible = false };

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(5, 25, 5, 0),
                    Children =
                    {
                        heading,
                        form,
                        new StackLayout { Padding = new Thickness(10, 10, 10, 20), Children = { btnPayNow } },
                        new StackLayout { Children = { activityIndicator } }
                    }
                }
            };
        }
    }
}
