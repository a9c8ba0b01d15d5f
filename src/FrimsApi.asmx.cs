/*
 * Exposes the IFrimsApi web service operations, and most of them create a fresh FrimsLib processor
 * object per call and return its Result unchanged. The processors are ServiceProcess, exchg.Brims,
 * exchg.WcfFrims, exchg.CubeProcess and doc.DocCapturePro, and each is grouped by operation
 * family. A few operations work directly with the WCF operation context instead: they read HTTP
 * request headers and set response headers, echo header values back as text, or parse a multipart
 * form upload and write its first file to disk. FrimsApi has no fields, so no state is shared
 * between calls and operations can be invoked in any order. CompositeType is the data contract
 * that GetDataUsingDataContract reads and modifies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using FrimsLib;
using System.Xml.Linq;
using System.Collections.Specialized;
using System.ServiceModel.Channels;
using System.Runtime.Serialization;
using HttpMultipartParser;
using static FrimsLib.BaseClass;
using exchg = FrimsLib.exchg;
using doc = FrimsLib.doc;

namespace FrimsApi
{
    /// <summary>
    /// Holds one multipart form field copied out of the parser in UpdateUserDetail, as a name and
    /// value pair.
    /// </summary>
    public class ItemObject
    {
        /// <summary>
        /// Form field name, taken from ParameterPart.Name.
        /// </summary>
        public string name;
        /// <summary>
        /// Form field text value, taken from ParameterPart.Data.
        /// </summary>
        public string data;
    }
    
    /// <summary>
    /// Implements the service contract with no instance state, so the result of each operation
    /// depends only on its arguments, the current request context and the processor it creates.
    /// </summary>
    public class FrimsApi : IFrimsApi
    {
        /// <summary>
        /// Echoes value and three optional request headers back as text, and also names the
        /// response inline after the TestName header.
        /// </summary>
        public string GetData(int value)
        {
            // Each header value defaults to empty, so a header that is absent shows up as an empty
            // slot in the echoed text.
            string testName = "";
            string testPswd = "";
            string testData = "";

            // Reads the HTTP request property from the WCF message, so this operation needs an
            // HTTP-based binding to find the headers.
            MessageProperties messageProperties = OperationContext.Current.IncomingMessageProperties;
            NameValueCollection headerCollection = (messageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty).Headers;
            // Header names are compared with ==, which is an exact, case-sensitive match, so
            // "testname" would not be picked up.
            foreach (String key in headerCollection.AllKeys)
            {
                if(key == "TestName")
                {
                    // When a header carries several values, only the first value from GetValues is
                    // kept.
                    testName = headerCollection.GetValues(key)[0];
                }
                if (key == "TestPswd")
                {
                    testPswd = headerCollection.GetValues(key)[0];
                }
                if (key == "TestData")
                {
                    testData = headerCollection.GetValues(key)[0];
                }
            }
            string mimeType = "text";
            // The filename is the raw TestName value, so with no such header the disposition reads
            // "inline; filename=".
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Content-Disposition", "inline; filename=" + testName);
            WebOperationContext.Current.OutgoingResponse.ContentType = mimeType;
            WebOperationContext.Current.OutgoingResponse.ContentLength = 100;

            // For example, value 5 with TestName "a", TestPswd "b" and no TestData returns "You
            // entered: 5, a, b, ".
            return string.Format("You entered: {0}, {1}, {2}, {3}", value, testName, testPswd, testData);
        }

        /// <summary>
        /// Returns the same instance it was given, after modifying it in place.
        /// </summary>
        public CompositeType GetDataUsingDataContract(CompositeType composite)
        {
            // A missing body is rejected before any field is touched.
            if (composite == null)
            {
                throw new ArgumentNullException("composite");
            }
            if (composite.BoolValue)
            {
                // With the default field values (true, "Hello "), the returned StringValue is
                // "Hello Suffix". A deserialized object with BoolValue true but no StringValue
                // becomes just "Suffix", because null concatenates as empty.
                composite.StringValue += "Suffix";
            }
            return composite;
        }

        /// <summary>
        /// Operations from here through GetNearStopInfo each build a new ServiceProcess and return
        /// its Result untouched, so validation and error reporting all happen inside
        /// ServiceProcess.
        /// </summary>
        public Result Register(string data)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.Register(data);
            return result;
        }
        public Result GetKey(string user, string pswd, string email)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetKey(user, pswd, email);
            return result;
        }
        public Result GetToken(string user, string pswd, string key)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetToken(user, pswd, key);
            return result;
        }
        public Result GetAssetInfo(string token)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetAssetInfo(token);
            return result;
        }
        public Result NewOrders(string token, string orders)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.NewOrders(token, orders);
            return result;
        }
        public Result NewOrder(string token, string order)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.NewOrder(token, order);
            return result;
        }
        public Result NewMessage(string token, string message)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.NewMessage(token, message);
            return result;
        }
        /// <summary>
        /// Four order-list operations share ServiceProcess.GetOrderList, and the overload is picked
        /// by argument count. This first one looks up by order number, and the later ones add a
        /// start/end interval, then a status, then a substatus.
        /// </summary>
        public Result OrderListByNumber(string token, string deptId, string order)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetOrderList(token, deptId, order);
            return result;
        } 
        /// <summary>
        /// Passes start and end as strings without parsing them here, so their format is whatever
        /// GetOrderList accepts.
        /// </summary>
        public Result OrderListByInterval(string token, string deptId, string start, string end)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetOrderList(token, deptId, start, end);
            return result;
        }
        /// <summary>
        /// Same as the interval query, with a status filter added.
        /// </summary>
        public Result OrderListByStatus(string token, string deptId, string start, string end, string status)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetOrderList(token, deptId, start, end, status);
            return result;
        }
        /// <summary>
        /// Narrowest of the four lists: interval, status and substatus together.
        /// </summary>
        public Result OrderListByAllStatus(string token, string deptId, string start, string end, string status, string substatus)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetOrderList(token, deptId, start, end, status, substatus);
            return result;
        }
        public Result GetMapSrc(string code)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetMapSrc(code);
            return result;
        }
        public Result GetMapCode(string user, string pswd, string code)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetMapCode(user, pswd, code);
            return result;
        }
        /// <summary>
        /// start is passed through as an int, while code, unit and fname stay as text.
        /// </summary>
        public Result GetBestPath(string code, string unit, string fname, int start)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetBestPath(code, unit, fname, start);
            return result;
        }
        public Result GetOrderLocList(string code, string unit, int type)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetOrderLocList(code, unit, type);
            return result;
        }
        public Result SaveOrderRoute(string code, string orders, string unit, int type)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.SaveOrderRoute(code, orders, unit, type);
            return result;
        }
        public Result GetNearStopInfo(string code, string order, string unit)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetNearStopInfo(code, order, unit);
            return result;
        }


        /// <summary>
        /// Operations from here through UploadAppInfo each create a new exchg.Brims and return its
        /// Result directly, with no try/catch, so exceptions from Brims reach the WCF layer.
        /// </summary>
        public Result eLogin(string login, int num)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eLogin(login, num);
        }
        /// <summary>
        /// flag and pin are passed through untouched, and their meaning is decided inside
        /// Brims.eLogout.
        /// </summary>
        public Result eLogout(string logout, int num, string pin, int flag)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eLogout(logout, num, pin, flag);
        }
        public Result eLocationData(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eLocationData(str1, num, str2);

        }
        public Result eBatchLocationData(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eBatchLocationData(str1, num, str2);

        }
        public Result eSendMessages(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eSendMessages(str1, num, str2);
        }
        public Result eBatchInsertMessages(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eBatchInsertMessages(str1, num, str2);
        }
        public Result eGetAssetList(string str1, int num)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eGetAssetList(str1, num);
        }
        public Result eGetMessages(string str1, int num)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eGetMessages(str1, num);
        }
        public Result eGetOrders(string str1, int num)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eGetOrders(str1, num);
        }
        public Result eUpdateOrderStatus(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eUpdateOrderStatus(str1, num, str2);
        }
        public Result eBatchUpdateOrderStatus(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eBatchUpdateOrderStatus(str1, num, str2);
        }

        public Result eOrderSubmitItem(string str1, int num)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eOrderSubmitItem(str1, num);
        }
        public Result eOrderSubmitData(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eOrderSubmitData(str1, num, str2);
        }
        public Result eBatchOrderSubmitData(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eBatchOrderSubmitData(str1, num, str2);
        }
        /// <summary>
        /// ImgIn arrives as a string and is passed on without decoding here.
        /// </summary>
        public Result PutImage(string str1, int num, string str2, string ImgIn)
        {
            exchg.Brims process = new exchg.Brims();
            return process.PutImage(str1, num, str2, ImgIn);
        }
        /// <summary>
        /// Differs from PutImage only by the extra num2 argument, which goes to Brims.PutImage2.
        /// </summary>
        public Result PutImage2(string str1, int num, string str2, int num2, string ImgIn)
        {
            exchg.Brims process = new exchg.Brims();
            return process.PutImage2(str1, num, str2, num2, ImgIn);
        }
        /// <summary>
        /// Document images carry a numeric type and a free-text note alongside the image string.
        /// </summary>
        public Result PutDocImage(string str1, int num, string ImgIn, int type, string note)
        {
            exchg.Brims process = new exchg.Brims();
            return process.PutDocImage(str1, num, ImgIn, type, note);
        }
        public Result eGetParameter(string str1, int num)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eGetParameter(str1, num);
        }
        public Result eCheckAdmin(string str, int num)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eCheckAdmin(str, num);
        }
        public Result eCheckAuthority(string str, int num)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eCheckAuthority(str, num);
        }
        public Result eUpdateGps(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eUpdateGps(str1, num, str2);
        }
        public Result eUpdateGpsA(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eUpdateGpsA(str1, num, str2);
        }
        public Result eUpdateGpsAs(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eUpdateGpsAs(str1, num, str2);
        }
        public Result eGetVersion(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eGetVersion(str1, num, str2);
        }
        public Result eCommitElogData(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eCommitElogData(str1, num, str2);
        }
        /// <summary>
        /// Takes one more string than eCommitElogData, and both are forwarded in order.
        /// </summary>
        public Result eReloadELogData(string str1, int num, string str2, string str3)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eReloadELogData(str1, num, str2, str3);
        }
        public Result eGetDriversInfo(string str, int num)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eGetDriversInfo(str, num);
        }
        public Result eGetPermitPhoneList(string str1, int num)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eGetPermitPhoneList(str1, num);
        }
        public Result eInfoRead(string str1, int num, string str2, int type)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eInfoRead(str1, num, str2, type);
        }
        public Result eUpdateOrderStatusTogether(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.eUpdateOrderStatusTogether(str1, num, str2);
        }
        public Result UploadLogs(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.UploadLogs(str1, num, str2);
        }
        public Result UploadAppInfo(string str1, int num, string str2)
        {
            exchg.Brims process = new exchg.Brims();
            return process.UploadAppInfo(str1, num, str2);
        }

        /// <summary>
        /// Document capture is the only operation routed to doc.DocCapturePro, and all five strings
        /// go through in declaration order.
        /// </summary>
        public Result UploadDocCapture(string cellno, string type, string unit, string note, string data)
        {
            doc.DocCapturePro process = new doc.DocCapturePro();
            Result result = process.UploadDocCapture(cellno, type, unit, note, data);
            return result;
        }
        /// <summary>
        /// Operations from here through GetNoticeSmsInfo each create a new exchg.WcfFrims and
        /// return its Result unchanged. Most take a cell number or Pin as the first argument.
        /// </summary>
        public Result UploadOrdPickupScanData(string CellNo, string data)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.UploadOrdPickupScanData(CellNo, data);
            return result;
        }
        public Result UploadDailyLog(string CellNo, string data)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.UploadDailyLog(CellNo, data);
            return result;
        }
        public Result FrimsApps(string app, string para, string data)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.FrimsApps(app, para, data);
            return result;
        }
        /// <summary>
        /// method is forwarded as an ordinary string, along with two separate data payloads.
        /// </summary>
        public Result UploadOrderData(string app, string para, string method, string data1, string data2)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.UploadOrderData(app, para, method, data1, data2);
            return result;
        }
        public Result UploadScanData(string app, string para, string data)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.UploadScanData(app, para, data);
            return result;
        }
        public Result GetDeviceInfo(string Pin)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.GetDeviceInfo(Pin);
            return result;
        }
        public Result GetOrdExtrSvcItem(string Pin)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.GetOrdExtrSvcItem(Pin);
            return result;
        }
        public Result GetDailyLogType(string Pin)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.GetDailyLogType(Pin);
            return result;
        }
        public Result UploadOrdExtrSvcData(string CellNo, string data, string para)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.UploadOrdExtrSvcData(CellNo, data, para);
            return result;
        }
        public Result GetOrdSubmitItem(string Pin)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.GetOrdSubmitItem(Pin);
            return result;
        }
        public Result GetParaItem(string CellNo)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.GetParaItem(CellNo);
            return result;
        }
        public Result UploadGetOrderData(string CellNo, string data)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.UploadGetOrderData(CellNo, data);
            return result;
        }
        public Result UploadDeleteOrder(string CellNo, string data)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.UploadDeleteOrder(CellNo, data);
            return result;
        }
        public Result UploadDeviceData(string CellNo, string data)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.UploadDeviceData(CellNo, data);
            return result;
        }
        public Result GetSelectItemData(string data, string para)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.GetSelectItemData(data, para);
            return result;
        }
        public Result GetNoticeSmsInfo(string data, string para)
        {
            exchg.WcfFrims process = new exchg.WcfFrims();
            Result result = process.GetNoticeSmsInfo(data, para);
            return result;
        }

        /// <summary>
        /// The three cube operations go to exchg.CubeProcess, keyed by cell number plus a data
        /// string.
        /// </summary>
        public Result DeleteCubeInfo(string CellNo, string data)
        {
            exchg.CubeProcess process = new exchg.CubeProcess();
            Result result = process.DeleteCubeInfo(CellNo, data);
            return result;
        }
        public Result SubmitCubeInfoList(string CellNo, string data)
        {
            exchg.CubeProcess process = new exchg.CubeProcess();
            Result result = process.SubmitCubeInfoList(CellNo, data);
            return result;
        }
        public Result DeleteCubeInfoList(string CellNo, string data)
        {
            exchg.CubeProcess process = new exchg.CubeProcess();
            Result result = process.DeleteCubeInfoList(CellNo, data);
            return result;
        }

        /// <summary>
        /// The OrderXByOrderId group below goes back to ServiceProcess and takes a token,
        /// department and order id. Each variant maps one-to-one to a ServiceProcess method of the
        /// same name.
        /// </summary>
        public Result OrderDetailByOrderId(string token, string dept, string ordid)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.OrderDetailByOrderId(token, dept, ordid);
            return result;
        }
        public Result OrderPictureByOrderId(string token, string dept, string ordid)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.OrderPictureByOrderId(token, dept, ordid);
            return result;
        }
        public Result OrderSubmitDataByOrderId(string token, string dept, string ordid)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.OrderSubmitDataByOrderId(token, dept, ordid);
            return result;
        }
        public Result OrderExtraServicesByOrderId(string token, string dept, string ordid)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.OrderExtraServicesByOrderId(token, dept, ordid);
            return result;
        }
        public Result OrderSignatureByOrderId(string token, string dept, string ordid)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.OrderSignatureByOrderId(token, dept, ordid);
            return result;
        }
        public Result OrderScreenShotByOrderId(string token, string dept, string ordid)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.OrderScreenShotByOrderId(token, dept, ordid);
            return result;
        }
        public Result OrderBOLByOrderId(string token, string dept, string ordid)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.OrderBOLByOrderId(token, dept, ordid);
            return result;
        }
        public Result GetAssetInfoByDeptId(string token, string dept)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetAssetInfoByDeptId(token, dept);
            return result;
        }
        /// <summary>
        /// Plural counterpart of NewMessage, scoped by deptId.
        /// </summary>
        public Result NewMessages(string token, string deptId, string message)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.NewMessages(token, deptId, message);
            return result;
        }
        /// <summary>
        /// Message listing uses the same token, dept and start/end string pattern as
        /// OrderListByInterval.
        /// </summary>
        public Result GetMessageList(string token, string deptId, string start, string end)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.GetMessageList(token, deptId, start, end);
            return result;
        }

        /// <summary>
        /// Returns a newly constructed Result without consulting data, so callers receive whatever
        /// Result's constructor sets.
        /// </summary>
        public Result TestWcf(string data)
        {
            Result result = new Result();

            return result;
        }
        
        /// <summary>
        /// Returns the fixed text "Test Xml" for any XML body.
        /// </summary>
        public string SendFile(XElement data)
        {
            IncomingWebRequestContext request = WebOperationContext.Current.IncomingRequest;
            string key = request.Headers["Authorization"];
            return "Test Xml";
        }
        
        /// <summary>
        /// The raw request stream goes straight to ServiceProcess.UploadFile and is not read or
        /// positioned here.
        /// </summary>
        public Result UploadFile(System.IO.Stream data)
        {
            ServiceProcess process = new ServiceProcess();
            Result result = process.UploadFile(data);
            return result;
        }
        
        /// <summary>
        /// Parses a multipart/form-data body, saves the first uploaded file under a fixed directory
        /// and copies the form fields into ItemObject entries. It returns false on any failure from
        /// parsing onward.
        /// </summary>
        public bool UpdateUserDetail(Stream stream)
        {
            IncomingWebRequestContext request = WebOperationContext.Current.IncomingRequest;
            string authorization = request.Headers["Authorization"];
            string cacheControl = request.Headers["cache-control"];
            string postmanToken = request.Headers["postman-token"];
            
            // Content-Type parsing runs before the try block, so an exception here is not turned
            // into false.
            string[] contentType = request.ContentType.Split(';');
            long contentLength = request.ContentLength;
            
            // Stays empty when no segment of the Content-Type mentions boundary.
            string boundary = "";
            foreach (var content in contentType)
            {
                if (content.Contains("boundary"))
                {
                    // Takes the text between the first and second '=' characters. For example, the
                    // segment ` boundary="--abc"` gives `"--abc"`, and the next line strips the
                    // quotes to leave `--abc`.
                    boundary = content.Split('=')[1];
                    boundary = boundary.Replace("\"", "");
                }
            }
            try
            {
                // Reads the whole multipart body from the stream into Files and Parameters, with a
                // buffer size of 4096. Any exception from the parser reaches the outer catch and
                // yields false.
                var parser = MultipartFormDataParser.Parse(stream, null, null, 4096, null, false);


                // Only Files[0] is written to disk, and any further file parts in the same request
                // are not saved.
                if (parser.Files != null && parser.Files.Count > 0)
                {
                    // 保存上传的文件到服务器上
                    var directoryPath = @"C:\work\2023\doc\HTTPS"; // 替换为您要保存文件的实际目录路径
                    // Path.GetFileName drops any directory parts of the client-supplied name, so
                    // "a/b/c.txt" is saved as "c.txt" in the directory.
                    string path = Path.Combine(directoryPath, Path.GetFileName(parser.Files[0].FileName));

                    try
                    {
                        // FileMode.Create overwrites an existing file with the same name, and the
                        // using block closes the file even if the copy throws.
                        using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                        {
                            parser.Files[0].Data.CopyTo(fileStream);
                        }
                    }
                    catch (Exception)
                    {
                        // A write failure returns false before any form fields are read.
                        return false;
                    }
                }

                // Every non-file form field is copied in parser order, so fields with duplicate
                // names produce duplicate entries.
                List<ItemObject> parameters = new List<ItemObject>();
                int count = parser.Parameters.Count;
                for (int i = 0; i < count; i++)
                {
                    ParameterPart part = parser.Parameters[i];
                    ItemObject itemObj = new ItemObject();
                    itemObj.name = part.Name;
                    itemObj.data = part.Data;
                    parameters.Add(itemObj);
                }
                
                // Success is reported whenever parsing and any file write completed, including a
                // request that contains no file part at all.
                return true;
            }
            catch
            {
                // A bare catch maps every exception from the parser or the field loop to false, so
                // callers get no error detail.
                return false;
            }
        }
        
        /// <summary>
        /// Returns the fixed text "It is a test." for any XML body.
        /// </summary>
        public string XmlTset(XElement data)
        {
            return "It is a test.";
        }

        /// <summary>
        /// Produces the same echo text as GetData, but returns it as a UTF-8 byte stream and sets
        /// the response length from the encoded bytes.
        /// </summary>
        public Stream TestReturnData(int value)
        {
            string testName = "";
            string testPswd = "";
            string testData = "";

            // Header lookup and matching work exactly as in GetData: exact-case names, first value
            // only, and empty when absent.
            MessageProperties messageProperties = OperationContext.Current.IncomingMessageProperties;
            NameValueCollection headerCollection = (messageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty).Headers;
            foreach (String key in headerCollection.AllKeys)
            {
                if (key == "TestName")
                {
                    testName = headerCollection.GetValues(key)[0];
                }
                if (key == "TestPswd")
                {
                    testPswd = headerCollection.GetValues(key)[0];
                }
                if (key == "TestData")
                {
                    testData = headerCollection.GetValues(key)[0];
                }
            }

            string result = string.Format("You entered: {0}, {1}, {2}, {3}", value, testName, testPswd, testData);
            // The length must be counted in bytes, not characters: a TestName of "é" adds one
            // character but two UTF-8 bytes.
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(result);

            string mimeType = "text/xml; charset=utf-8";
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Content-Disposition", "inline; filename=" + testName);
            WebOperationContext.Current.OutgoingResponse.ContentType = mimeType;
            // Matches the byte array just built, so the declared length equals the body actually
            // sent.
            WebOperationContext.Current.OutgoingResponse.ContentLength = byteArray.Length;
            // A new MemoryStream over the array starts at position 0, so WCF sends the whole echo
            // text as the response body.
            return new MemoryStream(byteArray);
        }

        
    }


    /// <summary>
    /// Two-member data contract read and modified by GetDataUsingDataContract.
    /// </summary>
    [DataContract]
    public class CompositeType
    {
        /// <summary>
        /// The initializers only apply to instances created with new. The data contract serializer
        /// skips constructors, so a deserialized instance missing BoolValue would hold false, and
        /// one missing StringValue would hold null.
        /// </summary>
        bool boolValue = true;
        string stringValue = "Hello ";

        /// <summary>
        /// Setting BoolValue to true is what makes GetDataUsingDataContract append "Suffix".
        /// </summary>
        [DataMember]
        public bool BoolValue
        {
            get { return boolValue; }
            set { boolValue = value; }
        }

        /// <summary>
        /// This is the text that GetDataUsingDataContract appends "Suffix" to.
        /// </summary>
        [DataMember]
        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }


    }
}
