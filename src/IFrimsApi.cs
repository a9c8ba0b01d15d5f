/*
 * Declares the HTTP surface of the web service: each method is a WCF operation, and its WebGet or
 * WebInvoke attribute maps a URL path and query string onto the method's parameters. Almost all
 * operations are GET requests whose every input, including bulk payloads, arrives as a named
 * query-string value, and whose Result reply is written as bare JSON. A few POST operations near
 * the end read the request body instead, as an XElement or a raw Stream. The interface holds no
 * state and declares no call order; an implementing class supplies the behavior, and the hosting
 * configuration decides which endpoints expose it.
 */
using FrimsLib;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Linq;

namespace FrimsApi
{
    /// <summary>
    /// Marking the interface as a service contract makes each member tagged OperationContract
    /// callable. Operation names within one contract must be unique, so a variant such as PutImage2
    /// needs its own method name. Two WebGet templates with the same path and query shape make the
    /// host fail when it builds its URL table, so each new operation also needs its own path.
    /// </summary>
    [ServiceContract]
    public interface IFrimsApi
    {
        /// <summary>
        /// With no WebGet or WebInvoke attribute, a web HTTP endpoint exposes this operation as a
        /// POST at a path equal to the operation name. A SOAP endpoint exposes it like any other
        /// operation.
        /// </summary>
        [OperationContract]
        string GetData(int value);

        /// <summary>
        /// The composite argument and reply go through the data contract of CompositeType. Like
        /// GetData, this operation carries no URL mapping of its own.
        /// </summary>
        [OperationContract]
        CompositeType GetDataUsingDataContract(CompositeType composite);

        /// <summary>
        /// Each {name} in the template is bound to the method parameter of the same name. A query
        /// variable the caller omits arrives as null for a string parameter. Bare body style writes
        /// the returned Result as the JSON body itself, with no wrapper object around it.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/Register?data={data}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result Register(string data);

        /// <summary>
        /// Three query values feed three string parameters, and none is checked for presence at
        /// this layer, so any validation belongs to the implementation. A literal '&amp;', '=' or
        /// '+' inside a value must be percent-encoded by the caller: the query string is split on
        /// the first two, and '+' decodes as a space.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetKey?user={user}&pswd={pswd}&email={email}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result GetKey(string user, string pswd, string email);

        /// <summary>
        /// Same shape as GetKey, with a key value in place of the email. Parameter names must stay
        /// in step with the template's variable names, or the host rejects the contract when it
        /// loads.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetToken?user={user}&pswd={pswd}&key={key}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result GetToken(string user, string pswd, string key);

