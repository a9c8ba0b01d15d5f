using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;

namespace FrimsApi
{
    /// <summary>
    /// The self-host that IIS would otherwise be: SOAP at "soap", REST at the base address.
    /// It is also the error handler, so that a request that WCF rejects does not bring the host down.
    /// </summary>
    public class Program : IServiceBehavior, IErrorHandler
    {
        public static ServiceHost Open(string baseAddress)
        {
            ServiceHost host = new ServiceHost(typeof(FrimsApi), new Uri(baseAddress));
            host.AddServiceEndpoint(typeof(IFrimsApi), new BasicHttpBinding(), "soap");
            ServiceEndpoint rest = host.AddServiceEndpoint(typeof(IFrimsApi), new WebHttpBinding { MaxReceivedMessageSize = 64 * 1024 * 1024 }, "");
            rest.Behaviors.Add(new QueryBehavior());
            host.Description.Behaviors.Add(new Program());
            host.Open();
            return host;
        }

        static void Main()
        {
            Open(ConfigurationManager.AppSettings["Url"] ?? "http://127.0.0.1:8080/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        public void Validate(ServiceDescription description, ServiceHostBase host) { }

        public bool HandleError(Exception error) => true;

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault) { }
    }

    /// <summary>
    /// Mono's UriTemplate cuts a query value at its first '=' (base64 padding, say): the string
    /// arguments are read again from the query as a query string is read.
    /// </summary>
    class QueryBehavior : WebHttpBehavior
    {
        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operation, ServiceEndpoint endpoint) =>
            new QueryFormatter { Inner = base.GetRequestDispatchFormatter(operation, endpoint), Parameters = operation.SyncMethod.GetParameters() };
    }

    class QueryFormatter : IDispatchMessageFormatter
    {
        public IDispatchMessageFormatter Inner;
        public ParameterInfo[] Parameters;

        public void DeserializeRequest(Message message, object[] parameters)
        {
            Inner.DeserializeRequest(message, parameters);
            foreach (string pair in message.Headers.To.Query.TrimStart('?').Split('&'))
            {
                string[] nameValue = pair.Split(new[] { '=' }, 2);
                int i = Array.FindIndex(Parameters, p => p.ParameterType == typeof(string) && p.Name == WebUtility.UrlDecode(nameValue[0]));
                if (i >= 0 && nameValue.Length == 2)
                    parameters[i] = WebUtility.UrlDecode(nameValue[1]);
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result) => Inner.SerializeReply(messageVersion, parameters, result);
    }
}
