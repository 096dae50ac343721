using System.Runtime.Serialization;
using System.ServiceModel;

namespace Common
{
    /// <summary>
    /// A value of type T that travels in a message header beside an operation's body, for streamed
    /// operations (PushFile) whose only parameter is the Stream. The header is named after T.
    /// </summary>
    [DataContract]
    public class GenericContext<T>
    {
        public static readonly string HeaderName = "GenericContext" + typeof(T).Name;
        public const string HeaderNamespace = "net.clr:Common.GenericContext";

        [DataMember]
        public readonly T Value;

        public GenericContext(T value)
        {
            Value = value;
        }

        /// <summary>
        /// The context carried by the incoming message of the current operation, or null when it
        /// carries none.
        /// </summary>
        public static GenericContext<T> Current
        {
            get
            {
                var operationContext = OperationContext.Current;
                if (operationContext == null)
                {
                    return null;
                }
                var headers = operationContext.IncomingMessageHeaders;
                if (headers.FindHeader(HeaderName, HeaderNamespace) < 0)
                {
                    return null;
                }
                return headers.GetHeader<GenericContext<T>>(HeaderName, HeaderNamespace);
            }
        }
    }
}
