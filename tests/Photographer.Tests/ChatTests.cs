/*
 * Chat and notification tests need two members on one backend. The other member registers through
 * the app and is then only simulated: its messages and posts go straight to the server with
 * AppSession.Post, while the logged-in member uses the app's pages. Messages turns the chat list's
 * rows into "me:"/"them:" strings from each row's ChatList binding context. The chat page's
 * polling is exercised by letting the loop run for a few seconds with RunFor and then calling Run
 * so any request in flight finishes.
 */
using System;
using System.Linq;
using Photographer.Models;
using Photographer.Views;
using Xamarin.Forms;
using Xunit;

namespace Photographer.Tests
{
    public class ChatTests
    {
        /// <summary>Meera (a second member, the other side) and Ravi; Ravi's dashboard open.</summary>
        static AppSession TwoMembers(out string meera)
        {
            // The order matters. Register ends on LogIn, so the second member is created first and
            // OpenDashboardAs can then register and log in the main member from that same page.
            // App.Amid is afterwards the main member's id. The caller owns the session and must
            // dispose it.
            var app = new AppSession();
            app.Register("9000000002", name: "Meera Shah", category: "Videographer");
            meera = app.MemberId("9000000002");
            app.OpenDashboardAs("9876543210");
            return app;
        }

        /// <summary>
        /// Posts NEW_CHATMSG directly, as the sending phone would, with both the read and deleted
        /// flags at "0".
        /// </summary>
        static void Send(AppSession app, string from, string to, string message)
            => app.Post(new { srvcID = "F100", eventID = "NEW_CHATMSG", from_ID = from, to_Id = to, message, isRead = "0", isDeleted = "0" });

        /// <summary>
        /// Rows come back in list order; IsSender marks the logged-in member's own messages.
        /// </summary>
        static string[] Messages(AppSession app)
            => Phone.Screen.Rows(app.Find<ListView>("lstMsg")).Select(c => (ChatList)c.BindingContext).Select(m => (m.IsSender ? "me: " : "them: ") + m.Message).ToArray();

        /// <summary>
        /// The row numbers are positions in the directory lists as the server orders them, so they
        /// depend on the seeded categories and members.
        /// </summary>
        static void OpenChatWithMeera(AppSession app)
        {
            app.Tap("Directory");
            app.TapRow(2);
            app.TapRow(1);
            app.Tap("Chat.png");
        }

        /// <summary>
        /// The message sent before UPDATE_CLEARCHAT must stay hidden, while the later two show in
        /// order. Tapping the second row, which holds a web address, logs that address opened as a
        /// full link with a scheme and a trailing slash.
        /// </summary>
        [Fact]
        public void OpenChat_ShowsTheConversationWithoutClearedMessages()
        {
            using (var app = TwoMembers(out var meera))
            {
                Send(app, meera, App.Amid, "An old message");
                app.Post(new { srvcID = "F100", eventID = "UPDATE_CLEARCHAT", mid = meera, to_from_id = App.Amid });
                Send(app, meera, App.Amid, "Hello Ravi");
                Send(app, App.Amid, meera, "Hi Meera, see www.ravistudio.in");
                OpenChatWithMeera(app);
                Assert.Equal("Chat To - Meera Shah", app.Find<Label>("lblUsername").Text);
                Assert.Equal(new[] { "them: Hello Ravi", "me: Hi Meera, see www.ravistudio.in" }, Messages(app));
                app.TapRow(2);
                Assert.Equal("link: https://www.ravistudio.in/", app.Phone.Log.Last());
            }
        }

        /// <summary>
        /// Seen from the other member's side, GET_CHATMSG returns the message with INBOX at index 1
        /// and the text at index 3.
        /// </summary>
        [Fact]
        public void Send_ChecksEmptyAndStoresTheMessageForTheOtherMember()
        {
            using (var app = TwoMembers(out var meera))
            {
                OpenChatWithMeera(app);
                app.Tap("btnsend");
                Assert.Equal("Please Enter Message", app.Alert());
                app.Type("txtmsg", "Are you free on Sunday?");
                app.Tap("btnsend");
                Assert.Equal(new[] { "me: Are you free on Sunday?" }, Messages(app));
                Assert.True(string.IsNullOrEmpty(app.Find<Editor>("txtmsg").Text));
                var stored = app.Post(new { srvcID = "F200", eventID = "GET_CHATMSG", mid = meera, to_from_id = App.Amid })["r_data"]["result"][0].Single();
                Assert.Equal(new[] { "INBOX", "Are you free on Sunday?" }, new[] { stored[1].ToString(), stored[3].ToString() });
            }
        }

