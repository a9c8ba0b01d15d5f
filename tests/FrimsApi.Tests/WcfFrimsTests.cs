/*
 * Exercises the device-facing service operations through the Api helpers. Each call names an
 * operation and passes alternating parameter names and values. Results are checked through the
 * returned JSON and, where an upload only returns an id, through direct SQL via BaseClass.Query.
 * Every test starts from a Fleet with one enrolled device cell, created in the constructor.
 */
using FrimsLib;
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;
using static FrimsApi.Tests.Api;

namespace FrimsApi.Tests
{
    public class WcfFrimsTests
    {
        readonly Fleet fleet = new Fleet();
        readonly string cell;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own Fleet and freshly
        /// enrolled cell. The string Enrol returns is passed as CellNo or para.
        /// </summary>
        public WcfFrimsTests() => cell = fleet.Enrol("U1");

        /// <summary>
        /// Assert.Equal compares these arrays element by element, so the service must return items
        /// in the listed order.
        /// </summary>
        string[] Names(JToken items) => items.Select(i => (string)i["Name"]).ToArray();

        [Fact]
        public void DeviceIsEnrolledUpdatedAndRead()
        {
            Ok("UploadDeviceData", "CellNo", cell, "data", "{'Unit':'U9','Pin':'4321'}");
            JToken device = Json("GetDeviceInfo", "Pin", "4321").Single();
            Assert.Equal("U9", (string)device["Unit"]);
            Assert.Equal("Bob", (string)device["Driver"]);
            Assert.Equal("{'Unit':'U9','Pin':'4321'}", (string)device["Info"]);
            Refused("GetDeviceInfo", "Pin", "no such pin");
            // A cell that was never enrolled is refused, and the refusal text mentions AccountId.
            Assert.Contains("AccountId", Refused("UploadDeviceData", "CellNo", "new cell", "data", "{'Unit':'U1'}"));
        }

        [Fact]
        public void ItemLists()
        {
            // PIN-keyed operations take the cell number with "-pin" appended. Operations keyed by
            // cell take the bare cell.
            string pin = cell + "-pin";
            Assert.Equal(new[] { "Liftgate", "Wait Time" }, Names(Json("GetOrdExtrSvcItem", "Pin", pin)));
            Assert.Equal(new[] { "Fuel", "Inspection" }, Names(Json("GetDailyLogType", "Pin", pin)));
            Assert.Equal(new[] { "Pieces", "Received By" }, Names(Json("GetOrdSubmitItem", "Pin", pin)));
            Assert.Equal(new[] { "GpsInterval" }, Names(Json("GetParaItem", "CellNo", cell)));
            Assert.Equal(new[] { "Brims", "Frims" }, Names(Json("GetSelectItemData", "data", "version", "para", cell)));
            Refused("GetOrdSubmitItem", "Pin", "no such pin");
        }

        [Fact]
        public void ScansExtraServicesAndDailyLog()
        {
            fleet.Order("A", "U1");
            long pickup = Json("UploadOrdPickupScanData", "CellNo", cell, "data", "[{'OrderNo':'A','Name':'Barcode','Value':'111'}]").Single().Value<long>();
            long scan = Json("UploadScanData", "app", "Frims", "para", cell, "data", "[{'OrderNo':'A','Name':'Barcode','Value':'222'}]").Single().Value<long>();
            Assert.Equal("pickupscan", BaseClass.Query("SELECT Kind FROM OrderData WHERE Id=@p0 AND Value='111'", pickup).Rows[0][0]);
            Assert.Equal("scan", BaseClass.Query("SELECT Kind FROM OrderData WHERE Id=@p0 AND Value='222'", scan).Rows[0][0]);
            Ok("UploadOrdExtrSvcData", "CellNo", cell, "data", "[{'Name':'Wait Time','Value':'15'}]", "para", "A");
            Assert.Equal("15", (string)Json("OrderExtraServicesByOrderId", "token", fleet.Token, "dept", "", "ordid", "A").Single()["Value"]);
            long log = long.Parse(Ok("UploadDailyLog", "CellNo", cell, "data", "{'Fuel':'40'}"));
            Assert.Equal("dailylog", BaseClass.Query("SELECT Kind FROM Log WHERE Id=@p0", log).Rows[0][0]);
        }

