/*
 * Shows three tabs of counts fetched from a REST endpoint: unread chat messages per sender, sales
 * and purchases. The constructor fires three requests through CallService without awaiting them,
 * so their replies can arrive and fill the lists in any order. CallService posts a JSON command to
 * App.RestUrl and hands the reply text, tagged with a caller id, to OnDataReceived, which switches
 * on that id to bind a list or navigate. Tapping a chat first posts a read-status update and only
 * opens the Chat page once that reply reports code 100, using the name field set before the
 * request.
 */
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notifications : TabbedPage
    {
        /// <summary>
        /// Records the tapped sender as App.Umid and in name, then asks the server to mark this
        /// conversation read. The Chat page is opened later by OnDataReceived under the
        /// UpdateChatStatus id, not here. If the tapped item is not a ChatList, selectedObj is null
        /// and the catch shows the offline toast.
        /// </summary>
        private async void lstChatDetail_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                ChatList selectedObj = e.Item as ChatList;
                App.Umid = selectedObj.SenderId;
                name = selectedObj.SenderName;
                dynamic job = new JObject();
                job["srvcID"] = "F100";
                job["eventID"] = "UPDATECHATREAD_STATUS";
                job["mid"] = App.Amid;
                job["to_from_id"] = App.Umid;
                CallService("UpdateChatStatus", job);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Sender pair from the last row of a chat-count or sender reply; gotoChatDirect opens the
        /// chat with this pair.
        /// </summary>
        public string senderName = "";
        public string senderId = "";
        private async void lstSalesDetail_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Sales and purchase taps both open the same SalesPurchase page and pass nothing about
            // the tapped row.
            await Navigation.PushAsync(new SalesPurchase());
        }

        private async void lstPurchaseDetail_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            await Navigation.PushAsync(new SalesPurchase());
        }
       
        /// <summary>
        /// Sends the same read-status request as a chat tap, but for the sender held in senderId
        /// and senderName rather than a tapped row. OnDataReceived calls it once, after the chat
        /// list loads, when App.isNotification is set.
        /// </summary>
        public void gotoChatDirect()
        {
            App.Umid = senderId;
            name = senderName;
            dynamic job = new JObject();
            job["srvcID"] = "F100";
            job["eventID"] = "UPDATECHATREAD_STATUS";
            job["mid"] = App.Amid;
            job["to_from_id"] = App.Umid;
            CallService("UpdateChatStatus", job);
        }

        
        
        #region PROPERTIES
        System.Collections.Generic.List<ChatList> progress = new System.Collections.Generic.List<ChatList>();
        /// <summary>
        /// Sender name carried from a chat tap or gotoChatDirect to the Chat page that opens when
        /// the UpdateChatStatus reply succeeds.
        /// </summary>
        public string name = "";
        #endregion


        #region CONSTRUCTOR
        public Notifications()
        {
            InitializeComponent();
            // Each Init call starts a request and returns before its reply arrives. Exceptions
            // inside CallService are shown by its own catch, not by these callers.
            InitSalesCount();
            InitPurchaseCount();
            InitChatCount();
        }
        #endregion
        /// <summary>
        /// Posts the chat-count event but routes the reply under Get_sender. That branch only keeps
        /// the last row's sender id and name and does not touch the list.
        /// </summary>
        private void getSender()
        {
            dynamic job = new JObject();
            job["srvcID"] = "F200";
            job["eventID"] = "GET_CHATMSCOUNT";
            job["mid"] = App.Amid;
            CallService("Get_sender", job);

        }


        #region InitData

        /// <summary>
        /// Requests per-sender unread message counts, and the reply fills lstChatDetail. The try
        /// block only covers building the request, because the call is not awaited.
        /// </summary>
        public void InitChatCount()
        {
            try
            {
                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_CHATMSCOUNT";
                job["mid"] = App.Amid;
                CallService("Get_ChatCount", job);

            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }


        public void InitSalesCount()
        {
            try
            {
                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_SALESCOUNT";
                job["mid"] = App.Amid;
                CallService("Get_SalesCount", job);

            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

        public void InitPurchaseCount()
        {
            try
            {
                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_PURCHASECOUNT";
                job["mid"] = App.Amid;
                CallService("Get_PurchaseCount", job);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        #endregion



        #region DATABIND SERVICE

        /// <summary>
        /// Returns early with a toast when App.CheckConnection reports no connection. The reply
        /// body is read and passed on whatever the HTTP status, so errors surface as r_code values
        /// or parse failures in OnDataReceived.
        /// </summary>
        public async System.Threading.Tasks.Task CallService(string CallingPageId, JObject job)
        {
            if (!App.CheckConnection())
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                return;
            }

            try
            {
                string json = JsonConvert.SerializeObject(job);
                var httpContent = new StringContent(json, Encoding.UTF8, "text/json");
                // A new HttpClient is made on each call. The absolute App.RestUrl is posted to
                // directly, so BaseAddress does not change the target.
                var httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(App.RestUrl);
                var response = await httpClient.PostAsync(App.RestUrl, httpContent);
                // Result blocks until the body is read; the request itself was already awaited.
                var result = response.Content.ReadAsStringAsync().Result;
                OnDataReceived(CallingPageId, result);
            }
            catch(Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }


        /// <summary>
        /// Every reply is a JSON object with r_code and r_data. For the list ids, r_data is itself
        /// a JSON string whose result[0] holds the rows, each row an array of columns. Any missing
        /// key, bad index or unparsable number ends in the catch toast and leaves the lists as they
        /// were.
        /// </summary>
        public async void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                JObject job = JObject.Parse(oj.ToString());

                if (CallingPageId == "Get_sender")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        JObject table = JObject.Parse(job["r_data"].ToString());
                        var rows = table["result"][0].ToArray();
                        int count = rows.Count();
                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                var row = rows[i].ToArray();
                                senderName = row[1].ToString();
                                senderId = row[0].ToString();
                            }
                        }
                    }
                }

                if (CallingPageId == "Get_ChatCount")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        System.Collections.Generic.List<ChatList> chats = new System.Collections.Generic.List<ChatList>();

                        JObject table = JObject.Parse(job["r_data"].ToString());
                        var rows = table["result"][0].ToArray();
                        int count = rows.Count();
                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                // Columns are sender id, sender name and message count. After the
                                // loop senderId and senderName hold the last row. For example,
                                // rows [7,Ann,3] and [9,Bo,1] leave 9 and Bo, and gotoChatDirect
                                // then opens that chat.
                                var row = rows[i].ToArray();
                                senderId = row[0].ToString();
                                senderName = row[1].ToString();

                                chats.Add(new ChatList() { ReceiverId = "0", ReceiverName = "0", SenderId = row[0].ToString(), SenderName = row[1].ToString(), MsgCount = row[2].ToString() });
                            }
                            lstChatDetail.ItemsSource = chats;
                            // The flag is cleared before the call, so a later chat-count reply
                            // does not open a chat again.
                            if (App.isNotification == true)
                            {
                                App.isNotification = false;
                                gotoChatDirect();
                            }
                        }

                    }
                    else
                    {
                        // A non-100 code clears the list. A 100 code with zero rows leaves the
                        // previous ItemsSource in place.
                        lstChatDetail.ItemsSource = null;
                    }

                }

                if (CallingPageId == "Get_SalesCount")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        System.Collections.Generic.List<SalesPurchaseList> sales = new System.Collections.Generic.List<SalesPurchaseList>();

                        JObject table = JObject.Parse(job["r_data"].ToString());
                        var rows = table["result"][0].ToArray();
                        int count = rows.Count();
                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                var row = rows[i].ToArray();
                                // Column 0 is parsed as the int mid, column 1 is the name and
                                // column 3 the count; column 2 is skipped. A non-numeric id throws
                                // and drops the whole list.
                                sales.Add(new SalesPurchaseList() { mid = int.Parse(row[0].ToString()), Name = row[1].ToString(), Count = row[3].ToString() });
                            }
                            lstSalesDetail.ItemsSource = sales;
                        }


                    }
                    else
                    {
                        lstSalesDetail.ItemsSource = null;
                    }
                }

                if (CallingPageId == "Get_PurchaseCount")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        System.Collections.Generic.List<PurchaseList> purchases = new System.Collections.Generic.List<PurchaseList>();

                        JObject table = JObject.Parse(job["r_data"].ToString());
                        var rows = table["result"][0].ToArray();
                        int count = rows.Count();
                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                var row = rows[i].ToArray();
                                // Uses the same column layout as the sales rows and binds to the
                                // purchase tab.
                                purchases.Add(new PurchaseList() { mid = int.Parse(row[0].ToString()), Name = row[1].ToString(), Count = row[3].ToString() });
                            }
                            lstPurchaseDetail.ItemsSource = purchases;
                        }


                    }
                    else
                    {
                        lstPurchaseDetail.ItemsSource = null;
                    }
                }
                if (CallingPageId == "UpdateChatStatus")
                {
                    // Only code 100 opens the chat. Code 101 and any other code show r_data in an
                    // alert and stay on this page.
                    if (job["r_code"].ToString() == "101")
                    {
                        await DisplayAlert("Alert", job["r_data"].ToString(), "Ok");
                    }
                    else if (job["r_code"].ToString() == "100")
                    {
                        // name was set just before the request, by the tap handler or by
                        // gotoChatDirect.
                        await Navigation.PushAsync(new Chat(name));
                    }
                    else
                    {                        
                        await DisplayAlert("Alert", job["r_data"].ToString(), "Ok");
                    }
                }
            }
            catch(Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        #endregion
       
        

    }
}
