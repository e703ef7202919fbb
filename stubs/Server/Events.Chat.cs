// Replacement for the app's backend: chat and notification-count events and sales/purchase notes (NEW_CHATMSG, GET_CHATMSG, GET_CHATMSG_UNREAD, UPDATE_CHATONLINESTATUS, UPDATE_CLEARCHAT, GET_CHATMSCOUNT, UPDATECHATREAD_STATUS, GET_SALESCOUNT, GET_PURCHASECOUNT, GET_SALESDESCRIPTION, GET_PURCHASEDESCRIPTION, SAVE_SALESDESCRIPTION, SAVE_PURCHASEDESCRIPTION).
using Newtonsoft.Json.Linq;

namespace Server
{
    public static partial class Events
    {
        // Chat rows as the app reads them: [id, "SENT"|"INBOX", sent_at, message, is_read, is_deleted], seen from member $1.
        const string ChatColumns = "SELECT id, CASE WHEN from_id = $1 THEN 'SENT' ELSE 'INBOX' END, sent_at, message, is_read, is_deleted FROM chats";

        public static JObject NEW_CHATMSG(JObject q)
        {
            Exec("INSERT INTO chats (from_id, to_id, message, sent_at) VALUES ($1, $2, $3, $4)",
                Number(q, "from_ID"), Number(q, "to_Id"), Text(q, "message"), Today() + " " + Now());
            return Success();
        }

        // The whole conversation, oldest first; the messages received are now shown, so they are marked delivered.
        public static JObject GET_CHATMSG(JObject q)
        {
            int mid = Number(q, "mid"), other = Number(q, "to_from_id");
            var rows = Rows(ChatColumns + " WHERE (from_id = $1 AND to_id = $2) OR (from_id = $2 AND to_id = $1) ORDER BY id", mid, other);
            Exec("UPDATE chats SET is_delivered = 1 WHERE from_id = $2 AND to_id = $1", mid, other);
            return Result(rows);
        }

        // Polled every 3 s: the received messages not shown yet, each returned once.
        public static JObject GET_CHATMSG_UNREAD(JObject q)
        {
            int mid = Number(q, "mid"), other = Number(q, "to_from_id");
            const string where = " WHERE from_id = $2 AND to_id = $1 AND is_delivered = 0 AND is_deleted = 0";
            var rows = Rows(ChatColumns + where + " ORDER BY id", mid, other);
            Exec("UPDATE chats SET is_delivered = 1" + where, mid, other);
            return Result(rows);
        }

        public static JObject UPDATE_CHATONLINESTATUS(JObject q) => MarkRead(q);

        public static JObject UPDATECHATREAD_STATUS(JObject q) => MarkRead(q);

        /// <summary>The messages from to_from_id to mid are read.</summary>
        static JObject MarkRead(JObject q)
        {
            Exec("UPDATE chats SET is_read = 1 WHERE from_id = $2 AND to_id = $1", Number(q, "mid"), Number(q, "to_from_id"));
            return Success();
        }

        // With to_from_id: the conversation between the two; without: every message of mid.
        public static JObject UPDATE_CLEARCHAT(JObject q)
        {
            int mid = Number(q, "mid"), other = Number(q, "to_from_id");
            if (other == 0) Exec("UPDATE chats SET is_deleted = 1 WHERE from_id = $1 OR to_id = $1", mid);
            else Exec("UPDATE chats SET is_deleted = 1 WHERE (from_id = $1 AND to_id = $2) OR (from_id = $2 AND to_id = $1)", mid, other);
            return Success();
        }

        // One row per member who sent mid unread messages: [sender mid, sender name, count].
        public static JObject GET_CHATMSCOUNT(JObject q)
            => Result(Rows(@"SELECT CAST(c.from_id AS TEXT), m.name, COUNT(*) FROM chats c LEFT JOIN members m ON m.mid = c.from_id
                   WHERE c.to_id = $1 AND c.is_read = 0 AND c.is_deleted = 0 GROUP BY c.from_id ORDER BY MAX(c.id)", Number(q, "mid")));

        public static JObject GET_SALESCOUNT(JObject q) => PostCount(q, "Sales");

        public static JObject GET_PURCHASECOUNT(JObject q) => PostCount(q, "Purchase");

        /// <summary>One row per other member who has notes of the type: [mid, name, type, count].</summary>
        static JObject PostCount(JObject q, string type)
            => Result(Rows(@"SELECT p.mid, m.name, p.type, COUNT(*) FROM posts p LEFT JOIN members m ON m.mid = p.mid
                   WHERE p.type = $2 AND p.mid <> $1 GROUP BY p.mid ORDER BY MAX(p.id) DESC", Number(q, "mid"), type));

        public static JObject GET_SALESDESCRIPTION(JObject q) => Posts(q, "Sales", "No Sales Found");

        public static JObject GET_PURCHASEDESCRIPTION(JObject q) => Posts(q, "Purchase", "No Purchase Found");

        /// <summary>rs[0] = [[count]], rs[1] = the member's notes of the type [id, description, date, time], newest first; 101 when there is none.</summary>
        static JObject Posts(JObject q, string type, string none)
        {
            int mid = Number(q, "mid");
            var rows = Rows("SELECT id, description, date, time FROM posts WHERE mid = $1 AND type = $2 ORDER BY date DESC, time DESC, id DESC", mid, type);
            return rows.Count > 0 ? Result(new JArray { new JArray { rows.Count } }, rows) : Message("101", none);
        }

        public static JObject SAVE_SALESDESCRIPTION(JObject q) => SavePost(q, "Sales");

        public static JObject SAVE_PURCHASEDESCRIPTION(JObject q) => SavePost(q, "Purchase");

        /// <summary>Stores a note of the type (the Purchase tab sends no image).</summary>
        static JObject SavePost(JObject q, string type)
        {
            var description = Text(q, "Description");
            if (string.IsNullOrWhiteSpace(description)) return Message("101", "Please Enter Description");
            Exec("INSERT INTO posts (mid, type, description, image, date, time) VALUES ($1, $2, $3, $4, $5, $6)", Number(q, "mid"), type, description, Text(q, "image"), Today(), Now());
            return Success();
        }
    }
}
