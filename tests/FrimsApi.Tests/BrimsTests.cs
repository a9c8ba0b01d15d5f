/*
 * Tests for the calls a device makes, the "e…" calls and the image and log uploads. Each test gets
 * a new instance, so each one has its own Fleet with unit U1 enrolled. Device calls identify the
 * device by str1, its CellNo, and by num, the account Id. Their effects are read back through the
 * dispatcher calls with the fleet's token, or straight from the database through BaseClass.Query.
 */
using FrimsLib;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xunit;
using static FrimsApi.Tests.Api;

namespace FrimsApi.Tests
{
    public class BrimsTests
    {
        readonly Fleet fleet = new Fleet();
        readonly string cell;
        /// <summary>
        /// Read once, as yyyy-MM-dd, and used as both ends of date ranges, so these asserts expect
        /// rows stamped with the current date.
        /// </summary>
        static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with a fresh account and
        /// a freshly enrolled U1.
        /// </summary>
        public BrimsTests() => cell = fleet.Enrol("U1");

        /// <summary>A device call with str1 the CellNo and num the account.</summary>
        string Device(string path, params object[] more) => Ok(path, new object[] { "str1", cell, "num", fleet.Id }.Concat(more).ToArray());

        /// <summary>
        /// Ok hands back Data as a string; device calls that list rows carry a JSON array or object
        /// inside it, so it is parsed a second time here.
        /// </summary>
        JToken DeviceJson(string path, params object[] more) => JToken.Parse(Device(path, more));

        [Fact]
        public void LoginAndLogout()
        {
            // eLogin answers an array of rows; the first row of a freshly enrolled unit shows
            // Online 1.
            Assert.Equal(1, (int)Json("eLogin", "login", cell, "num", fleet.Id)[0]["Online"]);
            // Logout must carry the Pin that Enrol set, cell + "-pin"; a wrong pin is refused with
            // a message that mentions the pin.
            Assert.Contains("pin", Refused("eLogout", "logout", cell, "num", fleet.Id, "pin", "0000", "flag", 1));
            Ok("eLogout", "logout", cell, "num", fleet.Id, "pin", cell + "-pin", "flag", 1);
            Assert.Equal(0, (int)Json("GetAssetInfo", "token", fleet.Token)[0]["Online"]);
            // A CellNo that is not enrolled is refused, and so is a real CellNo paired with
            // another account number (Id + 1), for login and for later device calls alike.
            Refused("eLogin", "login", "unknown", "num", fleet.Id);
            Refused("eLogin", "login", cell, "num", fleet.Id + 1);
            Refused("eGetOrders", "str1", cell, "num", fleet.Id + 1);
        }

        [Fact]
        public void FixesMoveThePosition()
        {
            object assetId = Json("GetAssetInfo", "token", fleet.Token)[0]["Id"];
            // Counts the Location rows stored for this asset, with @p0 bound to its Id, to see
            // which calls add to the history.
            Func<long> history = () => (long)BaseClass.Query("SELECT COUNT(*) FROM Location WHERE AssetId=@p0", assetId).Rows[0][0];
            // A position report that carries its own Time: GpsTime then shows that time as sent.
            Device("eLocationData", "str2", "{'Lat':45.1,'Lng':-73.1,'Speed':20,'Time':'2026-01-02 03:04:05'}");
            Assert.Equal("2026-01-02 03:04:05", (string)Json("GetAssetInfo", "token", fleet.Token)[0]["GpsTime"]);
            // The batch call answers how many points it took ("2"). The last point, 45.3, becomes
            // the current position, and the history grows from 1 row to 3.
            Assert.Equal("2", Device("eUpdateGpsAs", "str2", "[{'Lat':45.2,'Lng':-73.2},{'Lat':45.3,'Lng':-73.3}]"));
            Assert.Equal(45.3, (double)Json("GetAssetInfo", "token", fleet.Token)[0]["Lat"]);
            Assert.Equal(3, history());
            // eUpdateGps moves the current position to 45.4 but leaves the count at 3, so it adds
            // no Location row.
            Device("eUpdateGps", "str2", "{'Lat':45.4,'Lng':-73.4}");
            Assert.Equal(45.4, (double)Json("GetAssetInfo", "token", fleet.Token)[0]["Lat"]);
            Assert.Equal(3, history());
        }

