using FrimsApi;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FrimsApi.Tests
{
    /// <summary>Opens the host once, on its own database file, and calls it over HTTP as a client would.</summary>
    public static class Api
    {
        public static readonly string Url = ConfigurationManager.AppSettings["Url"];
        public static readonly HttpClient Http = new HttpClient();
        /// <summary>The folder UpdateUserDetail's code saves into.</summary>
        public const string UploadFolder = @"C:\work\2023\doc\HTTPS";

        static Api()
        {
            File.Delete("frims-test.db");
            Directory.CreateDirectory(UploadFolder);
            Program.Open(Url);
        }

        /// <summary>GET path?name=value&amp;...; the answer as a JSON object.</summary>
        public static JObject Get(string path, params object[] pairs)
        {
            string query = string.Join("&", Enumerable.Range(0, pairs.Length / 2).Select(i => pairs[2 * i] + "=" + Uri.EscapeDataString(pairs[2 * i + 1].ToString())));
            return JObject.Parse(Http.GetStringAsync(Url + path + "?" + query).Result);
        }

        /// <summary>The Data of a call that must be done.</summary>
        public static string Ok(string path, params object[] pairs)
        {
            JObject result = Get(path, pairs);
            Assert.True((int)result["Code"] == 0, path + ": " + result["Message"]);
            return (string)result["Data"];
        }

        public static JToken Json(string path, params object[] pairs) => JToken.Parse(Ok(path, pairs));

        /// <summary>The Message of a call that must be refused.</summary>
        public static string Refused(string path, params object[] pairs)
        {
            JObject result = Get(path, pairs);
            Assert.Equal(1, (int)result["Code"]);
            Assert.False(string.IsNullOrEmpty((string)result["Message"]));
            return (string)result["Message"];
        }
    }

    /// <summary>A new account with its key, token and map code, as a new user makes one.</summary>
    public class Fleet
    {
        public readonly string User = Guid.NewGuid().ToString("N"), Key, Token, Code;
        public readonly long Id;

        public Fleet()
        {
            Id = long.Parse(Api.Ok("Register", "data", new JObject { ["User"] = User, ["Pswd"] = "pw", ["Email"] = User + "@mail" }));
            Key = Api.Ok("GetKey", "user", User, "pswd", "pw", "email", User + "@mail");
            Token = Api.Ok("GetToken", "user", User, "pswd", "pw", "key", Key);
            Code = Api.Ok("GetMapCode", "user", User, "pswd", "pw", "code", Key);
        }

        /// <summary>Enrols a device by UploadDeviceData; gives its CellNo.</summary>
        public string Enrol(string unit, string dept = "D1", string driver = "Bob")
        {
            string cell = Guid.NewGuid().ToString("N");
            Api.Ok("UploadDeviceData", "CellNo", cell, "data", new JObject { ["AccountId"] = Id, ["DeptId"] = dept, ["Unit"] = unit, ["Pin"] = cell + "-pin", ["Driver"] = driver });
            return cell;
        }

        public string Order(string orderNo, string unit, int type = 1, double lat = 45.5, double lng = -73.6, string dept = "D1") =>
            Api.Ok("NewOrder", "token", Token, "order", new JObject { ["OrderNo"] = orderNo, ["DeptId"] = dept, ["Unit"] = unit, ["Type"] = type, ["Phone"] = "555-0100", ["Lat"] = lat, ["Lng"] = lng });
    }
}
