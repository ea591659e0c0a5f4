// Stand-in for the DORDANOR web service (the maker's sign-in, licence and content server), which is
// not rebuilt: a plain service on this machine with the client's contract. It answers the
// connectivity check (a GET on the endpoint gives the service page) and refuses every sign-in,
// activation and other request with a well-formed failure response, so the client's own failure
// paths run.
using System;
using System.ServiceModel;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;

namespace DordanorService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class RefusingCloudServices : IVelledexCloudServices
    {
        // The codes of the DORDANOR messages: invalid sign-in, and a request without a signed-in user.
        private const string InvalidSignIn = "20317";
        private const string Unauthorized = "20318";

        public Response ProcessRequest(Request request)
        {
            var signIn = request.RequestHeader != null && request.RequestHeader.RequestType == RequestType.AuthenticateUserCredentials;
            return Refuse(request, signIn ? InvalidSignIn : Unauthorized);
        }

        public Response ProcessRequestWithCrypto(Request request)
        {
            return Refuse(request, InvalidSignIn);
        }

        public ResponseFile ProcessGetContent(FileRequest fileRequest)
        {
            return new ResponseFile
            {
                RequestId = fileRequest.RequestId,
                FileName = fileRequest.ApplicationName,
                ResponseMessages = new[] { Message(Unauthorized) }
            };
        }

        public DeliveryStatusResponse ProcessDeliveryStatus(ContentDeliveryStatusRequest contentDeliveryStatusRequest)
        {
            return new DeliveryStatusResponse { Response = Refuse(contentDeliveryStatusRequest.Request, Unauthorized) };
        }

        private static Response Refuse(Request request, string code)
        {
            Console.WriteLine("{0:s} refused {1} ({2})", DateTime.Now,
                request != null && request.RequestHeader != null ? request.RequestHeader.RequestType : RequestType.Unknown, code);
            return new Response
            {
                ResponseHeader = new ResponseHeader
                {
                    RequestId = request != null && request.RequestHeader != null ? request.RequestHeader.RequestId : Guid.Empty,
                    ResponseId = Guid.NewGuid(),
                    ResponseDate = DateTime.UtcNow,
                    IsSuccessful = false
                },
                ResponseMessages = new[] { Message(code) }
            };
        }

        private static ResponseMessage Message(string code)
        {
            return new ResponseMessage
            {
                MessageCode = code,
                MessageInfo = code == InvalidSignIn ? "The user name or password is not valid." : "No signed-in user.",
                IsError = true
            };
        }
    }

    /// <summary>
    /// Hosts the stand-in at an http address on this machine.
    /// </summary>
    public class DordanorServiceHost : IDisposable
    {
        private readonly ServiceHost _host;

        public DordanorServiceHost(Uri address)
        {
            _host = new ServiceHost(new RefusingCloudServices(), address);
            _host.AddServiceEndpoint(typeof(IVelledexCloudServices), new BasicHttpBinding(), string.Empty);
            _host.Open();
        }

        public void Dispose()
        {
            _host.Close();
        }

        /// <summary>
        /// DordanorService [address], by default http://127.0.0.1:8733/DordanorService (the
        /// DordanorServiceEndpoint of Dordanor.config); runs until Enter is pressed, or until it is
        /// stopped when its input is not a console.
        /// </summary>
        public static void Main(string[] args)
        {
            var address = new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:8733/DordanorService");
            using (new DordanorServiceHost(address))
            {
                Console.WriteLine("DORDANOR stand-in at {0}: it refuses every sign-in and activation.", address);
                if (Console.IsInputRedirected)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }

                Console.ReadLine();
            }
        }
    }
}