        [Fact]
        public void MessagesBothWays()
        {
            // One single message plus a batch of two gives three rows from the unit (FromUnit 1)
            // within today's range.
            Device("eSendMessages", "str2", "{'Text':'one'}");
            Device("eBatchInsertMessages", "str2", "[{'Text':'two'},{'Text':'three'}]");
            Assert.Equal(3, Json("GetMessageList", "token", fleet.Token, "deptId", "D1", "start", Today, "end", Today).Count(m => (int)m["FromUnit"] == 1));

            // Three messages go out to D1, two to U1 and one to U2. U1's device must get only its
            // two unread ones, a and b.
            Ok("NewMessages", "token", fleet.Token, "deptId", "D1", "message", "[{'Unit':'U1','Text':'a'},{'Unit':'U1','Text':'b'},{'Unit':'U2','Text':'c'}]");
            JToken unread = DeviceJson("eGetMessages");
            Assert.Equal(new[] { "a", "b" }, unread.Select(m => (string)m["Text"]));
            // Type 1 marks the message with that Id as read and answers the count "1". A later
            // eGetMessages then leaves out the read message.
            Assert.Equal("1", Device("eInfoRead", "str2", (string)unread[0]["Id"], "type", 1));
            Assert.Equal("b", (string)DeviceJson("eGetMessages").Single()["Text"]);
            // Type 3 is not a kind eInfoRead accepts, so the call is refused.
            Refused("eInfoRead", "str1", cell, "num", fleet.Id, "str2", "1", "type", 3);
        }

        [Fact]
        public void OrderStatuses()
        {
            // Four orders go to U1 and one to U2, so U1's device sees only its four.
            foreach (string no in new[] { "A", "B", "C", "D" })
                fleet.Order(no, "U1");
            fleet.Order("X", "U2");
            Assert.Equal(4, DeviceJson("eGetOrders").Count());
            // With type 2 the comma list holds OrderNos. Only two of the three are counted, since
            // X belongs to U2 and so is not counted for U1's device.
            Assert.Equal("2", Device("eInfoRead", "str2", "A,B,X", "type", 2));
            Assert.Equal("Read", (string)DeviceJson("eGetOrders")[0]["Status"]);
            // A is set to Done singly, B to Arrived with SubStatus Dock in a batch, and C and D to
            // Done in one call that answers "2". Only B is left listed, so Done orders drop out of
            // eGetOrders.
            Device("eUpdateOrderStatus", "str2", "{'OrderNo':'A','Status':'Done'}");
            Device("eBatchUpdateOrderStatus", "str2", "[{'OrderNo':'B','Status':'Arrived','SubStatus':'Dock'}]");
            Assert.Equal("2", Device("eUpdateOrderStatusTogether", "str2", "{'OrderNo':'C,D','Status':'Done'}"));
            JToken open = DeviceJson("eGetOrders").Single();
            Assert.Equal("Dock", (string)open["SubStatus"]);
            // An order of another unit is refused, and the message names it.
            Assert.Contains("X", Refused("eUpdateOrderStatus", "str1", cell, "num", fleet.Id, "str2", "{'OrderNo':'X','Status':'Done'}"));
        }

