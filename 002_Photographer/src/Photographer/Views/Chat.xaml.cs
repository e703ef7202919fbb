/*
 * Runs a one-to-one chat screen against a JSON web service. Every action builds a JObject with
 * service and event ids plus the two member ids from App, and CallService posts it and passes the
 * raw reply to OnDataReceived, which branches on the caller tag sent along with it. The
 * constructor sends a status update, loads the full history and starts a three-second poll for
 * unread messages, and sending and clearing go through the same path. All loaded rows are appended
 * to one messages list that backs the ListView and is copied into App.GetChatLists after each
 * change. The showing token ties the poll to the page being visible: OnDisappearing nulls it,
 * which stops the timer, and OnAppearing starts a fresh one.
 */
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TrimTextToURL;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Chat : ContentPage
    {
        public string check_id;
        /// <summary>
        /// Id given to every message appended after a successful send, so all locally added sent
        /// messages share Id 1 instead of an id from the server.
        /// </summary>
        const int _SAMPLE_ID = 1;
        private int _secondsToDelivery;

        /// <summary>
        /// Single list behind lstMsg. Full and unread loads and confirmed sends only ever append to
        /// it, and only OnToolbarItemClicked empties it.
        /// </summary>
        List<ChatList> messages;
        public string username;
        object showing = new object(); // this showing of the page: the poll started in it runs until the page disappears
        public Chat(string name)
        {

            // An exception anywhere in setup is swallowed silently, and the steps after it are
            // left undone.
            try
            {
                messages = new List<ChatList>();
                // CallService returns at its first await and isn't awaited, so this only starts
                // the status request and its reply is handled later.
                InitStatus();

                username = name;
                InitializeComponent();
                // The spinner stays on until OnDataReceived handles a reply of any kind, not just
                // the history load, so the status reply can be the one that hides it.
                Process.IsRunning = true;
                Process.IsVisible = true;
                lblUsername.Text = "Chat To - " + username;
                GetChats();
                Init();

            }
            catch
            {
            }
        }


        /// <summary>
        /// Asks the server to clear this conversation (mid plus to_from_id) and empties the local
        /// list at once, without waiting for or checking the reply, whose UPDATE_CLEARCHAT branch
        /// does nothing.
        /// </summary>
        public void OnToolbarItemClicked(object sender, EventArgs args)
        {
            dynamic job = new JObject();
            job["srvcID"] = "F100";
            job["eventID"] = "UPDATE_CLEARCHAT";
            job["mid"] = App.Amid;
            job["to_from_id"] = App.Umid;
            CallService("UPDATE_CLEARCHAT", job);
            messages.Clear();
            lstMsg.ItemsSource = "";
        }
        /// <summary>
        /// Sends a status update under the UPDATE_CHATSTA tag, whose reply is ignored. Besides the
        /// constructor, it is called once for each incoming row found by the unread poll.
        /// </summary>
        public void InitStatus()
        {
            try
            {
                dynamic job = new JObject();
                job["srvcID"] = "F100";
                job["eventID"] = "UPDATE_CHATONLINESTATUS";
                job["mid"] = App.Amid;
                job["to_from_id"] = App.Umid;
                CallService("UPDATE_CHATSTA", job);
            }
            catch (Exception ex)
            {
                // Only reached for exceptions thrown before CallService's first await, since its
                // task isn't awaited; network failures are toasted inside CallService itself.
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }


        /// <summary>
        /// Starts one poll tied to the current showing token, and the timer stops when its callback
        /// returns false after the token has changed. Example: token A starts a poll, and
        /// OnDisappearing sets showing to null, so A's next tick sees A != null and ends. If the
        /// page returns within three seconds, a new token B exists and A's tick still ends because
        /// A != B. Only the newest poll keeps fetching.
        /// </summary>
        public void Init()
        {
            try
            {
                // Captured once so the lambda compares against this call's token, not the field's
                // later value.
                var started = showing;
                System.Threading.Tasks.Task.Run(() =>
                {

                    Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                    {
                        if (started != showing) return false;

                        // Starts the fetch on the main thread, so the reply handler, which updates
                        // controls, continues there after its await.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            GetChatUnRead();
                        });
                        
                        return true;

                    });
                });
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// showing is non-null on the first appearance because of its initializer, so only a return
        /// after OnDisappearing starts a new poll; the constructor already started the first one.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (showing == null)
            {
                showing = new object();
                Init();
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            showing = null;
        }
        /// <summary>
        /// Pops the page itself and returns true to mark the press handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            Navigation.PopAsync();
            return true;
        }
        public void goToBrowser(object sender, EventArgs e)
        {
            string link = TrimText.trim(((ChatList)lstMsg.SelectedItem).Message);
            if (link.Contains("http://") || link.Contains("https://"))
            {
                Device.OpenUri(new Uri(link));
                 
            }
        }
        /// <summary>
        /// Requests the whole conversation between App.Amid and App.Umid. The reply is appended to
        /// messages without clearing it first, so this expects an empty list, as in the
        /// constructor.
        /// </summary>
        public void GetChats()
        {
            try
            {
                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_CHATMSG";
                job["mid"] = App.Amid;
                job["to_from_id"] = App.Umid;
                CallService("GetChatMsg", job);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }


        }

        /// <summary>
        /// Asks for unread messages (GET_CHATMSG_UNREAD) and is called by the poll every three
        /// seconds. Exceptions before the request's await are dropped without a message.
        /// </summary>
        public void GetChatUnRead()
        {
            try
            {
                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_CHATMSG_UNREAD";
                job["mid"] = App.Amid;
                job["to_from_id"] = App.Umid;
                CallService("GetChatUnReadMsg", job);
            }
            catch (Exception ex)
            {
            }


        }
        void btnsend_Clicked(object sender, System.EventArgs e)
        {

            txtmsg.Focus();
            try
            {
                if (String.IsNullOrWhiteSpace(txtmsg.Text))
                {
                    DisplayAlert("Alert", "Please Enter Message", "OK");
                }

                else
                {
                    // The text is posted now, but the bubble is added only after the server
                    // confirms. It uses whatever txtmsg holds at that moment, and the entry is
                    // cleared afterwards.
                    dynamic job = new JObject();
                    job["srvcID"] = "F100";
                    job["eventID"] = "NEW_CHATMSG";
                    job["from_ID"] = App.Amid;
                    job["to_Id"] = App.Umid;
                    job["message"] = txtmsg.Text;
                    job["isRead"] = "0";
                    job["isDeleted"] = "0";

                    CallService("NewChatMsg", job);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Posts the request as UTF-8 JSON to App.RestUrl with a new HttpClient per call. It passes
        /// the raw reply text, whatever its status code, to OnDataReceived together with the caller
        /// tag that selects how the reply is handled.
        /// </summary>
        public async Task CallService(string CallingPageId, JObject job)
        {
            // With no connection only a toast is shown and no handler runs, so a spinner shown
            // during loading stays visible.
            if (!App.CheckConnection())
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                return;
            }
            try
            {
                var json = JsonConvert.SerializeObject(job);
                var content = new StringContent(json, Encoding.UTF8, "text/json");
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);
                HttpResponseMessage response = await client.PostAsync(App.RestUrl, content);
                string result = response.Content.ReadAsStringAsync().Result;

                OnDataReceived(CallingPageId, result);
            }
            catch (Exception ex)
            {
                // Catches a failed post or body read. OnDataReceived catches its own errors, so
                // they don't reach here.
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Shows messages and scrolls to the last item; on an empty list DefaultIfEmpty makes last
        /// null.
        /// </summary>
        public void RefreshData()
        {
            lstMsg.ItemsSource = messages;
            var last = lstMsg.ItemsSource.Cast<Object>().DefaultIfEmpty().LastOrDefault();
            lstMsg.ScrollTo(last, ScrollToPosition.MakeVisible, true);
            lstMsg.IsRefreshing = true;
        }
        /// <summary>
        /// Dispatches on the caller tag, and success is r_code "100". r_data holds a second JSON
        /// string whose result[0] is the row list. Each row is read by position: [0] is the id
        /// parsed as int, [1] is SENT (own message, shown as sender) or INBOX (shown as receiver),
        /// and [3] is the text. Any parse or index error jumps to the catch, which only hides the
        /// spinner, so rows added before the error stay in messages but ItemsSource isn't
        /// reassigned.
        /// </summary>
        public void OnDataReceived(string CallingPageId, object oj)
        {

            try
            {


                JObject data = JObject.Parse(oj.ToString());
                if (CallingPageId == "GetChatMsg")
                {
                    if (data["r_code"].ToString() == "100")
                    {
                        var rows = JObject.Parse(data["r_data"].ToString())["result"][0].ToArray();
                        for (int i = 0; i < rows.Count(); i++)
                        {
                            var row = rows[i].ToArray();
                            if (row[1].ToString() == "SENT")
                            {
                                // Full-history rows whose sixth field is "1" are left out; the
                                // unread branch below doesn't check that field.
                                if (!row[5].ToString().Equals("1"))
                                {
                                    messages.Add(new ChatList
                                    {
                                        Id = int.Parse(row[0].ToString()),
                                        Message = row[3].ToString(),
                                        IsReceiver = false,
                                        IsSender = true
                                    });
                                }
                            }
                            else if (row[1].ToString() == "INBOX")
                            {
                                if (!row[5].ToString().Equals("1"))
                                {
                                    messages.Add(new ChatList
                                    {
                                        Id = int.Parse(row[0].ToString()),
                                        Message = row[3].ToString(),
                                        IsReceiver = true,
                                        IsSender = false
                                    });
                                }

                            }


                        }
                        // A direct assignment changes the property here because ItemsSource was
                        // null before this first load; the other branches null it first.
                        lstMsg.ItemsSource = messages;

                        // App.GetChatLists gets a copy, so later appends don't reach it until the
                        // next assignment.
                        App.GetChatLists = messages.ToList();
                        var last = lstMsg.ItemsSource.Cast<Object>().DefaultIfEmpty().LastOrDefault();
                        lstMsg.ScrollTo(last, ScrollToPosition.MakeVisible, true);
                    }
                    else
                    {
                        // A failed load empties the view but keeps messages, and a later unread
                        // reply with rows shows the list again.
                        lstMsg.ItemsSource = null;
                    }


                }
                else if (CallingPageId == "GetChatUnReadMsg")
                {
                    if (data["r_code"].ToString() == "100")
                    {

                        var rows = JObject.Parse(data["r_data"].ToString())["result"][0].ToArray();

                        // An empty result changes nothing, so a quiet poll leaves the view and
                        // scroll position alone.
                        if (rows.Count() > 0)
                        {
                            for (int i = 0; i < rows.Count(); i++)
                            {
                                var row = rows[i].ToArray();
                                if (row[1].ToString() == "SENT")
                                {
                                    messages.Add(new ChatList
                                    {
                                        Id = int.Parse(row[0].ToString()),
                                        Message = row[3].ToString(),
                                        IsReceiver = false,
                                        IsSender = true
                                    });
                                }
                                else if (row[1].ToString() == "INBOX")
                                {
                                    messages.Add(new ChatList
                                    {
                                        Id = int.Parse(row[0].ToString()),
                                        Message = row[3].ToString(),
                                        IsReceiver = true,
                                        IsSender = false
                                    });

                                    // One status update per incoming row: three INBOX rows in one
                                    // poll send three UPDATE_CHATSTA requests.
                                    InitStatus();
                                }


                            }

                            // It is the same list instance, and assigning it again wouldn't change
                            // the bindable property, so it is nulled first to make the ListView
                            // rebuild.
                            lstMsg.ItemsSource = null;
                            lstMsg.ItemsSource = messages;

                            App.GetChatLists = messages.ToList();
                            var last = lstMsg.ItemsSource.Cast<Object>().Last();
                            lstMsg.ScrollTo(last, ScrollToPosition.MakeVisible, true);
                        }





                    }


                }
                else if (CallingPageId == "NewChatMsg")
                {
                    // A send counts only when r_data is exactly "Success"; any other r_data text
                    // is shown to the user as the alert.
                    if (data["r_code"].ToString() == "100" && data["r_data"].ToString() == "Success")
                    {
                        messages.Add(new ChatList
                        {
                            Id = _SAMPLE_ID,
                            Message = txtmsg.Text.ToString(),
                            IsReceiver = false,
                            IsSender = true
                        });

                        lstMsg.ItemsSource = null;
                        lstMsg.ItemsSource = messages;

                        App.GetChatLists = messages.ToList();
                        var last = lstMsg.ItemsSource.Cast<Object>().DefaultIfEmpty().LastOrDefault();
                        lstMsg.ScrollTo(last, ScrollToPosition.MakeVisible, true);
                        txtmsg.Text = null;
                    }
                    else
                    {
                        DisplayAlert("Alert", data["r_data"].ToString(), "OK");
                    }


                }

                else if (CallingPageId == "UPDATE_CHATSTA")
                {


                }
                else if (CallingPageId == "UPDATE_CLEARCHAT")
                {

                }



                // Reached after every tag, including the ignored status and clear replies, so
                // whichever reply comes first hides the spinner.
                Process.IsRunning = false;
                Process.IsVisible = false;
            }
            catch
            {
                Process.IsRunning = false;
                Process.IsVisible = false;
            }

        }


        /// <summary>
        /// Sends the clear request with only mid, no to_from_id, and leaves the local list and view
        /// as they are. OnToolbarItemClicked is the handler that also empties the screen.
        /// </summary>
        private void tbiClearChat_Clicked(object sender, EventArgs e)
        {

            try
            {
                dynamic job = new JObject();
                job["srvcID"] = "F100";
                job["eventID"] = "UPDATE_CLEARCHAT";
                job["mid"] = App.Amid;
                CallService("UPDATE_CLEARCHAT", job);
            }
            catch (Exception ex)
            {
            }



        }

        private void lstMsg_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {

        }

        private void txtmsg_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