        [Fact]
        public void OrderDataNewAndUpdate()
        {
            Assert.Equal("N1", Ok("UploadOrderData", "app", "Frims", "para", cell, "method", "New", "data1", "{'OrderNo':'N1','Address':'2 Main'}", "data2", "[{'Name':'Pieces','Value':'4'}]"));
            JToken order = Json("OrderDetailByOrderId", "token", fleet.Token, "dept", "D1", "ordid", "N1").Single();
            Assert.Equal("U1", (string)order["Unit"]);
            Assert.Equal("4", (string)Json("OrderSubmitDataByOrderId", "token", fleet.Token, "dept", "", "ordid", "N1").Single()["Value"]);
            // For "Update", data1 is the bare order number and data2 is a status object. An
            // unknown method such as "Remove" is refused.
            Ok("UploadOrderData", "app", "Frims", "para", cell, "method", "Update", "data1", "N1", "data2", "{'Status':'Arrived','SubStatus':'Gate'}");
            Assert.Equal("Arrived", (string)Json("OrderListByNumber", "token", fleet.Token, "deptId", "", "order", "N1")[0]["Status"]);
            Refused("UploadOrderData", "app", "Frims", "para", cell, "method", "Remove", "data1", "N1", "data2", "");
        }

        [Fact]
        public void OrdersTheDeviceLacksAndDeletes()
        {
            foreach (string no in new[] { "A", "B", "C" })
                fleet.Order(no, "U1");
            fleet.Order("X", "U2");
            // Unit U1 holds A, B and C, and the device reports A and B. Only C comes back; X
            // belongs to U2 and is excluded.
            Assert.Equal(new[] { "C" }, Json("UploadGetOrderData", "CellNo", cell, "data", "['A','B']").Select(o => (string)o["OrderNo"]));
            Assert.Equal("2", Ok("UploadDeleteOrder", "CellNo", cell, "data", "A,C,X"));
            Assert.Equal(new[] { "B", "X" }, Json("OrderListByInterval", "token", fleet.Token, "deptId", "", "start", "2000-01-01", "end", "2100-01-01").Select(o => (string)o["OrderNo"]));
        }

        [Fact]
        public void NoticeSmsAndAppVersion()
        {
            fleet.Order("A", "U1");
            JToken sms = Json("GetNoticeSmsInfo", "data", "A", "para", cell);
            Assert.Equal("555-0100", (string)sms["Phone"]);
            Assert.Equal("Order A is on the way with unit U1.", (string)sms["Text"]);
            Refused("GetNoticeSmsInfo", "data", "Z", "para", cell);
            // Version 0.9.5 is flagged for update and 1.0.0 is not. An unknown app name is
            // refused.
            Assert.True((bool)Json("FrimsApps", "app", "Frims", "para", cell, "data", "0.9.5")["Update"]);
            Assert.False((bool)Json("FrimsApps", "app", "Frims", "para", cell, "data", "1.0.0")["Update"]);
            Refused("FrimsApps", "app", "Other", "para", cell, "data", "1.0.0");
        }

        [Fact]
        public void CubeInfo()
        {
            // The three entries are a full, a partial and an empty cube record. Each returns its
            // id, in the order given.
            long[] ids = Json("SubmitCubeInfoList", "CellNo", cell, "data", "[{'OrderNo':'A','Length':1,'Width':2,'Height':3,'Weight':4},{'OrderNo':'A','Length':5},{'OrderNo':'A'}]")
                .Select(i => (long)i).ToArray();
            // The single-quoted input comes back as double-quoted JSON with the same key order.
            Assert.Equal("{\"OrderNo\":\"A\",\"Length\":1,\"Width\":2,\"Height\":3,\"Weight\":4}", BaseClass.Query("SELECT Value FROM OrderData WHERE Id=@p0 AND Name='Cube'", ids[0]).Rows[0][0]);
            Ok("DeleteCubeInfo", "CellNo", cell, "data", ids[0]);
            // Deleting the same id a second time is refused. A cell from another Fleet cannot
            // delete this cell's cube.
            Refused("DeleteCubeInfo", "CellNo", cell, "data", ids[0]);
            Refused("DeleteCubeInfo", "CellNo", new Fleet().Enrol("U1"), "data", ids[1]);
            Assert.Equal("2", Ok("DeleteCubeInfoList", "CellNo", cell, "data", ids[1] + "," + ids[2]));
            // After both deletes, no cube rows remain for this cell's asset.
            Assert.Equal(0, BaseClass.Query("SELECT Id FROM OrderData WHERE Kind='cube' AND AssetId=(SELECT Id FROM Asset WHERE CellNo=@p0)", cell).Rows.Count);
        }

        [Fact]
        public void DocCapture()
        {
            long id = long.Parse(Ok("UploadDocCapture", "cellno", cell, "type", "4", "unit", "U7", "note", "bill", "data", "ZG9jdW1lbnQ="));
            Assert.Equal("U7 4 bill ZG9jdW1lbnQ=", BaseClass.Query("SELECT Unit || ' ' || Type || ' ' || Note || ' ' || Data FROM Image WHERE Id=@p0", id).Rows[0][0]);
            // The same upload with data that is not valid Base64 is refused.
            Refused("UploadDocCapture", "cellno", cell, "type", "4", "unit", "U7", "note", "bill", "data", "%%%");
        }
    }
}