        [Fact]
        public void SubmitDataAndImages()
        {
            fleet.Order("A", "U1");
            // eOrderSubmitItem gives the names of the data items a device may submit, in this
            // order.
            Assert.Equal(new[] { "Pieces", "Received By" }, DeviceJson("eOrderSubmitItem").Select(i => (string)i["Name"]));
            Device("eOrderSubmitData", "str2", "{'OrderNo':'A','Name':'Pieces','Value':'2'}");
            Device("eBatchOrderSubmitData", "str2", "[{'OrderNo':'A','Name':'Received By','Value':'Ann'}]");
            Assert.Equal(2, Json("OrderSubmitDataByOrderId", "token", fleet.Token, "dept", "D1", "ordid", "A").Count());
            // These base64 strings end in '=' padding. They reach the service in the query string,
            // where QueryFormatter reads them again. PutImage stores a picture; PutImage2 with
            // num2 1 stores a signature.
            Device("PutImage", "str2", "A", "ImgIn", "cGljdHVyZQ==");
            Device("PutImage2", "str2", "A", "num2", 1, "ImgIn", "c2lnbg==");
            Assert.Equal("cGljdHVyZQ==", (string)Json("OrderPictureByOrderId", "token", fleet.Token, "dept", "D1", "ordid", "A")[0]["Data"]);
            Assert.Equal("c2lnbg==", (string)Json("OrderSignatureByOrderId", "token", fleet.Token, "dept", "D1", "ordid", "A")[0]["Data"]);
            // PutDocImage takes no OrderNo; it answers the new Image Id, and that row has a null
            // OrderNo and keeps the note.
            long doc = long.Parse(Device("PutDocImage", "ImgIn", "ZG9j", "type", 5, "note", "receipt"));
            Assert.Equal("receipt", BaseClass.Query("SELECT Note FROM Image WHERE Id=@p0 AND OrderNo IS NULL", doc).Rows[0][0]);
            // A value that is not valid base64 is refused rather than stored.
            Refused("PutImage", "str1", cell, "num", fleet.Id, "str2", "A", "ImgIn", "not base64!");
        }

        [Fact]
        public void ListsAndChecks()
        {
            // A second unit in D1 with an empty driver name.
            fleet.Enrol("U2", "D1", "");
            Assert.Equal("60", (string)DeviceJson("eGetParameter").Single(p => (string)p["Name"] == "GpsInterval")["Value"]);
            Assert.Equal(2, DeviceJson("eGetAssetList").Count());
            // These checks pass the CellNo as "str", not "str1". Only one driver row is expected:
            // the unit enrolled with driver Bob, not U2 with its empty driver.
            Assert.Equal(cell, (string)Json("eGetDriversInfo", "str", cell, "num", fleet.Id).Single()["CellNo"]);
            Assert.Equal(2, DeviceJson("eGetPermitPhoneList").Count());
            // eCheckAdmin compares str with the account's password "pw".
            Assert.Equal("true", Ok("eCheckAdmin", "str", "pw", "num", fleet.Id));
            Assert.Equal("false", Ok("eCheckAdmin", "str", "bad", "num", fleet.Id));
            Assert.Equal("true", Ok("eCheckAuthority", "str", cell, "num", fleet.Id));
            Assert.Equal("false", Ok("eCheckAuthority", "str", "other", "num", fleet.Id));
            // 0.9 is below the current version, so an update is offered; 1.0.0 is not. The version
            // sent is stored on the asset and appears in GetAssetInfo.
            Assert.True((bool)DeviceJson("eGetVersion", "str2", "0.9")["Update"]);
            Assert.False((bool)DeviceJson("eGetVersion", "str2", "1.0.0")["Update"]);
            Assert.Equal("1.0.0", (string)Json("GetAssetInfo", "token", fleet.Token).First(a => (string)a["CellNo"] == cell)["Version"]);
            // A version string that is not numeric is refused.
            Refused("eGetVersion", "str1", cell, "num", fleet.Id, "str2", "new");
        }

        [Fact]
        public void ElogsAndUploads()
        {
            // Two e-log records committed today are found in today's range and none in a 2020
            // range. An unparsable start date is refused.
            Device("eCommitElogData", "str2", "{'Duty':'On'}");
            Device("eCommitElogData", "str2", "{'Duty':'Off'}");
            Assert.Equal(2, DeviceJson("eReloadELogData", "str2", Today, "str3", Today).Count());
            Assert.Empty(DeviceJson("eReloadELogData", "str2", "2020-01-01", "str3", "2020-01-02"));
            Refused("eReloadELogData", "str1", cell, "num", fleet.Id, "str2", "x", "str3", Today);
            // Both uploads answer the new Log row's Id and write the same table, told apart by
            // Kind ("log" or "appinfo").
            long log = long.Parse(Device("UploadLogs", "str2", "trace"));
            long info = long.Parse(Device("UploadAppInfo", "str2", "{'App':'Brims'}"));
            Assert.Equal("log", BaseClass.Query("SELECT Kind FROM Log WHERE Id=@p0 AND Data='trace'", log).Rows[0][0]);
            Assert.Equal("appinfo", BaseClass.Query("SELECT Kind FROM Log WHERE Id=@p0", info).Rows[0][0]);
        }
    }
}
