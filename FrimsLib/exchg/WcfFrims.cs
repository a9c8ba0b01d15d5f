using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;

namespace FrimsLib.exchg
{
    /// <summary>
    /// The newer device app's calls: CellNo (or para) is an enrolled CellNo, Pin an asset's Pin.
    /// </summary>
    public class WcfFrims : BaseClass
    {
        static DataRow ByPin(string pin) => Row("Pin " + pin + " is not enrolled.", "SELECT * FROM Asset WHERE Pin=@p0", pin);

        /// <summary>Enrols the device (a new CellNo needs AccountId) or updates it; the whole text is kept in Info.</summary>
        public Result UploadDeviceData(string CellNo, string data) => Run(() =>
        {
            JObject device = JObject.Parse(data);
            Check(!string.IsNullOrEmpty(CellNo), "CellNo is needed.");
            object[] values = { (long?)device["AccountId"], (string)device["DeptId"], (string)device["Unit"], (string)device["Pin"], (string)device["Driver"], data, CellNo };
            DataTable enrolled = Query("SELECT Id FROM Asset WHERE CellNo=@p0", CellNo);
            if (enrolled.Rows.Count == 0)
            {
                Check(values[0] != null, "AccountId is needed to enrol CellNo " + CellNo + ".");
                return Insert("INSERT INTO Asset (AccountId, DeptId, Unit, Pin, Driver, Info, CellNo) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", values);
            }
            Execute("UPDATE Asset SET AccountId=IFNULL(@p0, AccountId), DeptId=IFNULL(@p1, DeptId), Unit=IFNULL(@p2, Unit), Pin=IFNULL(@p3, Pin), " +
                "Driver=IFNULL(@p4, Driver), Info=@p5 WHERE CellNo=@p6", values);
            return enrolled.Rows[0]["Id"];
        });

        public Result GetDeviceInfo(string Pin) => Run(() => ByPin(Pin).Table);

        static Result PinItems(string pin, string kind) => Run(() =>
        {
            ByPin(pin);
            return Items(kind);
        });

        public Result GetOrdExtrSvcItem(string Pin) => PinItems(Pin, "extrsvc");

        public Result GetDailyLogType(string Pin) => PinItems(Pin, "dailylog");

        public Result GetOrdSubmitItem(string Pin) => PinItems(Pin, "submit");

        public Result GetParaItem(string CellNo) => GetSelectItemData("para", CellNo);

        /// <summary>The Items of Kind data.</summary>
        public Result GetSelectItemData(string data, string para) => Run(() =>
        {
            Cell(para);
            return Items(data);
        });

        public Result UploadOrdPickupScanData(string CellNo, string data) => Run(() => AddOrderData(Cell(CellNo), JArray.Parse(data), "pickupscan"));

        public Result UploadScanData(string app, string para, string data) => Run(() => AddOrderData(Cell(para), JArray.Parse(data), "scan"));

        /// <summary>para the OrderNo, data an array of {"Name","Value"}.</summary>
        public Result UploadOrdExtrSvcData(string CellNo, string data, string para) => Run(() => AddOrderData(Cell(CellNo), JArray.Parse(data), "extrsvc", para));

        public Result UploadDailyLog(string CellNo, string data) => Run(() => AddLog(Cell(CellNo), "dailylog", data));

        /// <summary>
        /// method New: data1 an order for the device's account and unit, data2 its submit data (may be empty);
        /// method Update: data1 the OrderNo, data2 {"Status","SubStatus"}.
        /// </summary>
        public Result UploadOrderData(string app, string para, string method, string data1, string data2) => Run(() =>
        {
            DataRow asset = Cell(para);
            if (method == "New")
            {
                JObject order = JObject.Parse(data1);
                order["Unit"] = asset["Unit"] as string;
                if (order["DeptId"] == null)
                    order["DeptId"] = asset["DeptId"] as string;
                string orderNo = AddOrder(asset["AccountId"], order);
                if (!string.IsNullOrEmpty(data2))
                    AddOrderData(asset, JArray.Parse(data2), "submit", orderNo);
                return orderNo;
            }
            Check(method == "Update", "Unknown method " + method + ".");
            JObject status = JObject.Parse(data2);
            return SetStatus(asset, data1, (string)status["Status"], (string)status["SubStatus"]);
        });

        /// <summary>data the OrderNos the device holds: the unit's open orders that are not among them.</summary>
        public Result UploadGetOrderData(string CellNo, string data) => Run(() =>
        {
            DataTable open = OpenOrders(Cell(CellNo));
            string[] held = JArray.Parse(data).Select(o => (string)o).ToArray();
            foreach (DataRow order in open.Select())
                if (held.Contains(order["OrderNo"] as string))
                    order.Delete();
            open.AcceptChanges();
            return open;
        });

        public Result UploadDeleteOrder(string CellNo, string data) => Run(() =>
        {
            DataRow asset = Cell(CellNo);
            return List(data).Sum(orderNo => Execute("DELETE FROM Orders WHERE AccountId=@p0 AND Unit=@p1 AND OrderNo=@p2", asset["AccountId"], asset["Unit"], orderNo));
        });

        /// <summary>data an OrderNo: its Phone and the sms Notice text with the OrderNo and Unit filled in.</summary>
        public Result GetNoticeSmsInfo(string data, string para) => Run(() =>
        {
            DataRow order = Row("Order " + data + " is not there.", "SELECT * FROM Orders WHERE AccountId=@p0 AND OrderNo=@p1", Cell(para)["AccountId"], data);
            string notice = (string)Row("The sms Notice is missing.", "SELECT Value FROM Item WHERE Kind='sms' AND Name='Notice'")["Value"];
            return new JObject { ["Phone"] = order["Phone"] as string, ["Text"] = string.Format(notice, data, order["Unit"]) };
        });

        /// <summary>app an Item of Kind version, data the installed version.</summary>
        public Result FrimsApps(string app, string para, string data) => Run(() =>
        {
            Cell(para);
            string latest = (string)Row("Unknown app " + app + ".", "SELECT Value FROM Item WHERE Kind='version' AND Name=@p0", app)["Value"];
            return new JObject { ["Version"] = latest, ["Update"] = Version.Parse(latest) > Version.Parse(data) };
        });
    }
}
