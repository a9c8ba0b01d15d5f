/*
 * Answers the driver device. Nearly every call first resolves the CellNo and AccountId pair
 * through Device to the asset row, and that row's Id, AccountId and Unit limit what the call reads
 * and writes. Single and batch calls share one private worker that differs only in whether Many
 * parses one object or an array. Counts from Execute are summed, so Data reports how many rows
 * changed. eCheckAdmin and eCheckAuthority skip Device and answer true or false instead of
 * refusing.
 */
using Newtonsoft.Json.Linq;
using System.Data;
using System.Linq;

namespace FrimsLib.exchg
{
    /// <summary>
    /// Driver device calls: the first string is the device's CellNo and num its AccountId; the pair
    /// must name an enrolled asset. str2 is JSON unless said.
    /// </summary>
    public class Brims : BaseClass
    {
        /// <summary>
        /// Both CellNo and AccountId must match one asset; a CellNo enrolled in another account is
        /// refused.
        /// </summary>
        static DataRow Device(string cellNo, int num) =>
            Row("CellNo " + cellNo + " is not enrolled in account " + num + ".", "SELECT * FROM Asset WHERE CellNo=@p0 AND AccountId=@p1", cellNo, num);

        public Result eLogin(string login, int num) => Run(() =>
        {
            // Marks the asset online first, then reads the row again so the returned table shows
            // Online 1.
            Execute("UPDATE Asset SET Online=1 WHERE Id=@p0", Device(login, num)["Id"]);
            return Device(login, num).Table;
        });

        public Result eLogout(string logout, int num, string pin, int flag) => Run(() =>
        {
            DataRow asset = Device(logout, num);
            // An empty pin is always refused, and a stored NULL Pin gives null through as string,
            // so it never matches.
            Check(!string.IsNullOrEmpty(pin) && pin == asset["Pin"] as string, "Wrong pin.");
            Execute("UPDATE Asset SET Online=0 WHERE Id=@p0", asset["Id"]);
            // flag is kept as the text of the logout log row; Data is that row's Id.
            return AddLog(asset, "logout", flag.ToString());
        });

        /// <summary>Fixes {"Lat","Lng","Speed","Time"}: kept in Location when history, the last one the asset's position.</summary>
        static Result Track(string str1, int num, string str2, bool batch, bool history) => Run(() =>
        {
            DataRow asset = Device(str1, num);
            JArray fixes = Many(str2, batch);
            foreach (JToken fix in fixes)
            {
                // Lat and Lng are required, while Speed may be absent and Time falls back to Now.
                // The same values array feeds both statements by position.
                object[] values = { (double)fix["Lat"], (double)fix["Lng"], (double?)fix["Speed"], (string)fix["Time"] ?? Now(), asset["Id"] };
                if (history)
                    Execute("INSERT INTO Location (Lat, Lng, Speed, Time, AssetId) VALUES (@p0, @p1, @p2, @p3, @p4)", values);
                // Each fix overwrites the asset's position, so it ends at the last fix in array
                // order, whatever the times say.
                Execute("UPDATE Asset SET Lat=@p0, Lng=@p1, Speed=@p2, GpsTime=@p3 WHERE Id=@p4", values);
            }
            // Data is the number of fixes; if one fix fails, the fixes before it stay stored.
            return fixes.Count;
        });

        /// <summary>
        /// One fix with history; the batch form takes an array.
        /// </summary>
        public Result eLocationData(string str1, int num, string str2) => Track(str1, num, str2, false, true);

        public Result eBatchLocationData(string str1, int num, string str2) => Track(str1, num, str2, true, true);

        /// <summary>
        /// One fix that moves the asset's position without adding a Location row.
        /// </summary>
        public Result eUpdateGps(string str1, int num, string str2) => Track(str1, num, str2, false, false);

        public Result eUpdateGpsA(string str1, int num, string str2) => eLocationData(str1, num, str2);

        public Result eUpdateGpsAs(string str1, int num, string str2) => eBatchLocationData(str1, num, str2);

