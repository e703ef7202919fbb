// Replacement for the app's backend: login, device login, registration, OTPs, password, phone number and registration payments (LOGIN, UPDATELOGIN_STATUS, REGISTER, REGISTRATION, VERIFY_OTP, VERIFY_NUMBER, VERIFICATION_CODE, NEW_PASSWORD, UPDATE_MOBNO, PAY_CASH, PAY_PAYTM, UPDATE_REGISTRATION_PAYMENT, REMOVE_REGISTRATION).
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static partial class Events
    {
        /// <summary>srvcID F000 with no eventID. Row [mid, phone, email, name, status, login_date]; login_date is the day the member registered.</summary>
        public static JObject LOGIN(JObject q)
        {
            var rows = Rows("SELECT mid, phone, email, name, status, login_date FROM members WHERE phone = $1 AND password = $2", PhoneOf(q, "phone"), Text(q, "password"));
            return ResultOr101(rows, "Wrong Username and Password");
        }

        /// <summary>Records that the member with this phone is logged in (loggin_Status 1) on this device.</summary>
        public static JObject UPDATELOGIN_STATUS(JObject q)
        {
            var mid = MidOfPhone(PhoneOf(q, "phone"));
            if (mid == null) return Message("101", "Mobile No Not Registered");
            if (string.IsNullOrWhiteSpace(Text(q, "deviceID"))) return Message("101", "Device Id Missing");
            SetDeviceLogin(Text(q, "deviceID"), mid.Value, Number(q, "loggin_Status"));
            return Success();
        }

        /// <summary>The F100 sign-up: the about-us text, the categories ("catId-qty,...") and the device.</summary>
        public static JObject REGISTER(JObject q)
        {
            var phone = PhoneOf(q, "phone");
            var refused = RegistrationRefused(phone, Text(q, "Image"));
            if (refused != null) return refused;
            var otp = SendOtp(phone);
            var mid = AddMember(Text(q, "name"), Text(q, "company_name"), Text(q, "address"), Number(q, "state_id"), Text(q, "website"), Text(q, "email"),
                phone, Text(q, "password"), Text(q, "AboutUs"), Text(q, "Image"), otp, Text(q, "payment_mode") ?? "0", Text(q, "transaction_ID") ?? "0", null);
            foreach (var item in (Text(q, "OfficeCategory") ?? "").Split(','))
            {
                var parts = item.Split('-');
                if (parts.Length == 2 && int.TryParse(parts[0], out var category) && int.TryParse(parts[1], out var qty)) SetMemberCategory(mid, category, qty);
            }
            if (!string.IsNullOrWhiteSpace(Text(q, "deviceID"))) SetDeviceLogin(Text(q, "deviceID"), mid, Number(q, "loggin_Status"));
            return Success();
        }

        /// <summary>The F200 sign-up: other key names, no categories, device or about-us.</summary>
        public static JObject REGISTRATION(JObject q)
        {
            var phone = PhoneOf(q, "Phone");
            var refused = RegistrationRefused(phone, Text(q, "photo"));
            if (refused != null) return refused;
            AddMember(Text(q, "OwnerName"), Text(q, "CompanyName"), Text(q, "CompanyAddr"), Number(q, "State"), Text(q, "Website"), Text(q, "Email"),
                phone, Text(q, "Password"), null, Text(q, "photo"), SendOtp(phone), "0", "0", Number(q, "SignupID"));
            return Success();
        }

        /// <summary>The registration OTP: right OTP sets the member's status to the request's status ("3").</summary>
        public static JObject VERIFY_OTP(JObject q)
        {
            var phone = PhoneOf(q, "phone");
            if (MidOfPhone(phone) == null) return Message("101", "Mobile No Not Registered");
            if (!OtpMatches(phone, OtpOf(q))) return Return(false, "Invalid OTP !!!");
            Exec("UPDATE members SET status = $2, otp = NULL WHERE phone = $1", phone, Text(q, "status") ?? "3");
            return Return(true, "Success");
        }

        /// <summary>Stores and sends an OTP for a registered phone (forgot password, or resend during registration).</summary>
        public static JObject VERIFY_NUMBER(JObject q)
        {
            var phone = PhoneOf(q, "phone");
            if (MidOfPhone(phone) == null) return Message("101", "Mobile No Not Registered");
            Exec("UPDATE members SET otp = $2 WHERE phone = $1", phone, SendOtp(phone));
            return Success();
        }

        /// <summary>The forgot-password code; success answers the member id as result [[[mid]]].</summary>
        public static JObject VERIFICATION_CODE(JObject q)
        {
            var phone = PhoneOf(q, "phone");
            if (MidOfPhone(phone) == null) return Message("101", "Mobile No Not Registered");
            if (!OtpMatches(phone, OtpOf(q))) return Return(false, "Invalid Verification Code !!!");
            Exec("UPDATE members SET otp = NULL WHERE phone = $1", phone);
            return Return(true, new JArray { Rows("SELECT mid FROM members WHERE phone = $1", phone) });
        }

        public static JObject NEW_PASSWORD(JObject q)
        {
            if (string.IsNullOrWhiteSpace(Text(q, "password"))) return Message("101", "Please Enter Password");
            return Exec("UPDATE members SET password = $2 WHERE phone = $1", PhoneOf(q, "phone"), Text(q, "password")) > 0
                ? Success() : Message("101", "Mobile No Not Registered");
        }

        /// <summary>Moves the member from OldMobNo to NewMobNo and sends a new otp to the new number.</summary>
        public static JObject UPDATE_MOBNO(JObject q)
        {
            string oldPhone = PhoneOf(q, "OldMobNo"), newPhone = PhoneOf(q, "NewMobNo");
            var mid = MidOfPhone(oldPhone);
            if (mid == null) return Return(false, "Old Mobile No Not Registered");
            if (string.IsNullOrWhiteSpace(newPhone)) return Return(false, "Please Enter Mobile No");
            if (Scalar("SELECT 1 FROM members WHERE phone = $1 AND mid <> $2", newPhone, mid) != null) return Return(false, "Mobile No Already Registered");
            Exec("UPDATE members SET phone = $2, otp = $3 WHERE mid = $1", mid, newPhone, SendOtp(newPhone));
            return Return(true, "Success");
        }

        public static JObject PAY_CASH(JObject q) => SetPaymentMode(q, "Cash");

        public static JObject PAY_PAYTM(JObject q) => SetPaymentMode(q, "Paytm");

        public static JObject UPDATE_REGISTRATION_PAYMENT(JObject q)
            => Exec("UPDATE members SET transaction_id = $2, status = $3 WHERE phone = $1", PhoneOf(q, "phone"), Text(q, "transaction_ID") ?? "0", Text(q, "status") ?? "2") > 0
                ? Success() : Message("101", "Mobile No Not Registered");

        /// <summary>Cancels a registration that is not yet verified (status other than "3"), with its categories and devices.</summary>
        public static JObject REMOVE_REGISTRATION(JObject q)
        {
            var mid = Scalar("SELECT mid FROM members WHERE phone = $1 AND status <> '3'", PhoneOf(q, "phone"));
            if (mid == null) return Message("101", "No Pending Registration Found");
            Exec("DELETE FROM member_categories WHERE mid = $1", mid);
            Exec("DELETE FROM devices WHERE mid = $1", mid);
            Exec("DELETE FROM members WHERE mid = $1", mid);
            return Success();
        }

        // ---- helpers ----

        static string PhoneOf(JObject q, string key) => Text(q, key)?.Trim();

        /// <summary>The otp of a request as a number ("0042" is 42); null when absent or not a number.</summary>
        static int? OtpOf(JObject q) => int.TryParse(Text(q, "otp"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : (int?)null;

        static bool OtpMatches(string phone, int? otp) => otp != null && Scalar("SELECT 1 FROM members WHERE phone = $1 AND otp = $2", phone, otp) != null;

        static long? MidOfPhone(string phone) => (long?)Scalar("SELECT mid FROM members WHERE phone = $1", phone);

        static JObject RegistrationRefused(string phone, string image)
        {
            if (string.IsNullOrWhiteSpace(phone)) return Message("103", "Please Enter Mobile No");
            if (MidOfPhone(phone) != null) return Message("102", "Mobile No Already Registered");
            if ((image?.Length ?? 0) / 4L * 3 > 1024 * 1024) return Message("101", "Please Upload the Image size less then 1mb");
            return null;
        }

        /// <summary>A new member, status '0', registered (login_date) today; an unknown state is stored as none.</summary>
        static long AddMember(string name, string company, string address, int stateId, string website, string email, string phone,
            string password, string aboutUs, string image, int otp, string paymentMode, string transactionId, int? signupId)
            => (long)Scalar(@"INSERT INTO members (name, company_name, address, state_id, website, email, phone, password, about_us, image, otp,
                                status, login_date, payment_mode, transaction_id, signup_id)
                              VALUES ($1, $2, $3, (SELECT id FROM states WHERE id = $4), $5, $6, $7, $8, $9, $10, $11, '0', $12, $13, $14, $15) RETURNING mid",
                name, company, address, stateId, website, email, phone, password, aboutUs, image, otp, Today(), paymentMode, transactionId, signupId);

        static void SetDeviceLogin(string deviceId, long mid, int logginStatus)
            => Exec(@"INSERT INTO devices (device_id, mid, loggin_status) VALUES ($1, $2, $3)
                      ON CONFLICT (device_id) DO UPDATE SET mid = excluded.mid, loggin_status = excluded.loggin_status", deviceId, mid, logginStatus);

        /// <summary>Adds the category to the member or changes its qty; unknown categories are ignored. Returns whether a row was written.</summary>
        static bool SetMemberCategory(long mid, int categoryId, int qty)
            => Exec(@"INSERT INTO member_categories (mid, category_id, qty) SELECT $1, id, $3 FROM categories WHERE id = $2
                      ON CONFLICT (mid, category_id) DO UPDATE SET qty = excluded.qty", mid, categoryId, qty) > 0;

        static JObject SetPaymentMode(JObject q, string mode)
            => Exec("UPDATE members SET payment_mode = $2 WHERE phone = $1", PhoneOf(q, "phone"), Text(q, "payment_mode") ?? mode) > 0
                ? Success() : Message("101", "Mobile No Not Registered");
    }
}
