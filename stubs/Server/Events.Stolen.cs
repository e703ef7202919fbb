// Replacement for the app's backend: stolen equipment events (STOLEN_ITEM, STOLEN_ITEM_DATA, EQUIPMENT_ID_LIKE, GET_EQUIPMENT_NAME, EQUIPMENT_ID).
using Newtonsoft.Json.Linq;

namespace Server
{
    public static partial class Events
    {
        public static JObject STOLEN_ITEM(JObject q)
        {
            var srNo = Text(q, "SrNo")?.Trim();
            if (string.IsNullOrEmpty(srNo)) return Message("101", "Please Enter Serial No");
            Exec("INSERT INTO stolen_items (mid, name, description, sr_no, product_no) VALUES ($1, $2, $3, $4, $5)",
                Number(q, "mid"), Text(q, "Name"), Text(q, "Description"), srNo, Text(q, "ProductNo"));
            return Success();
        }

        public static JObject STOLEN_ITEM_DATA(JObject q)
        {
            var rows = Rows("SELECT id, mid, name, description, sr_no, product_no FROM stolen_items WHERE mid = $1 ORDER BY id", Number(q, "mid"));
            return ResultOr101(rows, "No Stolen Found");
        }

        // Items of any member whose serial contains the typed text (case-insensitive).
        public static JObject EQUIPMENT_ID_LIKE(JObject q)
        {
            var srNo = Text(q, "SrNo")?.Trim();
            var rows = string.IsNullOrEmpty(srNo) ? new JArray()
                : Rows("SELECT id, mid, name, description, sr_no FROM stolen_items WHERE instr(lower(sr_no), lower($1)) > 0 ORDER BY id", srNo);
            return ResultOr101(rows, "No Stolen Found");
        }

        public static JObject GET_EQUIPMENT_NAME(JObject q)
        {
            var rows = Rows(@"SELECT m.name, m.company_name, m.address, m.phone, m.website, m.email, s.description, s.sr_no, s.product_no
                   FROM stolen_items s LEFT JOIN members m ON m.mid = s.mid WHERE s.sr_no = $1 ORDER BY s.id LIMIT 1", Text(q, "SrNo")?.Trim());
            return ResultOr101(rows, "No Stolen Found");
        }

        // [item name, location]: the location is the owner's address.
        public static JObject EQUIPMENT_ID(JObject q)
        {
            var rows = Rows("SELECT s.name, m.address FROM stolen_items s LEFT JOIN members m ON m.mid = s.mid WHERE s.sr_no = $1 ORDER BY s.id LIMIT 1",
                Text(q, "equipment_id")?.Trim());
            return ResultOr101(rows, "No Stolen Found");
        }
    }
}
