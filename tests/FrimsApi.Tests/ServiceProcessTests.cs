/*
 * Tests for the dispatcher calls that take a token or a map code: accounts, orders, messages,
 * assets, order views, maps and routes. Each test makes its own Fleet, so rows that other tests
 * leave in the shared database don't meet its asserts. Device calls appear only to set up state,
 * such as positions, statuses and images.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using Xunit;
using static FrimsApi.Tests.Api;

namespace FrimsApi.Tests
{
    public class ServiceProcessTests
    {
        static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd"), Yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");

        /// <summary>
        /// Sorted, so the asserts don't depend on the order in which the service lists rows.
        /// </summary>
        static string[] OrderNos(JToken rows) => rows.Select(r => (string)r["OrderNo"]).OrderBy(n => n).ToArray();

        [Fact]
        public void AccountKeyTokenAndMapCode()
        {
            Fleet fleet = new Fleet();
            // The map code, got with the key, is a different string from the token.
            Assert.NotEqual(fleet.Token, fleet.Code);
            // A wrong password, a wrong key or a missing code is refused, and so are an empty user
            // name and a user name already registered. A token that no account holds is refused as
            // well.
            Refused("GetKey", "user", fleet.User, "pswd", "bad", "email", fleet.User + "@mail");
            Refused("GetToken", "user", fleet.User, "pswd", "pw", "key", "bad");
            Refused("GetMapCode", "user", fleet.User, "pswd", "pw");
            Refused("Register", "data", new JObject { ["User"] = "", ["Pswd"] = "pw", ["Email"] = "e" });
            Assert.Contains("taken", Refused("Register", "data", new JObject { ["User"] = fleet.User, ["Pswd"] = "pw", ["Email"] = "e" }));
            Refused("GetAssetInfo", "token", "bad");
        }

        [Fact]
        public void OrdersAreAddedAndListed()
        {
            Fleet fleet = new Fleet();
            // NewOrder answers the OrderNo it stored.
            Assert.Equal("A1", fleet.Order("A1", "U1"));
            // A1 already exists. The batch stores only A2 and A3, lists them in Data, and names
            // the skipped A1 in Message.
            JObject batch = Get("NewOrders", "token", fleet.Token, "orders", new JArray(
                new JObject { ["OrderNo"] = "A2", ["DeptId"] = "D2" }, new JObject { ["OrderNo"] = "A1" }, new JObject { ["OrderNo"] = "A3", ["DeptId"] = "D1" }));
            Assert.Equal(new[] { "A2", "A3" }, JArray.Parse((string)batch["Data"]).Select(n => (string)n));
            Assert.Contains("A1", (string)batch["Message"]);

            // Order defaults to D1, so A1 is found in D1 and not in D2.
            Assert.Single(Json("OrderListByNumber", "token", fleet.Token, "deptId", "D1", "order", "A1"));
            Assert.Empty(Json("OrderListByNumber", "token", fleet.Token, "deptId", "D2", "order", "A1"));
            // An empty deptId matches every department: A1 and A3 are in D1 and A2 in D2. All
            // three are created today, so yesterday's range is empty.
            Assert.Equal(new[] { "A1", "A2", "A3" }, OrderNos(Json("OrderListByInterval", "token", fleet.Token, "deptId", "", "start", Today, "end", Today)));
            Assert.Equal(new[] { "A1", "A3" }, OrderNos(Json("OrderListByInterval", "token", fleet.Token, "deptId", "D1", "start", Today, "end", Today)));
            Assert.Empty(Json("OrderListByInterval", "token", fleet.Token, "deptId", "", "start", Yesterday, "end", Yesterday));
            // A start date that cannot be parsed is refused.
            Refused("OrderListByInterval", "token", fleet.Token, "deptId", "", "start", "someday", "end", Today);

            string cell = fleet.Enrol("U1");
            // After A1 is set to Arrived/Late, only A2 and A3 are still New. OrderListByAllStatus
            // must match status and substatus both, so "Early" finds nothing.
            Ok("eUpdateOrderStatus", "str1", cell, "num", fleet.Id, "str2", "{'OrderNo':'A1','Status':'Arrived','SubStatus':'Late'}");
            Assert.Equal(new[] { "A2", "A3" }, OrderNos(Json("OrderListByStatus", "token", fleet.Token, "deptId", "", "start", Today, "end", Today, "status", "New")));
            Assert.Equal(new[] { "A1" }, OrderNos(Json("OrderListByAllStatus", "token", fleet.Token, "deptId", "D1", "start", Today, "end", Today, "status", "Arrived", "substatus", "Late")));
            Assert.Empty(Json("OrderListByAllStatus", "token", fleet.Token, "deptId", "D1", "start", Today, "end", Today, "status", "Arrived", "substatus", "Early"));
        }

        [Fact]
        public void MessagesAreSentAndListed()
        {
            Fleet fleet = new Fleet();
            Ok("NewMessage", "token", fleet.Token, "message", "{'Unit':'U1','Text':'one','DeptId':'D1'}");
            // NewMessages answers an array with one entry for each message it stored, here 2.
            Assert.Equal(2, Json("NewMessages", "token", fleet.Token, "deptId", "D1", "message", "[{'Unit':'U1','Text':'two'},{'Unit':'U2','Text':'three'}]").Count());
            // The end bound carries a time, so messages sent later today still fall inside the
            // range. The texts are sorted before comparing.
            JToken list = Json("GetMessageList", "token", fleet.Token, "deptId", "D1", "start", Today, "end", Today + " 23:59:59");
            Assert.Equal(new[] { "one", "three", "two" }, list.Select(m => (string)m["Text"]).OrderBy(t => t));
            Assert.Empty(Json("GetMessageList", "token", fleet.Token, "deptId", "D1", "start", Yesterday, "end", Yesterday));
        }

        [Fact]
        public void AssetsShowTheirPosition()
        {
            Fleet fleet = new Fleet();
            string cell = fleet.Enrol("U1", "D1");
            fleet.Enrol("U2", "D2");
            // Only U1 reports a position; GetAssetInfo lists both assets, while the D1 view holds
            // just U1 with that latitude.
            Ok("eLocationData", "str1", cell, "num", fleet.Id, "str2", "{'Lat':45.1,'Lng':-73.2,'Speed':30}");
            Assert.Equal(2, Json("GetAssetInfo", "token", fleet.Token).Count());
            JToken dept = Json("GetAssetInfoByDeptId", "token", fleet.Token, "dept", "D1").Single();
            Assert.Equal(45.1, (double)dept["Lat"]);
            Assert.Equal(cell, (string)dept["CellNo"]);
        }

        [Fact]
        public void OrderViewsShowWhatDevicesStored()
        {
            // A second account, used to show that one account's token cannot read another's
            // orders.
            Fleet fleet = new Fleet(), other = new Fleet();
            string cell = fleet.Enrol("U1");
            fleet.Order("A1", "U1");
            // Types 0, 1 and 2 store the bytes 0, 1 and 2. They come back as "AA==", "AQ==" and
            // "Ag==" from the picture, signature and screenshot views.
            for (int type = 0; type < 3; type++)
                Ok("PutImage2", "str1", cell, "num", fleet.Id, "str2", "A1", "num2", type, "ImgIn", Convert.ToBase64String(new[] { (byte)type }));
            // UploadFile takes the same fields as a POSTed JSON body, here 70000 zero bytes with
            // num2 3, and answers in XML. The stored data comes back from the BOL view: 70000
            // bytes make 23334 groups of 3, so 93336 base64 characters.
            var body = new StringContent(new JObject { ["str1"] = cell, ["num"] = fleet.Id, ["str2"] = "A1", ["num2"] = 3, ["ImgIn"] = Convert.ToBase64String(new byte[70000]) }.ToString());
            Assert.Contains("<Code>0</Code>", Http.PostAsync(Url + "UploadFile", body).Result.Content.ReadAsStringAsync().Result);
            Ok("eOrderSubmitData", "str1", cell, "num", fleet.Id, "str2", "{'OrderNo':'A1','Name':'Pieces','Value':'3'}");
            // Extra services are uploaded by CellNo, with the OrderNo in para.
            Ok("UploadOrdExtrSvcData", "CellNo", cell, "para", "A1", "data", "[{'Name':'Liftgate','Value':'yes'}]");

            object[] order = { "token", fleet.Token, "dept", "D1", "ordid", "A1" };
            Assert.Equal("555-0100", (string)Json("OrderDetailByOrderId", order)[0]["Phone"]);
            Assert.Equal("AA==", (string)Json("OrderPictureByOrderId", order).Single()["Data"]);
            Assert.Equal("AQ==", (string)Json("OrderSignatureByOrderId", order).Single()["Data"]);
            Assert.Equal("Ag==", (string)Json("OrderScreenShotByOrderId", order).Single()["Data"]);
            Assert.Equal(93336, ((string)Json("OrderBOLByOrderId", order).Single()["Data"]).Length);
            Assert.Equal("3", (string)Json("OrderSubmitDataByOrderId", order).Single()["Value"]);
            Assert.Equal("Liftgate", (string)Json("OrderExtraServicesByOrderId", order).Single()["Name"]);
            // Another account's token is refused even with an empty dept, and so is a department
            // the order is not in.
            Refused("OrderDetailByOrderId", "token", other.Token, "dept", "", "ordid", "A1");
            Refused("OrderPictureByOrderId", "token", fleet.Token, "dept", "D2", "ordid", "A1");
        }

        [Fact]
        public void MapsAndRoutes()
        {
            Fleet fleet = new Fleet();
            string cell = fleet.Enrol("U1");
            // GetMapSrc builds a map URL from a valid map code; a token is not accepted as a code.
            Assert.Equal("http://127.0.0.1:18080/map?code=" + fleet.Code, Ok("GetMapSrc", "code", fleet.Code));
            Refused("GetMapSrc", "code", fleet.Token);
            // All the stops lie on longitude -73.0, north of the unit's position 45.0. NEAR
            // (45.01) and MID (45.5) are type 1 and FAR (46.0) is type 2, so type 1 lists only MID
            // and NEAR.
            fleet.Order("FAR", "U1", 2, 46.0, -73.0);
            fleet.Order("NEAR", "U1", 1, 45.01, -73.0);
            fleet.Order("MID", "U1", 1, 45.5, -73.0);
            Ok("eLocationData", "str1", cell, "num", fleet.Id, "str2", "{'Lat':45.0,'Lng':-73.0}");

            Assert.Equal(new[] { "MID", "NEAR" }, OrderNos(Json("GetOrderLocList", "code", fleet.Code, "unit", "U1", "type", 1)));
            // SaveOrderRoute answers the count of stops saved. Type 0 then lists the stops in the
            // saved order, which is why this list is compared unsorted.
            Assert.Equal("3", Ok("SaveOrderRoute", "code", fleet.Code, "orders", "MID,FAR,NEAR", "unit", "U1", "type", 0));
            Assert.Equal(new[] { "MID", "FAR", "NEAR" }, Json("GetOrderLocList", "code", fleet.Code, "unit", "U1", "type", 0).Select(s => (string)s["OrderNo"]));

            // From start 0 the stops run nearest first from the unit. The 0.01° of latitude to
            // NEAR is about 1.11 km, and the whole path spans 1° of latitude, 45.0 to 46.0, about
            // 111.19 km.
            JToken path = Json("GetBestPath", "code", fleet.Code, "unit", "U1", "fname", "today", "start", 0);
            Assert.Equal("today", (string)path["Name"]);
            Assert.Equal(new[] { "NEAR", "MID", "FAR" }, path["Stops"].Select(s => (string)s["OrderNo"]));
            Assert.Equal(1.11, (double)path["Stops"][0]["Distance"], 2);
            Assert.Equal(111.19, (double)path["Distance"], 2);
            // With start 2 only MID and NEAR are stops; start 9 is refused.
            JToken fromStop = Json("GetBestPath", "code", fleet.Code, "unit", "U1", "fname", "x", "start", 2);
            Assert.Equal(new[] { "MID", "NEAR" }, fromStop["Stops"].Select(s => (string)s["OrderNo"]));
            Refused("GetBestPath", "code", fleet.Code, "unit", "U1", "fname", "x", "start", 9);

            // The nearest other stop to NEAR is MID, 0.49° of latitude away, about 54.49 km.
            JToken near = Json("GetNearStopInfo", "code", fleet.Code, "order", "NEAR", "unit", "U1");
            Assert.Equal("MID", (string)near["OrderNo"]);
            Assert.Equal(54.49, (double)near["Distance"], 2);
        }
    }
}
