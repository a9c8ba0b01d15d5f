/*
 * Serves the account side. An account registers, then trades user, password and Email for a Key,
 * and user, password and Key for a Token or a MapCode. The order and message calls resolve the
 * token, and the map calls resolve the code, to the account Id, so their queries stay within that
 * account. The map calls also order a unit's open stops in memory, picking each next stop as the
 * nearest by great-circle distance. Public calls return through Run, so refusals come back as Code
 * 1.
 */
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
    /// Account, dispatch and map calls. Account calls take a token (the account's Token) or a
    /// code (its MapCode), both issued against the user, password and key.
    /// </summary>
    public class ServiceProcess : BaseClass
    {
        /// <summary>@p1 is the dept; an empty one means every dept.</summary>
        const string InDept = " AND (IFNULL(@p1, '')='' OR DeptId=@p1)";
        /// <summary>
        /// Shared prefix for a unit's open stops. Callers append their own conditions and ORDER BY,
        /// so the trailing space keeps the appended AND separate.
        /// </summary>
        const string Stop = "SELECT OrderNo, Address, Lat, Lng, Seq, Status FROM Orders WHERE AccountId=@p0 AND Unit=@p1 AND Status<>'Done' ";

        /// <summary>
        /// Every credential must be non-empty, so an empty token is refused before any query runs.
        /// values are bound in order, so the placeholders in where must follow the same order.
        /// </summary>
        static DataRow Account(string where, params string[] values)
        {
            Check(values.All(v => !string.IsNullOrEmpty(v)), "A credential is missing.");
            return Row("The credentials do not match an account.", "SELECT * FROM Account WHERE " + where, values);
        }

        /// <summary>
        /// The account Id as read from the row; callers pass it straight back as a query parameter.
        /// </summary>
        static object ByToken(string token) => Account("Token=@p0", token)["Id"];

        /// <summary>
        /// A MapCode is checked the same way as a token, against its own column.
        /// </summary>
        static object ByCode(string code) => Account("MapCode=@p0", code)["Id"];

        /// <summary>Matches user, pswd and one more column, then stores a new Guid in another and gives it.</summary>
        static Result Issue(string match, string store, string user, string pswd, string value) => Run(() =>
        {
            // match and store are column names placed into the SQL in brackets, so only the fixed
            // names passed by GetKey, GetToken and GetMapCode go there. For GetToken, the row must
            // match User, Pswd and Key, and the new Guid goes into Token.
            DataRow account = Account("[User]=@p0 AND Pswd=@p1 AND [" + match + "]=@p2", user, pswd, value);
            string issued = Guid.NewGuid().ToString();
            // Each issue overwrites the stored value, so the previously issued Key, Token or
            // MapCode stops matching.
            Execute("UPDATE Account SET [" + store + "]=@p0 WHERE Id=@p1", issued, account["Id"]);
            // A string, so Run returns the Guid text as Data without JSON quotes.
            return issued;
        });

        public Result Register(string data) => Run(() =>
        {
            JObject account = JObject.Parse(data);
            string user = (string)account["User"], pswd = (string)account["Pswd"], email = (string)account["Email"];
            Check(!string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(pswd) && !string.IsNullOrEmpty(email), "User, Pswd and Email are needed.");
            // User must be unique across all accounts; the new account Id comes back as Data.
            Check(Query("SELECT Id FROM Account WHERE [User]=@p0", user).Rows.Count == 0, "User " + user + " is taken.");
            return Insert("INSERT INTO Account ([User], Pswd, Email) VALUES (@p0, @p1, @p2)", user, pswd, email);
        });

        public Result GetKey(string user, string pswd, string email) => Issue("Email", "Key", user, pswd, email);

        public Result GetToken(string user, string pswd, string key) => Issue("Key", "Token", user, pswd, key);

        /// <summary>
        /// The third argument is compared with the account's Key, as in GetToken.
        /// </summary>
        public Result GetMapCode(string user, string pswd, string code) => Issue("Key", "MapCode", user, pswd, code);

        public Result GetMapSrc(string code) => Run(() =>
        {
            // Called only to refuse an unknown code; its Id is not used.
            ByCode(code);
            // The MapSrc app setting is a format string whose {0} receives the code.
            return string.Format(ConfigurationManager.AppSettings["MapSrc"], code);
        });

        public Result GetAssetInfo(string token) => Run(() => Query("SELECT * FROM Asset WHERE AccountId=@p0", ByToken(token)));

        /// <summary>
        /// Unlike InDept, this filter is exact: an empty dept matches only an empty DeptId, and a
        /// null one matches no row.
        /// </summary>
        public Result GetAssetInfoByDeptId(string token, string dept) =>
            Run(() => Query("SELECT * FROM Asset WHERE AccountId=@p0 AND DeptId=@p1", ByToken(token), dept));

        /// <summary>
        /// Data is the new OrderNo.
        /// </summary>
        public Result NewOrder(string token, string order) => Run(() => AddOrder(ByToken(token), JObject.Parse(order)));

        /// <summary>Data the OrderNos added, Message the reasons of those refused.</summary>
        public Result NewOrders(string token, string orders) => Run(() =>
        {
            // The token is resolved once, so a bad token refuses the whole call before any order
            // is tried.
            object accountId = ByToken(token);
            List<string> added = new List<string>(), refused = new List<string>();
            foreach (JToken order in JArray.Parse(orders))
            {
                // Each order runs in its own Run, so one refusal does not stop the rest. A
                // non-object element fails the JObject cast and is refused like any other.
                Result one = Run(() => AddOrder(accountId, (JObject)order));
                if (one.Code == 0)
                    added.Add(one.Data);
                else
                    refused.Add(one.Message);
            }
            // With orders A, B and C, where B's OrderNo is already used, Data is ["A","C"] and
            // Message reads "OrderNo B is already used." Code stays 0 even if every order is
            // refused, because the outer Run passes this Result through.
            return new Result { Data = JsonConvert.SerializeObject(added), Message = string.Join(" ", refused) };
        });

        public Result NewMessage(string token, string message) => Run(() =>
        {
            JObject m = JObject.Parse(message);
            // Messages from the service side carry FromUnit 0, so the unit sees them in
            // eGetMessages.
            return AddMessage(ByToken(token), (string)m["DeptId"], (string)m["Unit"], 0, (string)m["Text"]);
        });

        public Result NewMessages(string token, string deptId, string message) => Run(() =>
        {
            object accountId = ByToken(token);
            // Every message gets the same deptId. Data is the list of new Ids, and a failure part
            // way leaves the earlier messages stored.
            return JArray.Parse(message).Select(m => AddMessage(accountId, deptId, (string)m["Unit"], 0, (string)m["Text"])).ToList();
        });

        public Result GetMessageList(string token, string deptId, string start, string end) => Run(() =>
        {
            object accountId = ByToken(token);
            string[] range = Range(start, end);
            // Created is compared as text in TimeFormat, and both range ends count.
            return Query("SELECT * FROM Message WHERE AccountId=@p0" + InDept + " AND Created BETWEEN @p2 AND @p3", accountId, deptId, range[0], range[1]);
        });

        /// <summary>
        /// Matches one exact OrderNo; Data is an array with at most one order.
        /// </summary>
        public Result GetOrderList(string token, string deptId, string order) =>
            Run(() => Query("SELECT * FROM Orders WHERE AccountId=@p0" + InDept + " AND OrderNo=@p2", ByToken(token), deptId, order));

        /// <summary>Orders created in the range, with that Status and SubStatus when given.</summary>
        public Result GetOrderList(string token, string deptId, string start, string end, string status = null, string substatus = null) => Run(() =>
        {
            object accountId = ByToken(token);
            string[] range = Range(start, end);
            // A null status or substatus drops that filter, while an empty string filters for an
            // empty value.
            return Query("SELECT * FROM Orders WHERE AccountId=@p0" + InDept + " AND Created BETWEEN @p2 AND @p3" +
                " AND (@p4 IS NULL OR Status=@p4) AND (@p5 IS NULL OR SubStatus=@p5)", accountId, deptId, range[0], range[1], status, substatus);
        });

        /// <summary>
        /// Refuses a bad token, a dept mismatch or an unknown OrderNo. The image and data calls use
        /// it as an ownership check before reading by OrderNo.
        /// </summary>
        static DataRow Order(string token, string dept, string ordid) =>
            Row("The account holds no order " + ordid + ".", "SELECT * FROM Orders WHERE AccountId=@p0" + InDept + " AND OrderNo=@p2", ByToken(token), dept, ordid);

        /// <summary>
        /// The row's whole Table is returned, so Data is an array holding that one order.
        /// </summary>
        public Result OrderDetailByOrderId(string token, string dept, string ordid) => Run(() => Order(token, dept, ordid).Table);

        /// <summary>
        /// Type numbers follow PutImage2: 0 picture, 1 signature, 2 screenshot, 3 BOL.
        /// </summary>
        static Result OrderImages(string token, string dept, string ordid, int type) => Run(() =>
            Query("SELECT * FROM Image WHERE AccountId=@p0 AND OrderNo=@p1 AND Type=@p2", Order(token, dept, ordid)["AccountId"], ordid, type));

        public Result OrderPictureByOrderId(string token, string dept, string ordid) => OrderImages(token, dept, ordid, 0);

        public Result OrderSignatureByOrderId(string token, string dept, string ordid) => OrderImages(token, dept, ordid, 1);

        public Result OrderScreenShotByOrderId(string token, string dept, string ordid) => OrderImages(token, dept, ordid, 2);

        public Result OrderBOLByOrderId(string token, string dept, string ordid) => OrderImages(token, dept, ordid, 3);

        /// <summary>
        /// kind is matched against the Kind strings the device calls write, such as submit and
        /// extrsvc.
        /// </summary>
        static Result OrderData(string token, string dept, string ordid, string kind) => Run(() =>
            Query("SELECT * FROM OrderData WHERE AccountId=@p0 AND OrderNo=@p1 AND Kind=@p2", Order(token, dept, ordid)["AccountId"], ordid, kind));

        public Result OrderSubmitDataByOrderId(string token, string dept, string ordid) => OrderData(token, dept, ordid, "submit");

        public Result OrderExtraServicesByOrderId(string token, string dept, string ordid) => OrderData(token, dept, ordid, "extrsvc");

        /// <summary>The body is a JSON object with PutImage2's fields.</summary>
        public Result UploadFile(Stream data) => Run(() =>
        {
            // The whole body is read as one JSON object. str1 and num go to Brims.Device, so this
            // upload is checked by CellNo and AccountId rather than by token. num is required, and
            // num2 defaults to 0, a picture.
            JObject image = JObject.Parse(new StreamReader(data).ReadToEnd());
            // PutImage2 returns its own Result, which Run passes through unchanged.
            return new exchg.Brims().PutImage2((string)image["str1"], (int)image["num"], (string)image["str2"], (int?)image["num2"] ?? 0, (string)image["ImgIn"]);
        });

        /// <summary>
        /// A type of 0 means every type.
        /// </summary>
        public Result GetOrderLocList(string code, string unit, int type) =>
            Run(() => Query(Stop + "AND (@p2=0 OR Type=@p2) ORDER BY Seq", ByCode(code), unit, type));

        /// <summary>orders: OrderNos separated by commas, in route order.</summary>
        public Result SaveOrderRoute(string code, string orders, string unit, int type) => Run(() =>
        {
            object accountId = ByCode(code);
            string[] route = List(orders);
            // Seq becomes 1, 2, ... in list order and every listed order moves to unit; "B, A"
            // gives B Seq 1 and A Seq 2. Status is not filtered. Data is the total rows changed,
            // and an unknown OrderNo adds 0 without a refusal.
            return Enumerable.Range(0, route.Length).Sum(i => Execute("UPDATE Orders SET Seq=@p0, Unit=@p1, Updated=@p2 WHERE AccountId=@p3 AND OrderNo=@p4 AND (@p5=0 OR Type=@p5)",
                i + 1, unit, Now(), accountId, route[i], type));
        });

        /// <summary>The unit's open orders that have coordinates, by Seq.</summary>
        static List<JObject> Stops(object accountId, string unit) =>
            JArray.FromObject(Query(Stop + "AND Lat IS NOT NULL AND Lng IS NOT NULL ORDER BY Seq", accountId, unit)).Cast<JObject>().ToList();

        /// <summary>Great-circle distance in km.</summary>
        public static double Km(JToken a, JToken b)
        {
            // Haversine formula on a sphere of radius 6371 km; Lat and Lng must be present, or the
            // casts throw.
            double rad = Math.PI / 180, lat1 = (double)a["Lat"] * rad, lat2 = (double)b["Lat"] * rad;
            double dLat = lat2 - lat1, dLng = ((double)b["Lng"] - (double)a["Lng"]) * rad;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLng / 2), 2);
            // For two points one degree of latitude apart on one meridian: dLat is about 0.017453,
            // h is about 7.615e-5, and 2 × 6371 × asin(0.0087265) gives about 111.2 km.
            return 2 * 6371 * Math.Asin(Math.Sqrt(h));
        }

        /// <summary>start 0: from the unit's last position; n: from the stop whose Seq is n.</summary>
        public Result GetBestPath(string code, string unit, string fname, int start) => Run(() =>
        {
            object accountId = ByCode(code);
            List<JObject> stops = Stops(accountId, unit);
            JToken from;
            // Start 0 uses the asset's stored position. Row requires a non-null Lat for the
            // account and unit and refuses otherwise.
            if (start == 0)
                from = JArray.FromObject(Row("Unit " + unit + " has no position.", "SELECT Lat, Lng FROM Asset WHERE AccountId=@p0 AND Unit=@p1 AND Lat IS NOT NULL", accountId, unit).Table)[0];
            else
            {
                // Only open stops with coordinates can be the start. The start is removed so the
                // path does not visit it again.
                from = stops.FirstOrDefault(s => (int?)s["Seq"] == start);
                Check(from != null, "No open stop has Seq " + start + ".");
                stops.Remove((JObject)from);
            }
            JArray path = new JArray();
            double total = 0;
            // Greedy nearest-next: each pass takes the unvisited stop closest to the current one,
            // which need not give the shortest route overall. With no stops left, the path is
            // empty and total is 0.
            while (stops.Count > 0)
            {
                JObject next = stops.OrderBy(s => Km(from, s)).First();
                // Distance on each stop is the leg from the previous point, and total is the sum
                // of the legs.
                next["Distance"] = Km(from, next);
                total += (double)next["Distance"];
                stops.Remove(next);
                path.Add(next);
                from = next;
            }
            // A JObject is not a string or Result, so Run serializes it to JSON for Data.
            return new JObject { ["Name"] = fname, ["Stops"] = path, ["Distance"] = total };
        });

        public Result GetNearStopInfo(string code, string order, string unit) => Run(() =>
        {
            List<JObject> stops = Stops(ByCode(code), unit);
            // The order must be one of the unit's open stops with coordinates; it is removed so it
            // cannot be its own nearest.
            JObject from = stops.FirstOrDefault(s => (string)s["OrderNo"] == order);
            Check(from != null, "Order " + order + " is not an open stop of unit " + unit + ".");
            stops.Remove(from);
            Check(stops.Count > 0, "Unit " + unit + " has no other open stop.");
            // Gives the nearest remaining stop with its distance in km from the given order.
            JObject near = stops.OrderBy(s => Km(from, s)).First();
            near["Distance"] = Km(from, near);
            return near;
        });
    }
}
