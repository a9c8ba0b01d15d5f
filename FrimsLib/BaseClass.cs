/*
 * Gives the process classes one shared SQLite data layer. Each query helper opens its own
 * connection through GetConnection, binds its arguments by position to @p0, @p1, ..., runs, and
 * disposes the connection before returning, so no connection outlives a call. Check raises a
 * refusal as an exception, and Run turns that or any other exception into a Result with Code 1.
 * The row-writing helpers stamp rows with Now in TimeFormat. The schema flag and its lock are
 * static, so the embedded script runs on the first successful open only.
 */
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;

namespace FrimsLib
{
    /// <summary>
    /// The base of the process classes: the connection (the connection string Frims), queries with
    /// parameters @p0, @p1, ..., the rows that several processes write, and the building of a Result.
    /// The embedded Schema.sql is applied once, before the first query.
    /// </summary>
    public class BaseClass
    {
        /// <summary>
        /// A fixed-width, most-significant-first text form, so comparing two such strings orders
        /// them the same way as the times they hold; the BETWEEN filters that Range feeds depend on
        /// this.
        /// </summary>
        public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Static, so shared by every caller and thread in the process; schemaApplied is read and
        /// set only while this lock is held.
        /// </summary>
        static readonly object schemaLock = new object();
        static bool schemaApplied;

        public static SqliteConnection GetConnection()
        {
            // The connection is opened before the schema step because the script runs on this same
            // connection.
            SqliteConnection conn = new SqliteConnection(ConfigurationManager.ConnectionStrings["Frims"].ConnectionString);
            conn.Open();
            // The lock keeps two first callers from both running the script; later callers only
            // take it to read the flag.
            lock (schemaLock)
            {
                if (!schemaApplied)
                {
                    // The whole script is read from the assembly resource and sent as one command;
                    // if it throws, the flag is not set, so the next GetConnection tries again.
                    using (StreamReader reader = new StreamReader(typeof(BaseClass).Assembly.GetManifestResourceStream("FrimsLib.Schema.sql")))
                    using (SqliteCommand cmd = new SqliteCommand(reader.ReadToEnd(), conn))
                        cmd.ExecuteNonQuery();
                    // Set only after ExecuteNonQuery returns, so a failed script is never marked
                    // as applied.
                    schemaApplied = true;
                }
            }
            return conn;
        }

        static T WithCommand<T>(string sql, object[] args, Func<SqliteCommand, T> use)
        {
            using (SqliteConnection conn = GetConnection())
            using (SqliteCommand cmd = new SqliteCommand(sql, conn))
            {
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                return use(cmd);
            }
        }

        /// <summary>
        /// The reader is loaded into a DataTable inside the callback because the connection closes
        /// when WithCommand returns; the table stays usable afterwards.
        /// </summary>
        public static DataTable Query(string sql, params object[] args) => WithCommand(sql, args, cmd =>
        {
            DataTable table = new DataTable();
            using (SqliteDataReader reader = cmd.ExecuteReader())
                table.Load(reader);
            return table;
        });

        /// <summary>
        /// Gives the number of rows changed; SetStatus, eInfoRead, SaveOrderRoute and others sum or
        /// check this count.
        /// </summary>
        public static int Execute(string sql, params object[] args) => WithCommand(sql, args, cmd => cmd.ExecuteNonQuery());

        /// <summary>Runs an INSERT and gives the new row's Id.</summary>
        public static long Insert(string sql, params object[] args) => WithCommand(sql + "; SELECT last_insert_rowid();", args, cmd => (long)cmd.ExecuteScalar());

        /// <summary>The first row of the query; none is a refusal with that reason.</summary>
        public static DataRow Row(string refusal, string sql, params object[] args)
        {
            // Row takes only the first row; with no rows, Check throws the refusal text, which Run
            // reports as Message.
            DataTable table = Query(sql, args);
            Check(table.Rows.Count > 0, refusal);
            return table.Rows[0];
        }

        public static void Check(bool ok, string refusal)
        {
            // A plain Exception carries the refusal text; nothing here distinguishes it from other
            // errors, so Run treats both the same.
            if (!ok)
                throw new Exception(refusal);
        }

        /// <summary>
        /// Runs a call: what it gives becomes Data (a string as it is, a Result as it is, anything else
        /// as JSON); a refusal or an error becomes Code 1 with the reason in Message.
        /// </summary>
        public static Result Run(Func<object> job)
        {
            try
            {
                // A Result passes through unchanged, which lets a call such as NewOrders return
                // Code 0 with its own Message. A string becomes Data as is, and any other value is
                // serialized by Json.NET. For example, an Insert Id of 7 gives Data "7", true
                // gives "true", and a DataTable gives an array of row objects.
                object data = job();
                return data as Result ?? new Result { Data = data as string ?? JsonConvert.SerializeObject(data) };
            }
            catch (Exception e)
            {
                // Every exception becomes Code 1 with its message and null Data, including JSON
                // parse errors and failed casts of JSON fields.
                return new Result { Code = 1, Message = e.Message };
            }
        }

        /// <summary>
        /// Local time, formatted as TimeFormat.
        /// </summary>
        public static string Now() => DateTime.Now.ToString(TimeFormat);

        /// <summary>Both ends count; an end without a time means the end of that day.</summary>
        public static string[] Range(string start, string end)
        {
            // The & runs both TryParse calls, so from and to are both definitely assigned; &&
            // would skip the second. A null or unparsable start or end is refused here, before
            // end.Contains runs.
            Check(DateTime.TryParse(start, out DateTime from) & DateTime.TryParse(end, out DateTime to), "start and end must be dates.");
            // An end with no colon is taken as a bare day and moved to 23:59:59 of that day, so
            // the inclusive BETWEEN covers the whole day; an end with a time such as 12:00 is used
            // as given.
            if (!end.Contains(":"))
                to = to.Date.AddDays(1).AddSeconds(-1);
            return new[] { from.ToString(TimeFormat), to.ToString(TimeFormat) };
        }