        static Result Send(string str1, int num, string str2, bool batch) => Run(() =>
        {
            DataRow asset = Device(str1, num);
            // Device messages carry FromUnit 1 and the asset's dept and unit; Data is the list of
            // new Ids.
            return Many(str2, batch).Select(m => AddMessage(asset["AccountId"], asset["DeptId"], asset["Unit"], 1, (string)m["Text"])).ToList();
        });

        public Result eSendMessages(string str1, int num, string str2) => Send(str1, num, str2, false);

        public Result eBatchInsertMessages(string str1, int num, string str2) => Send(str1, num, str2, true);

        public Result eGetMessages(string str1, int num) => Run(() =>
        {
            DataRow asset = Device(str1, num);
            // Only messages sent to the unit and not yet marked read; eInfoRead type 1 sets
            // ReadTime.
            return Query("SELECT * FROM Message WHERE AccountId=@p0 AND Unit=@p1 AND FromUnit=0 AND ReadTime IS NULL", asset["AccountId"], asset["Unit"]);
        });

        /// <summary>str2 a comma list; type 1: message Ids are read; type 2: orders go from New to Read.</summary>
        public Result eInfoRead(string str1, int num, string str2, int type) => Run(() =>
        {
            DataRow asset = Device(str1, num);
            // Checked after Device, so an unknown device is refused before a bad type.
            Check(type == 1 || type == 2, "Unknown type " + type + ".");
            string sql = type == 1
                ? "UPDATE Message SET ReadTime=@p0 WHERE AccountId=@p1 AND Unit=@p2 AND Id=@p3 AND ReadTime IS NULL"
                : "UPDATE Orders SET Status='Read', Updated=@p0 WHERE AccountId=@p1 AND Unit=@p2 AND OrderNo=@p3 AND Status='New'";
            // Only rows that actually change count: "5,6,6" with both messages unread gives 1 + 1
            // + 0 = 2, because the second 6 already has a ReadTime. An order counts only while its
            // Status is New.
            return List(str2).Sum(id => Execute(sql, Now(), asset["AccountId"], asset["Unit"], id));
        });

        public Result eGetOrders(string str1, int num) => Run(() => OpenOrders(Device(str1, num)));

        static Result Status(string str1, int num, string str2, bool batch) => Run(() =>
        {
            DataRow asset = Device(str1, num);
            // SetStatus refuses an order of another unit, which stops the batch; orders updated
            // before it stay changed.
            return Many(str2, batch).Sum(s => SetStatus(asset, (string)s["OrderNo"], (string)s["Status"], (string)s["SubStatus"]));
        });

        public Result eUpdateOrderStatus(string str1, int num, string str2) => Status(str1, num, str2, false);

        public Result eBatchUpdateOrderStatus(string str1, int num, string str2) => Status(str1, num, str2, true);

        /// <summary>{"OrderNo":"A,B,...","Status","SubStatus"}: one status for several orders.</summary>
        public Result eUpdateOrderStatusTogether(string str1, int num, string str2) => Run(() =>
        {
            DataRow asset = Device(str1, num);
            JObject s = JObject.Parse(str2);
            // Every OrderNo in the comma list gets the same Status and SubStatus, and the total
            // count is returned.
            return List((string)s["OrderNo"]).Sum(orderNo => SetStatus(asset, orderNo, (string)s["Status"], (string)s["SubStatus"]));
        });

        public Result eOrderSubmitItem(string str1, int num) => Run(() =>
        {
            // Called only to refuse an unknown device before the items are given.
            Device(str1, num);
            return Items("submit");
        });

        /// <summary>
        /// Many with false wraps the one object in an array, so the one-row and batch forms share
        /// AddOrderData.
        /// </summary>
        public Result eOrderSubmitData(string str1, int num, string str2) => Run(() => AddOrderData(Device(str1, num), Many(str2, false), "submit"));

        public Result eBatchOrderSubmitData(string str1, int num, string str2) => Run(() => AddOrderData(Device(str1, num), Many(str2, true), "submit"));

        /// <summary>str2 the OrderNo, ImgIn base64: a picture.</summary>
        public Result PutImage(string str1, int num, string str2, string ImgIn) => PutImage2(str1, num, str2, 0, ImgIn);

