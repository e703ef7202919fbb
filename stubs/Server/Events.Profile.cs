// Replacement for the app's backend: own profile, own categories, settings and the member directory (GET_EMPPROFILE, LOAD_EMP_IMG, GET_CATEGORY, ADD_NEW_CATEGORY, EDIT_QTY, DELETE_ITEMS, UPDATE_EMPPROFILE, GET_SETTINGS, UPDATE_SETTINGS, CATEGORY_MASTER, REGISTRATION_OFCCAT_LIKE, REGISTRATION_MEMFILWISE).
using Newtonsoft.Json.Linq;

namespace Server
{
    public static partial class Events
    {
        /// <summary>[name, address, state name, website, email, phone, state_id, company_name, about_us, password]</summary>
        public static JObject GET_EMPPROFILE(JObject q)
            => ResultOr101(Rows(@"SELECT m.name, m.address, s.name, m.website, m.email, m.phone, m.state_id, m.company_name, m.about_us, m.password
                            FROM members m LEFT JOIN states s ON s.id = m.state_id WHERE m.mid = $1", Number(q, "mid")), "Member Not Found");

        /// <summary>[[raw base64 image, or ""]]</summary>
        public static JObject LOAD_EMP_IMG(JObject q)
            => ResultOr101(Rows("SELECT ifnull(image, '') FROM members WHERE mid = $1", Number(q, "mid")), "Member Not Found");

        /// <summary>The member's categories [category_id, name, qty]; 100 even when there are none.</summary>
        public static JObject GET_CATEGORY(JObject q)
            => Result(Rows(@"SELECT c.category_id, k.name, c.qty FROM member_categories c JOIN categories k ON k.id = c.category_id
                             WHERE c.mid = $1 ORDER BY c.category_id", Number(q, "mid")));

        public static JObject ADD_NEW_CATEGORY(JObject q)
        {
            if (!MemberExists(Number(q, "mid"))) return Message("101", "Member Not Found");
            return SetMemberCategory(Number(q, "mid"), Number(q, "category_id"), Number(q, "qty")) ? Success() : Message("101", "Category Not Found");
        }

        public static JObject EDIT_QTY(JObject q)
            => Exec("UPDATE member_categories SET qty = $3 WHERE mid = $1 AND category_id = $2", Number(q, "mid"), Number(q, "id"), Number(q, "qty")) > 0
                ? Success() : Message("101", "Category Not Found");

        public static JObject DELETE_ITEMS(JObject q)
            => Exec("DELETE FROM member_categories WHERE mid = $1 AND category_id = $2", Number(q, "mid"), Number(q, "id")) > 0
                ? Success() : Message("101", "Category Not Found");

        /// <summary>Stores the edited profile. An unknown or missing state and a blank password leave the stored ones.</summary>
        public static JObject UPDATE_EMPPROFILE(JObject q)
            => Exec(@"UPDATE members SET name = $2, company_name = $3, address = $4, state_id = ifnull((SELECT id FROM states WHERE id = $5), state_id),
                        website = $6, email = $7, about_us = $8, password = ifnull(nullif(trim($9), ''), password), image = $10 WHERE mid = $1",
                    Number(q, "mid"), Text(q, "name"), Text(q, "company_name"), Text(q, "address"), Number(q, "state_id"),
                    Text(q, "website"), Text(q, "email"), Text(q, "AboutUs"), Text(q, "password"), Text(q, "Image")) > 0
                ? Success() : Message("101", "Member Not Found");

        /// <summary>[[is_calender]] (1: other members see this member's calendar)</summary>
        public static JObject GET_SETTINGS(JObject q)
            => ResultOr101(Rows("SELECT is_calender FROM members WHERE mid = $1", Number(q, "mid")), "Member Not Found");

        public static JObject UPDATE_SETTINGS(JObject q)
            => Exec("UPDATE members SET is_calender = $2 WHERE mid = $1", Number(q, "mid"), Number(q, "IsCalender") != 0 ? 1 : 0) > 0
                ? Success() : Message("101", "Member Not Found");

        public static JObject CATEGORY_MASTER(JObject q)
            => ResultOr101(Rows("SELECT id, name FROM categories ORDER BY id"), "No Directory Found");

        /// <summary>Members registered in a category, leaving out the requesting member (mid "0" before login).</summary>
        public static JObject REGISTRATION_OFCCAT_LIKE(JObject q)
            => ResultOr101(Rows(DirectoryRowSql + " AND EXISTS (SELECT 1 FROM member_categories c WHERE c.mid = m.mid AND c.category_id = $2) ORDER BY m.mid",
                Number(q, "mid"), Number(q, "category_id")), "No Member Found");

        /// <summary>Members by category (0 = all), state (0 = all) and a text contained in the address ("" = any), leaving out the requesting member.</summary>
        public static JObject REGISTRATION_MEMFILWISE(JObject q)
            => ResultOr101(Rows(DirectoryRowSql + @" AND ($2 = 0 OR EXISTS (SELECT 1 FROM member_categories c WHERE c.mid = m.mid AND c.category_id = $2))
                                           AND ($3 = 0 OR m.state_id = $3) AND instr(lower(ifnull(m.address, '')), lower($4)) > 0 ORDER BY m.mid",
                Number(q, "mid"), Number(q, "category_id"), Number(q, "state_id"), (Text(q, "address") ?? "").Trim()), "No Member Found");

        // ---- helpers ----

        /// <summary>The directory row: [mid, name, company_name, address, email, phone, website, about_us, is_calender, online "1"/"0", image]; $1 is the member left out.</summary>
        const string DirectoryRowSql = @"SELECT m.mid, m.name, m.company_name, m.address, m.email, m.phone, m.website, m.about_us, m.is_calender,
              CASE WHEN EXISTS (SELECT 1 FROM devices d WHERE d.mid = m.mid AND d.loggin_status = 1) THEN '1' ELSE '0' END, m.image
            FROM members m WHERE m.mid <> $1";

        static bool MemberExists(long mid) => Scalar("SELECT 1 FROM members WHERE mid = $1", mid) != null;
    }
}