        /// <summary>The values of a comma list.</summary>
        public static string[] List(string csv) => (csv ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "").ToArray();

        /// <summary>One JSON object, or an array of them when batch.</summary>
        public static JArray Many(string json, bool batch) => batch ? JArray.Parse(json) : new JArray(JObject.Parse(json));

        /// <summary>
        /// Items gives the Name and Value pairs of one Kind; the device calls use it for lists such
        /// as submit and para.
        /// </summary>
        public static DataTable Items(string kind) => Query("SELECT Name, Value FROM Item WHERE Kind=@p0", kind);

        /// <summary>
        /// Looks an asset up by CellNo alone, across all accounts, and refuses an unknown one.
        /// </summary>
        public static DataRow Cell(string cellNo) => Row("CellNo " + cellNo + " is not enrolled.", "SELECT * FROM Asset WHERE CellNo=@p0", cellNo);

        /// <summary>
        /// Open means any Status but Done, limited to the asset's account and unit and ordered by
        /// Seq.
        /// </summary>
        public static DataTable OpenOrders(DataRow asset) =>
            Query("SELECT * FROM Orders WHERE AccountId=@p0 AND Unit=@p1 AND Status<>'Done' ORDER BY Seq", asset["AccountId"], asset["Unit"]);

        public static string AddOrder(object accountId, JObject order)
        {
            // A missing OrderNo casts to null and is refused by the next Check.
            string orderNo = (string)order["OrderNo"];
            Check(!string.IsNullOrEmpty(orderNo), "OrderNo is needed.");
            // OrderNo must be unique only within the account; other accounts may reuse it.
            Check(Query("SELECT Id FROM Orders WHERE AccountId=@p0 AND OrderNo=@p1", accountId, orderNo).Rows.Count == 0, "OrderNo " + orderNo + " is already used.");
            // Status always starts as New, and Created and Updated share @p11, so both hold the
            // same time. Absent fields become NULL through the nullable casts, while a present
            // field of the wrong JSON type makes its cast throw, which refuses the order.
            Execute("INSERT INTO Orders (AccountId, DeptId, OrderNo, Unit, Type, Status, SubStatus, Address, Phone, Lat, Lng, Seq, Created, Updated) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, 'New', @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p11)",
                accountId, (string)order["DeptId"], orderNo, (string)order["Unit"], (int?)order["Type"], (string)order["SubStatus"],
                (string)order["Address"], (string)order["Phone"], (double?)order["Lat"], (double?)order["Lng"], (int?)order["Seq"], Now());
            return orderNo;
        }

        public static int SetStatus(DataRow asset, string orderNo, string status, string substatus)
        {
            // IFNULL keeps the current Status when status is null, but SubStatus is always
            // overwritten, including with null. The AccountId and Unit filter limits the change to
            // the asset's own orders.
            int changed = Execute("UPDATE Orders SET Status=IFNULL(@p0, Status), SubStatus=@p1, Updated=@p2 WHERE AccountId=@p3 AND Unit=@p4 AND OrderNo=@p5",
                status, substatus, Now(), asset["AccountId"], asset["Unit"], orderNo);
            // Zero rows means the order is unknown or belongs to another unit. The exception stops
            // any caller looping over orders, and updates already made stay.
            Check(changed > 0, "Order " + orderNo + " is not the unit's.");
            return changed;
        }

        /// <summary>
        /// fromUnit is 0 for messages sent from the service side and 1 for messages sent by a
        /// device; eGetMessages shows a unit only the 0 ones. Gives the new message Id.
        /// </summary>
        public static long AddMessage(object accountId, object deptId, object unit, int fromUnit, string text) =>
            Insert("INSERT INTO Message (AccountId, DeptId, Unit, FromUnit, Text, Created) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                accountId, deptId, unit, fromUnit, text, Now());

        /// <summary>
        /// Account and asset come from the asset row, so the row is tied to the device that sent
        /// it.
        /// </summary>
        public static long AddOrderData(DataRow asset, string orderNo, string kind, string name, string value) =>
            Insert("INSERT INTO OrderData (AccountId, AssetId, OrderNo, Kind, Name, Value, Created) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                asset["AccountId"], asset["Id"], orderNo, kind, name, value, Now());

        /// <summary>Rows of {"OrderNo","Name","Value"}; a given orderNo stands for every row's.</summary>
        public static List<long> AddOrderData(DataRow asset, IEnumerable<JToken> rows, string kind, string orderNo = null) =>
            rows.Select(r => AddOrderData(asset, orderNo ?? (string)r["OrderNo"], kind, (string)r["Name"], (string)r["Value"])).ToList();

        /// <summary>data must be base64.</summary>
        public static long AddImage(DataRow asset, string orderNo, object unit, int type, string note, string data)
        {
            // Decoding only validates the text: bad base64 throws, which refuses the image, while
            // the original base64 text is what gets stored.
            Convert.FromBase64String(data);
            return Insert("INSERT INTO Image (AccountId, AssetId, OrderNo, Unit, Type, Note, Data, Created) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                asset["AccountId"], asset["Id"], orderNo, unit, type, note, data, Now());
        }

        /// <summary>
        /// Log rows carry the asset Id but no AccountId; eReloadELogData reads them back by
        /// AssetId.
        /// </summary>
        public static long AddLog(DataRow asset, string kind, string data) =>
            Insert("INSERT INTO Log (AssetId, Kind, Data, Created) VALUES (@p0, @p1, @p2, @p3)", asset["Id"], kind, data, Now());
    }
}