        [OperationContract]
        [WebGet(UriTemplate = "/GetMapCode?user={user}&pswd={pswd}&code={code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result GetMapCode(string user, string pswd, string code);

        [OperationContract]
        [WebGet(UriTemplate = "/GetMapSrc?code={code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result GetMapSrc(string code);

        /// <summary>
        /// start is an int, so WCF converts the query value before the method runs. For example,
        /// start=5 binds 5, an omitted start binds 0, and a non-numeric value such as start=abc
        /// fails the request without reaching the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetBestPath?code={code}&unit={unit}&fname={fname}&start={start}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result GetBestPath(string code, string unit, string fname, int start);

        /// <summary>
        /// type is also an int, so the same conversion rule applies. A missing type arrives as 0,
        /// which the implementation cannot tell apart from an explicit type=0.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetOrderLocList?code={code}&unit={unit}&type={type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result GetOrderLocList(string code, string unit, int type);

        /// <summary>
        /// The orders list travels as a single string value. If the separator the implementation
        /// splits on is '&amp;', '=' or '+', the caller must percent-encode it.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/SaveOrderRoute?code={code}&orders={orders}&unit={unit}&type={type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result SaveOrderRoute(string code, string orders, string unit, int type);

        /// <summary>
        /// The token is the only input here. The contract passes it through as a plain string and
        /// leaves checking it to the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAssetInfo?token={token}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result GetAssetInfo(string token);

        /// <summary>
        /// NewOrders and NewOrder differ only in taking an orders or an order value. They are
        /// separate operations with separate paths, so callers of either URL depend on that
        /// operation staying in the contract.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/NewOrders?token={token}&orders={orders}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result NewOrders(string token, string orders);

        [OperationContract]
        [WebGet(UriTemplate = "/NewOrder?token={token}&order={order}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result NewOrder(string token, string order);

        [OperationContract]
        [WebGet(UriTemplate = "/NewMessage?token={token}&message={message}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result NewMessage(string token, string message);

        /// <summary>
        /// deptId sits between the token and the filter value in each OrderList operation. Callers
        /// may send the query values in any order, because WCF matches them by name, not by
        /// position.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/OrderListByNumber?token={token}&deptId={deptId}&order={order}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderListByNumber(string token, string deptId, string order);

        /// <summary>
        /// start and end are declared as strings, so the binding does no date parsing and accepts
        /// any text. The implementation decides the format and what an empty or reversed range
        /// means.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/OrderListByInterval?token={token}&deptId={deptId}&start={start}&end={end}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderListByInterval(string token, string deptId, string start, string end);

        [OperationContract]
        [WebGet(UriTemplate = "/OrderListByStatus?token={token}&deptId={deptId}&start={start}&end={end}&status={status}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderListByStatus(string token, string deptId, string start, string end, string status);

        /// <summary>
        /// Extends OrderListByStatus with a substatus value. Matching is driven by the template
        /// path, so the two remain separate operations even though they share five parameters.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/OrderListByAllStatus?token={token}&deptId={deptId}&start={start}&end={end}&status={status}&substatus={substatus}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderListByAllStatus(string token, string deptId, string start, string end, string status, string substatus);

        /// <summary>
        /// code, order and unit are all plain strings. Nothing in the contract checks that they
        /// belong together.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetNearStopInfo?code={code}&order={order}&unit={unit}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result GetNearStopInfo(string code, string order, string unit);

        /// <summary>
        /// The e-prefixed operations share a pattern of a string, an int num and often a second
        /// string. Because num is an int, num=abc fails the call in the binding layer, while an
        /// omitted num arrives as 0.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/eLogin?login={login}&num={num}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eLogin(string login, int num);

        /// <summary>
        /// Four inputs mix two strings and two ints. flag follows the same int conversion rule as
        /// num.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/eLogout?logout={logout}&num={num}&pin={pin}&flag={flag}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eLogout(string logout, int num, string pin, int flag);

        /// <summary>
        /// eLocationData and eBatchLocationData take the same three values under different paths,
        /// so the only thing that picks single or batch handling is which URL the caller uses.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/eLocationData?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eLocationData(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/eBatchLocationData?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eBatchLocationData(string str1, int num, string str2);

        /// <summary>
        /// eSendMessages and eBatchInsertMessages also share the str1, num, str2 shape. Each is
        /// told apart from the other only by its path.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/eSendMessages?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eSendMessages(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/eBatchInsertMessages?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eBatchInsertMessages(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/eGetAssetList?str1={str1}&num={num}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eGetAssetList(string str1, int num);

        [OperationContract]
        [WebGet(UriTemplate = "/eGetMessages?str1={str1}&num={num}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eGetMessages(string str1, int num);

        [OperationContract]
        [WebGet(UriTemplate = "/eGetOrders?str1={str1}&num={num}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eGetOrders(string str1, int num);

        /// <summary>
        /// eUpdateOrderStatus, eBatchUpdateOrderStatus and eUpdateOrderStatusTogether take
        /// identical inputs. Only the path tells the host which one to run.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/eUpdateOrderStatus?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eUpdateOrderStatus(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/eBatchUpdateOrderStatus?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eBatchUpdateOrderStatus(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/eOrderSubmitItem?str1={str1}&num={num}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eOrderSubmitItem(string str1, int num);

        [OperationContract]
        [WebGet(UriTemplate = "/eOrderSubmitData?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eOrderSubmitData(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/eBatchOrderSubmitData?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eBatchOrderSubmitData(string str1, int num, string str2);

        /// <summary>
        /// ImgIn carries the image content in the query string, so the host's URL length limits
        /// bound its size. Any '+' in it must be sent as %2B to survive decoding.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/PutImage?str1={str1}&num={num}&str2={str2}&ImgIn={ImgIn}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result PutImage(string str1, int num, string str2, string ImgIn);

        /// <summary>
        /// PutImage2 adds a second int, num2, between str2 and ImgIn. The order of variables in the
        /// template only documents the call; matching is by variable name.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/PutImage2?str1={str1}&num={num}&str2={str2}&num2={num2}&ImgIn={ImgIn}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result PutImage2(string str1, int num, string str2, int num2, string ImgIn);

        /// <summary>
        /// type is an int here, while note is free text. The caller must percent-encode both the
        /// image and the note.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/PutDocImage?str1={str1}&num={num}&ImgIn={ImgIn}&type={type}&note={note}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result PutDocImage(string str1, int num, string ImgIn, int type, string note);

        [OperationContract]
        [WebGet(UriTemplate = "/eGetParameter?str1={str1}&num={num}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eGetParameter(string str1, int num);

        [OperationContract]
        [WebGet(UriTemplate = "/eCheckAdmin?str={str}&num={num}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eCheckAdmin(string str, int num);

        [OperationContract]
        [WebGet(UriTemplate = "/eCheckAuthority?str={str}&num={num}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eCheckAuthority(string str, int num);

        /// <summary>
        /// eUpdateGps, eUpdateGpsA and eUpdateGpsAs have the same three inputs and differ by path
        /// alone.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/eUpdateGps?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eUpdateGps(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/eUpdateGpsA?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eUpdateGpsA(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/eUpdateGpsAs?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eUpdateGpsAs(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/eGetVersion?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eGetVersion(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/eCommitElogData?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eCommitElogData(string str1, int num, string str2);

        /// <summary>
        /// The only e-prefixed operation with a third string, str3. An omitted str3 binds as null
        /// rather than failing the request.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/eReloadELogData?str1={str1}&num={num}&str2={str2}&str3={str3}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eReloadELogData(string str1, int num, string str2, string str3);

        [OperationContract]
        [WebGet(UriTemplate = "/eGetDriversInfo?str={str}&num={num}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eGetDriversInfo(string str, int num);

        [OperationContract]
        [WebGet(UriTemplate = "/eGetPermitPhoneList?str1={str1}&num={num}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eGetPermitPhoneList(string str1, int num);

        /// <summary>
        /// Combines the usual str1, num, str2 triple with an int type, which is converted the same
        /// way as num.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/eInfoRead?str1={str1}&num={num}&str2={str2}&type={type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eInfoRead(string str1, int num, string str2, int type);

        [OperationContract]
        [WebGet(UriTemplate = "/eUpdateOrderStatusTogether?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result eUpdateOrderStatusTogether(string str1, int num, string str2);

        /// <summary>
        /// The attribute properties are listed in a different order from most operations, which
        /// changes nothing, since named attribute arguments are order-independent. type is a string
        /// here, unlike the int type of PutDocImage, so no numeric conversion happens for it.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/UploadDocCapture?cellno={cellno}&type={type}&unit={unit}&note={note}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result UploadDocCapture(string cellno, string type, string unit, string note, string data);

        [OperationContract]
        [WebGet(UriTemplate = "/UploadLogs?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result UploadLogs(string str1, int num, string str2);

        [OperationContract]
        [WebGet(UriTemplate = "/UploadAppInfo?str1={str1}&num={num}&str2={str2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result UploadAppInfo(string str1, int num, string str2);

        /// <summary>
        /// CellNo and data are both strings. The binding only percent-decodes them, so every
        /// payload shape is parsed by the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/UploadOrdPickupScanData?CellNo={CellNo}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result UploadOrdPickupScanData(string CellNo, string data);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/UploadDailyLog?CellNo={CellNo}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result UploadDailyLog(string CellNo, string data);

        /// <summary>
        /// Takes an app name, a para value and a data value in one generic shape. Any branching on
        /// app lives in the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/FrimsApps?app={app}&para={para}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result FrimsApps(string app, string para, string data);

        /// <summary>
        /// method here is just a query value named method. It does not change the HTTP verb, which
        /// stays GET as set by WebGet.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/UploadOrderData?app={app}&para={para}&method={method}&data1={data1}&data2={data2}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result UploadOrderData(string app, string para, string method, string data1, string data2);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/UploadScanData?app={app}&para={para}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result UploadScanData(string app, string para, string data);

        /// <summary>
        /// Pin is the sole input. The Get operations from here to GetParaItem each take one
        /// identifying string and return a Result.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/GetDeviceInfo?Pin={Pin}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result GetDeviceInfo(string Pin);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/GetOrdExtrSvcItem?Pin={Pin}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result GetOrdExtrSvcItem(string Pin);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/GetDailyLogType?Pin={Pin}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result GetDailyLogType(string Pin);

        /// <summary>
        /// para comes last here, although UploadOrderData puts it before the data. Values are
        /// matched by name, so this difference in order does not matter on the wire.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/UploadOrdExtrSvcData?CellNo={CellNo}&data={data}&para={para}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result UploadOrdExtrSvcData(string CellNo, string data, string para);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/GetOrdSubmitItem?Pin={Pin}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result GetOrdSubmitItem(string Pin);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/GetParaItem?CellNo={CellNo}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result GetParaItem(string CellNo);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/UploadGetOrderData?CellNo={CellNo}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result UploadGetOrderData(string CellNo, string data);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/UploadDeleteOrder?CellNo={CellNo}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result UploadDeleteOrder(string CellNo, string data);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/UploadDeviceData?CellNo={CellNo}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result UploadDeviceData(string CellNo, string data);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/GetSelectItemData?data={data}&para={para}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result GetSelectItemData(string data, string para);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/GetNoticeSmsInfo?data={data}&para={para}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result GetNoticeSmsInfo(string data, string para);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/DeleteCubeInfo?CellNo={CellNo}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result DeleteCubeInfo(string CellNo, string data);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/SubmitCubeInfoList?CellNo={CellNo}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result SubmitCubeInfoList(string CellNo, string data);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, UriTemplate = "/DeleteCubeInfoList?CellNo={CellNo}&data={data}", BodyStyle = WebMessageBodyStyle.Bare)]
        Result DeleteCubeInfoList(string CellNo, string data);

        /// <summary>
        /// The seven operations ending in ByOrderId share the token, dept and ordid inputs and
        /// differ only in path. A new lookup of this kind needs its own path as well as its own
        /// method name.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/OrderDetailByOrderId?token={token}&dept={dept}&ordid={ordid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderDetailByOrderId(string token, string dept, string ordid);

        [OperationContract]
        [WebGet(UriTemplate = "/OrderPictureByOrderId?token={token}&dept={dept}&ordid={ordid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderPictureByOrderId(string token, string dept, string ordid);

        [OperationContract]
        [WebGet(UriTemplate = "/OrderSubmitDataByOrderId?token={token}&dept={dept}&ordid={ordid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderSubmitDataByOrderId(string token, string dept, string ordid);

        [OperationContract]
        [WebGet(UriTemplate = "/OrderExtraServicesByOrderId?token={token}&dept={dept}&ordid={ordid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderExtraServicesByOrderId(string token, string dept, string ordid);

        [OperationContract]
        [WebGet(UriTemplate = "/OrderSignatureByOrderId?token={token}&dept={dept}&ordid={ordid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderSignatureByOrderId(string token, string dept, string ordid);

        [OperationContract]
        [WebGet(UriTemplate = "/OrderScreenShotByOrderId?token={token}&dept={dept}&ordid={ordid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderScreenShotByOrderId(string token, string dept, string ordid);

        [OperationContract]
        [WebGet(UriTemplate = "/OrderBOLByOrderId?token={token}&dept={dept}&ordid={ordid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result OrderBOLByOrderId(string token, string dept, string ordid);

        /// <summary>
        /// Uses dept where the message and order-list operations use deptId. The query name a
        /// caller sends must match the template of the operation being called.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAssetInfoByDeptId?token={token}&dept={dept}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result GetAssetInfoByDeptId(string token, string dept);

        [OperationContract]
        [WebGet(UriTemplate = "/NewMessages?token={token}&deptId={deptId}&message={message}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result NewMessages(string token, string deptId,  string message);

        /// <summary>
        /// start and end are strings again, so the implementation defines the range format.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetMessageList?token={token}&deptId={deptId}&start={start}&end={end}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result GetMessageList(string token, string deptId, string start, string end);

        /// <summary>
        /// Takes a single data string and returns a Result through the same bare JSON path as the
        /// other GET operations.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/TestWcf?data={data}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Result TestWcf(string data);

        /// <summary>
        /// A POST whose XML body is read as one XElement, the whole root element of the request.
        /// The string reply is written as XML, not JSON, because the response format is Xml.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, UriTemplate = "/SendFile")]
        string SendFile(XElement data);

        /// <summary>
        /// No request or response format is set, so the endpoint defaults apply, and AsyncPattern
        /// false matches the default synchronous form. A Stream parameter hands the implementation
        /// the raw request body, which can be read once and must be the only body parameter.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "/UploadFile")]
        Result UploadFile(Stream data);

        /// <summary>
        /// WrappedResponse places the bool inside a JSON object keyed by the operation's result
        /// name, for example {"UpdateUserDetailResult":true}. The request body still arrives
        /// unwrapped, as a raw Stream.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateUserDetail",
            BodyStyle = WebMessageBodyStyle.WrappedResponse, ResponseFormat = WebMessageFormat.Json)]
        bool UpdateUserDetail(Stream stream);

        /// <summary>
        /// XmlTset uses the same XML-in, XML-out settings as SendFile, under its own path. The
        /// template uses the name exactly as spelled in the method.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, UriTemplate = "/XmlTset")]
        string XmlTset(XElement data);

        //TEST
        [OperationContract]
        [WebGet(UriTemplate = "TestReturnData?value={value}")]
        System.IO.Stream TestReturnData(int value);
    }
}
