/*
 * Tests for the calls outside the fleet data. They post hand-built SOAP envelopes to the "soap"
 * endpoint, post XML and multipart bodies, check a header echo, and send a request that WCF
 * rejects to show the host still answers afterwards.
 */
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net.Http;
using System.Text;
using Xunit;
using static FrimsApi.Tests.Api;

namespace FrimsApi.Tests
{
    public class FacadeTests
    {
        /// <summary>
        /// Gives the body text whatever the HTTP status, so the asserts look at the content alone.
        /// </summary>
        static string Post(string path, HttpContent content) => Http.PostAsync(Url + path, content).Result.Content.ReadAsStringAsync().Result;

        /// <summary>
        /// Builds a SOAP 1.1 envelope; BasicHttpBinding picks the operation from the quoted
        /// SOAPAction header in the tempuri namespace.
        /// </summary>
        static string Soap(string operation, string body)
        {
            var content = new StringContent("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + body + "</s:Body></s:Envelope>", Encoding.UTF8, "text/xml");
            content.Headers.Add("SOAPAction", "\"http://tempuri.org/IFrimsApi/" + operation + "\"");
            return Post("soap", content);
        }

        [Fact]
        public void SoapOperations()
        {
            Assert.Contains("You entered: 5", Soap("GetData", "<GetData xmlns=\"http://tempuri.org/\"><value>5</value></GetData>"));
            // With BoolValue true the operation appends "Suffix" to StringValue, so "Hi " becomes
            // "Hi Suffix".
            Assert.Contains("Hi Suffix", Soap("GetDataUsingDataContract", "<GetDataUsingDataContract xmlns=\"http://tempuri.org/\"><composite xmlns:a=\"http://schemas.datacontract.org/2004/07/FrimsApi\">" +
                "<a:BoolValue>true</a:BoolValue><a:StringValue>Hi </a:StringValue></composite></GetDataUsingDataContract>"));
        }

        [Fact]
        public void TestWcfAnswersAResult() => Assert.Equal(0, (int)Get("TestWcf", "data", "x")["Code"]);

        [Fact]
        public void XmlPosts()
        {
            Assert.Contains("Test Xml", Post("SendFile", new StringContent("<a>1</a>", Encoding.UTF8, "application/xml")));
            Assert.Contains("It is a test.", Post("XmlTset", new StringContent("<a>1</a>", Encoding.UTF8, "application/xml")));
        }

        [Fact]
        public void TestReturnDataEchoesHeaders()
        {
            // The three Test* headers are echoed after the value, comma-separated.
            var request = new HttpRequestMessage(HttpMethod.Get, Url + "TestReturnData?value=7");
            request.Headers.Add("TestName", "n");
            request.Headers.Add("TestPswd", "p");
            request.Headers.Add("TestData", "d");
            Assert.Equal("You entered: 7, n, p, d", Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void UpdateUserDetailStoresTheFile()
        {
            // Two plain fields and one file part; the file is expected to be saved under its own
            // name in UploadFolder.
            var form = new MultipartFormDataContent { { new StringContent("1"), "a" }, { new StringContent("2"), "b" }, { new StringContent("file body"), "file", "upload.txt" } };
            Assert.True((bool)JObject.Parse(Post("UpdateUserDetail", form))["UpdateUserDetailResult"]);
            Assert.Equal("file body", File.ReadAllText(Path.Combine(UploadFolder, "upload.txt")));
            // A body that is not multipart makes the call answer false. Its first line does not
            // start with "--", so the boundary cannot be found.
            Assert.False((bool)JObject.Parse(Post("UpdateUserDetail", new StringContent("not multipart")))["UpdateUserDetailResult"]);
            // With the folder gone the save fails and the call answers false. The finally block
            // recreates the folder so that later tests can still save there.
            Directory.Delete(UploadFolder, true);
            try { Assert.False((bool)JObject.Parse(Post("UpdateUserDetail", form))["UpdateUserDetailResult"]); }
            finally { Directory.CreateDirectory(UploadFolder); }
        }

        [Fact]
        public void RejectedRequestLeavesTheHostRunning()
        {
            // "abc" cannot be read as the numeric num, so WCF rejects the request before the
            // operation runs. The next call must still answer with Code 0.
            Http.GetAsync(Url + "eLogin?login=x&num=abc").Wait();
            Assert.Equal(0, (int)Get("TestWcf", "data", "x")["Code"]);
        }
    }
}
