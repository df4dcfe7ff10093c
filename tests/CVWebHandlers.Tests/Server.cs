using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Stubs;
using XmlManagedMsg;

namespace CVWebHandlers.Tests
{
    public class Server : WebApplicationFactory<Program>
    {
        public readonly string Folder = Directory.CreateTempSubdirectory().FullName;
        public readonly RecordingCommServe CommServe = new RecordingCommServe();

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("EmailWebAppFolder", Path.Combine(Folder, "email"));
            builder.UseSetting("PreviewFolder", Path.Combine(Folder, "previews"));
            builder.UseSetting("Exchange:SentItems", Path.Combine(Folder, "SentItems"));
            // Registered as CommServeStandIn so the app resolves this very instance, and tests can
            // read LastRequest or set ErrorReply.
            builder.ConfigureTestServices(services => services.AddSingleton<CommServeStandIn>(CommServe));
        }

        public Task<HttpResponseMessage> Call(string url, string body = null)
        {
            HttpClient client = CreateClient();
            client.DefaultRequestHeaders.Add("Authtoken", "test");
            return body == null ? client.GetAsync(url) : client.PostAsync(url, new StringContent(body.Replace('\'', '"'), Encoding.UTF8, "application/json"));
        }

        public async Task<string> Text(string url, string body = null)
        {
            return await (await Call(url, body)).Content.ReadAsStringAsync();
        }

        public async Task<T> Json<T>(string url, string body = null)
        {
            return await (await Call(url, body)).Content.ReadFromJsonAsync<T>();
        }
    }

    public class RecordingCommServe : CommServeStandIn
    {
        public string LastRequest;
        public object ErrorReply;

        public RecordingCommServe() : base(NullLogger<CommServeStandIn>.Instance)
        {
        }

        public override string Send(string requestXml)
        {
            LastRequest = requestXml;
            return ErrorReply == null ? base.Send(requestXml) : XMLEncoder.encode(ErrorReply);
        }
    }
}