        /// <summary>
        /// 3.5 seconds lets the chat page's poll fire. A second interval must not add the same
        /// message again. After Back, a message sent later has to keep is_delivered at 0. SQLite
        /// returns integers as Int64, hence 0L.
        /// </summary>
        [Fact]
        public void Poll_ShowsAMessageFromTheOtherMemberOnceAndStopsWhenTheChatIsLeft()
        {
            using (var app = TwoMembers(out var meera))
            {
                OpenChatWithMeera(app);
                Send(app, meera, App.Amid, "Yes, I am free");
                app.Loop.RunFor(TimeSpan.FromSeconds(3.5));
                app.Run();
                Assert.Equal(new[] { "them: Yes, I am free" }, Messages(app));
                app.Loop.RunFor(TimeSpan.FromSeconds(3.5));
                app.Run();
                Assert.Equal(new[] { "them: Yes, I am free" }, Messages(app));

                Phone.Screen.Back();
                Send(app, meera, App.Amid, "Call me");
                app.Loop.RunFor(TimeSpan.FromSeconds(3.5));
                app.Run();
                Assert.Equal(0L, app.Sql("SELECT is_delivered FROM chats WHERE message = 'Call me'"));
            }
        }

        /// <summary>
        /// Reopening the chat from the profile page's Chat.png loads it from the server again, so
        /// only the message sent after the clear may come back.
        /// </summary>
        [Fact]
        public void ClearAllChat_EmptiesItForGood()
        {
            using (var app = TwoMembers(out var meera))
            {
                Send(app, meera, App.Amid, "Hello Ravi");
                OpenChatWithMeera(app);
                Assert.Single(Messages(app));
                app.Tap("Clear All Chat");
                Assert.Empty(Messages(app));
                Send(app, meera, App.Amid, "Are you there?");
                app.Loop.RunFor(TimeSpan.FromSeconds(3.5));
                app.Run();
                Assert.Equal(new[] { "them: Are you there?" }, Messages(app));
                Phone.Screen.Back();
                app.Run();
                app.Tap("Chat.png");
                Assert.Equal(new[] { "them: Are you there?" }, Messages(app));
            }
        }

        /// <summary>
        /// Two messages from one member give one chat row with a count of "2". The sales and
        /// purchase posts each count 1 under that member's name.
        /// </summary>
        [Fact]
        public void Notifications_CountsAndOpeningAChat()
        {
            using (var app = TwoMembers(out var meera))
            {
                Send(app, meera, App.Amid, "Hello Ravi");
                Send(app, meera, App.Amid, "Call me");
                app.Post(new { srvcID = "F100", eventID = "SAVE_SALESDESCRIPTION", Description = "Selling a Sony A7", mid = meera, Type = "Sales" });
                app.Post(new { srvcID = "F100", eventID = "SAVE_PURCHASEDESCRIPTION", Description = "Buying a gimbal", mid = meera, Type = "Purchase" });
                app.Tap("Notification");

                var chat = (ChatList)Phone.Screen.Rows(app.Find<ListView>("lstChatDetail")).Single().BindingContext;
                Assert.Equal(new[] { "Meera Shah", "2" }, new[] { chat.SenderName, chat.MsgCount });
                Phone.Screen.OpenTab("Sales");
                var sales = (SalesPurchaseList)Phone.Screen.Rows(app.Find<ListView>("lstSalesDetail")).Single().BindingContext;
                Assert.Equal(new[] { "Meera Shah", "1" }, new[] { sales.Name, sales.Count });
                Phone.Screen.OpenTab("Purchase");
                Assert.Equal("1", ((PurchaseList)Phone.Screen.Rows(app.Find<ListView>("lstPurchaseDetail")).Single().BindingContext).Count);
                app.TapRow(1);
                Assert.IsType<SalesPurchase>(app.Top);

                Phone.Screen.Back();
                Phone.Screen.OpenTab("Chats");
                app.TapRow(1);
                Assert.IsType<Chat>(app.Top);
                Assert.Equal("Chat To - Meera Shah", app.Find<Label>("lblUsername").Text);
                // Opening the chat from the notification must leave the unread count empty on the
                // server.
                Assert.Empty(app.Post(new { srvcID = "F200", eventID = "GET_CHATMSCOUNT", mid = App.Amid })["r_data"]["result"][0]);
            }
        }
    }
}