        /// <summary>num2 the Type: 0 picture, 1 signature, 2 screenshot, 3 BOL.</summary>
        public Result PutImage2(string str1, int num, string str2, int num2, string ImgIn) => Run(() =>
        {
            DataRow asset = Device(str1, num);
            // The image takes the asset's Unit and no note; Data is the new image Id.
            return AddImage(asset, str2, asset["Unit"], num2, null, ImgIn);
        });

        public Result PutDocImage(string str1, int num, string ImgIn, int type, string note) => Run(() =>
        {
            DataRow asset = Device(str1, num);
            // A document image has no OrderNo.
            return AddImage(asset, null, asset["Unit"], type, note, ImgIn);
        });

        public Result eGetParameter(string str1, int num) => Run(() =>
        {
            Device(str1, num);
            // Device is only a gate; the para items are the same for every device.
            return Items("para");
        });

        /// <summary>
        /// Lists every asset of the device's account, not only its unit.
        /// </summary>
        public Result eGetAssetList(string str1, int num) => Run(() => Query("SELECT * FROM Asset WHERE AccountId=@p0", Device(str1, num)["AccountId"]));

        /// <summary>
        /// Only assets whose Driver is neither NULL nor empty.
        /// </summary>
        public Result eGetDriversInfo(string str, int num) =>
            Run(() => Query("SELECT * FROM Asset WHERE AccountId=@p0 AND IFNULL(Driver, '')<>''", Device(str, num)["AccountId"]));

        /// <summary>
        /// Data is an array of the account's CellNo values.
        /// </summary>
        public Result eGetPermitPhoneList(string str1, int num) => Run(() => Query("SELECT CellNo FROM Asset WHERE AccountId=@p0", Device(str1, num)["AccountId"]));

        /// <summary>true when str is the account's Pswd.</summary>
        public Result eCheckAdmin(string str, int num) => Run(() => Query("SELECT Id FROM Account WHERE Id=@p0 AND Pswd=@p1", num, str).Rows.Count > 0);

        /// <summary>true when str is a CellNo enrolled in the account.</summary>
        public Result eCheckAuthority(string str, int num) => Run(() => Query("SELECT Id FROM Asset WHERE AccountId=@p0 AND CellNo=@p1", num, str).Rows.Count > 0);

        /// <summary>As FrimsApps("Brims", CellNo, str2); the asset's Version becomes str2.</summary>
        public Result eGetVersion(string str1, int num, string str2) => Run(() =>
        {
            DataRow asset = Device(str1, num);
            // Checks the app version under the name Brims with str1 as the CellNo, and passes that
            // nested Result back through Run unchanged.
            Result result = new WcfFrims().FrimsApps("Brims", str1, str2);
            // Code 0 means the Brims version item exists and both versions parsed. The installed
            // version str2 is stored, not the latest one.
            if (result.Code == 0)
                Execute("UPDATE Asset SET Version=@p0 WHERE Id=@p1", str2, asset["Id"]);
            return result;
        });

        /// <summary>
        /// One Log row of the given kind with str2 as its data; Data is the row Id.
        /// </summary>
        static Result Keep(string str1, int num, string str2, string kind) => Run(() => AddLog(Device(str1, num), kind, str2));

        public Result eCommitElogData(string str1, int num, string str2) => Keep(str1, num, str2, "elog");

        /// <summary>The device's elog rows created from str2 to str3.</summary>
        public Result eReloadELogData(string str1, int num, string str2, string str3) => Run(() =>
        {
            DataRow asset = Device(str1, num);
            // Both ends count, and an end given as a bare day covers that whole day.
            string[] range = Range(str2, str3);
            return Query("SELECT * FROM Log WHERE AssetId=@p0 AND Kind='elog' AND Created BETWEEN @p1 AND @p2", asset["Id"], range[0], range[1]);
        });

        /// <summary>
        /// Kept as Log rows of kind log; eReloadELogData reads back only kind elog.
        /// </summary>
        public Result UploadLogs(string str1, int num, string str2) => Keep(str1, num, str2, "log");

        public Result UploadAppInfo(string str1, int num, string str2) => Keep(str1, num, str2, "appinfo");
    }
}
