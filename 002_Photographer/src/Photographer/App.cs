/*
 * Starts the app on a navigation stack rooted at the Default page and keeps its shared state in
 * public static fields that pages read and write. Nothing here resets them, so a value stays until
 * some page overwrites it. CheckConnection asks the connectivity plugin whether the device is
 * online.
 */
using System;
using System.Collections.Generic;
using Photographer.Models;
using Photographer.Views;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace Photographer
{
    public class App : Application
    {
        public static string RestUrl = "http://127.0.0.1:5080/";

        // the member logged in on this device, and the one being viewed or chatted with
        public static string Amid, Umid, Mob, DeviceID, Version, name, Password, Status, No;
        public static bool isLoggedIn, isDashboard, isNotification;
        public static int Before_LoginStatus;

        // directory and booking context
        public static int OfcId, Category_Id, State_Id, Booked, UnBooked;
        public static string Category_Name, Location;
        public static DateTime BookingDate;

        // lists a page loaded, for the page it opens
        public static List<OfficeCategoryList> GetOfcCatList;
        public static List<States> GetStatesList;
        public static List<EmpDetails> GetEmpList;
        public static List<StolenList> GetStolenList;
        public static List<ChatList> GetChatLists;
        public static List<BookingList> GetBookingList;
        public static List<BookingDateCal> GetbookingDates;
        public static List<SalesPurchaseList> GetSalesPurchaseList;
        public static List<PurchaseList> GetPurchaseList;

        public App()
        {
            MainPage = new NavigationPage(new Default());
        }

        public static bool CheckConnection()
        {
            return CrossConnectivity.Current.IsConnected;
        }
    }
}
