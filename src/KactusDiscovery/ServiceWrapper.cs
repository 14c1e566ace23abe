using System;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            try
            {
                Channel = factory.CreateChannel();
            }
            catch (SocketException ex)
            {
                // Mono connects while it makes the channel: as on .NET, the failure reaches the first call instead.
                var error = new EndpointNotFoundException("No se pudo conectar con " + address.Uri + ": " + ex.Message, ex);
                Channel = (T)new CanalSinConexion(error).GetTransparentProxy();
            }
        }

        // A channel whose connection failed: faulted, every call gives the connection error.
        private class CanalSinConexion : RealProxy, IRemotingTypeInfo
        {
            private readonly Exception error;

            public CanalSinConexion(Exception error) : base(typeof(T))
            {
                this.error = error;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                // Returning true lets the proxy be cast to T or to any other interface a caller
                // uses to reach State or Abort.
                return true;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                switch (call.MethodName)
                {
                    case "get_State":
                        return new ReturnMessage(CommunicationState.Faulted, null, 0, null, call);
                    case "Abort":
                        return new ReturnMessage(null, null, 0, null, call);
                    default:
                        // Every other call, Close included, gets the stored exception, which the
                        // proxy rethrows to the caller.
                        return new ReturnMessage(error, call);
                }
            }
        }
    }
}
