using System.Runtime.Serialization;

namespace FrimsLib
{
    /// <summary>
    /// The answer of every library call: Code 0 when done, 1 when refused (Message says why);
    /// Data is a JSON text, or plain text for a single value.
    /// </summary>
    [DataContract]
    public class Result
    {
        [DataMember]
        public int Code { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string Data { get; set; }
    }
}
