using System.IO;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using AppDataContract;
using AppMsg;
using IdaMsg;
using XmlManagedMsg;
using Xunit;

namespace CVWebHandlers.Tests
{
    public class ExchangeTests : IClassFixture<Server>
    {
        private readonly Server server;

        public ExchangeTests(Server server)
        {
            this.server = server;
        }

        [Theory]
        [InlineData("Exchange/MoveJobResultsDirectory", "{'clientEntity':{'clientId':4},'jobResultDirectory':'/jr'}", "<userId>1<|<clientId>4<|<jobResultDirectory>/jr<")]
        [InlineData("Exchange/Mailboxes", "{'emailAssociation':{'subclientEntity':{'subclientId':5}}}", "<userId>1<|<subclientId>5<")]
        [InlineData("Exchange/DAG/Discover", "{'clientEntity':{'clientId':9}}", "<userId>1<|<clientId>9<")]
        [InlineData("Exchange/DAG/Proxy", null, "<userId>1<|Ida_DAGProxyReq")]
        [InlineData("Exchange/DAG/12/PseudoClientInfo", null, "<userId>1<|<clientId>12<")]
        [InlineData("Exchange/DAG/Client", "{'clientEntity':{'clientName':'dag1'}}", "<userId>1<|<clientName>dag1<")]
        [InlineData("Exchange/DAG/PseudoClientProps", "{'memberServers':[{'clientId':3}]}", "<userId>1<|<clientId>3<")]
        [InlineData("Exchange/DAG/12/DBServerAssociations?fetchNonAssociatedToAnySC=true", null, "<userId>1<|<clientId>12<|<bGetUnassociatedDBs>true<")]
        [InlineData("Exchange/DAG/8/RecoveryPoints?instanceId=1&backupSetId=2&subclientId=3&appId=53", null, "<userId>1<|<srcClientId>8<|<srcInstanceId>1<|<srcBkpSetId>2<|<srcSubclientId>3<|<appType>53<")]
        [InlineData("Exchange/DAG/RestoreClients?exchVersion=2019&restoreOption=out_of_place", null, "<userId>1<|<exchVersion>2019<|<restoreOption>OUT_OF_PLACE<")]
        [InlineData("Exchange/Clients?subClientId=7", null, "<userId>1<|<subclientId>7<")]
        [InlineData("Exchange/Client/42?opType=UPDATE", null, "<subclientId>42<|<opType>UPDATE<")]
        public async Task Route_SendsTheRequestBuiltFromItsInput(string url, string body, string sent)
        {
            Assert.Equal(HttpStatusCode.OK, (await server.Call(url, body)).StatusCode);
            foreach (string part in sent.Split('|'))
                Assert.Contains(part, server.CommServe.LastRequest);
        }

        /// <summary>
        /// Each row is a malformed input that must be refused with 400 and a message naming the
        /// problem, such as a zero subclient, a non-numeric client id or an unknown option.
        /// </summary>
        [Theory]
        [InlineData("Exchange/Mailboxes", "{}", "no email association")]
        [InlineData("Exchange/Mailboxes", "{'emailAssociation':{'subclientEntity':{'subclientId':0}}}", "invalid subclient")]
        [InlineData("Exchange/DAG/abc/PseudoClientInfo", null, "clientId")]
        [InlineData("Exchange/DAG/RestoreClients?exchVersion=2019&restoreOption=sideways", null, "restoreOption")]
        [InlineData("Exchange/Client/42?opType=9", null, "opType")]
        [InlineData("GetCommand", null, "commandId is required")]
        public async Task BadParameter_Answers400(string url, string body, string message)
        {
            var resp = await server.Call(url, body);
            Assert.Equal(HttpStatusCode.BadRequest, resp.StatusCode);
            Assert.Contains(message, (await resp.Content.ReadFromJsonAsync<GenericResp>()).errorMessage);
        }

        public static TheoryData<string, string, object, int, string> ErrorReplies => new TheoryData<string, string, object, int, string>
        {
            { "Exchange/DAG/Client", "{}", null, 1, "A client needs a name" },
            { "Exchange/DAG/Client", "{}", new CreatePseudoClientResponse { response = new GenericResponse { errorCode = 7 } }, 7, "Create client group request processing failed" },
            { "Exchange/DAG/PseudoClientProps", "{}", new CVGuiMsg.GenericResp { errorCode = 8 }, 8, "Update client properties processing failed" },
            { "Exchange/DAG/8/RecoveryPoints?appId=53", null, new GetLiveBrowseRecoveryPointsResp { response = new CVGuiMsg.GenericResp { errorCode = 9, errorMessage = "down" } }, 9, "down" },
            { "Exchange/DAG/Proxy", null, new CVGuiMsg.GenericResp { errorCode = 10, errorMessage = "busy" }, 10, "busy" }
        };

        [Theory]
        [MemberData(nameof(ErrorReplies))]
        public async Task ErrorReply_Answers500(string url, string body, object reply, int errorCode, string message)
        {
            server.CommServe.ErrorReply = reply;
            var resp = await server.Call(url, body);
            // Cleared before the assertions, so a failing one cannot leave later tests in the
            // shared fixture getting this reply.
            server.CommServe.ErrorReply = null;
            Assert.Equal(HttpStatusCode.InternalServerError, resp.StatusCode);
            GenericResp error = await resp.Content.ReadFromJsonAsync<GenericResp>();
            Assert.Equal((errorCode, message), (error.errorCode, error.errorMessage));
        }

        /// <summary>
        /// The XML root carries a prefix plus the type name, so ReadXml gives back the exact type
        /// from the text alone. Commands.Send relies on this to tell a typed reply from a CVGui
        /// GenericResp error.
        /// </summary>
        [Fact]
        public void XmlRoot_NamesTheMessage()
        {
            string xml = XMLEncoder.encode(new CVGuiMsg.GenericResp { errorCode = 3 });
            Assert.Contains("<CVGui_GenericResp ", xml);
            Assert.Equal(3, Assert.IsType<CVGuiMsg.GenericResp>(XMLDecoder.ReadXml(xml)).errorCode);
            Assert.IsType<DM2ContentIndexingMsg.DM2CmdGetReq>(XMLDecoder.ReadXml("<DM2ContentIndexing_DM2CmdGetReq/>"));
        }

        [Fact]
        public async Task IsEmailWebappEnabled_WhenItsFolderExists()
        {
            // EmailWebAppFolder points at Folder/email, which the fresh temporary folder does not
            // hold yet.
            Assert.Equal("false", await server.Text("isEmailWebappEnabled"));
            Directory.CreateDirectory(Path.Combine(server.Folder, "email"));
            Assert.Equal("true", await server.Text("isEmailWebappEnabled"));
        }

        [Fact]
        public async Task EwsSendEmail_DeliversToSentItems()
        {
            string sent = await server.Text("ewsSendEmail", "{'recipients':['alice.smith@example.com','bob.jones@example.com'],'subject':'Report','body':'All done'}");
            Assert.Equal("{\"errorCode\":0,\"errorMessage\":\"\"}", sent);
            // Pickup-directory delivery leaves the message as one .eml file in Folder/SentItems,
            // and Assert.Single assumes no other test in the class sends mail.
            string eml = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(server.Folder, "SentItems"))));
            foreach (string part in new[] { "From: webserver@example.com", "To: alice.smith@example.com, bob.jones@example.com", "Subject: Report", "All done" })
                Assert.Contains(part, eml);

            // A message with no recipients must be refused with -1 and must not write a second
            // file.
            var refused = await server.Json<GenericResp>("ewsSendEmail", "{'subject':'Report'}");
            Assert.Equal(-1, refused.errorCode);
            Assert.Contains("recipient", refused.errorMessage);
            Assert.Single(Directory.GetFiles(Path.Combine(server.Folder, "SentItems")));
        }

        [Fact]
        public async Task EwsFindUser_MatchesNameOrAddress()
        {
            var found = await server.Json<EmailAppRecipientsList>("ewsFindUser?userHint=ALICE%20sm");
            Assert.Equal(("Alice Smith", "alice.smith@example.com"), (Assert.Single(found.recipients).name, found.recipients[0].address));
            Assert.Equal("{\"recipients\":[]}", await server.Text("ewsFindUser?userHint=zed"));
        }

        [Fact]
        public async Task Preview_IsSavedAndFetched()
        {
            // The returned text keys the saved previews. The email id and the attachment are each
            // fetched with it, and a name not saved under it gives 400.
            string si = await server.Text("GetPreview", "{'emailId':'msg-17','attachments':['report.docx']}");
            foreach (string item in new[] { "msg-17", "report.docx" })
                Assert.Contains("Preview of " + item, await server.Text("fetchPreview?si=" + si + "&preview=" + item));
            Assert.Equal(HttpStatusCode.BadRequest, (await server.Call("fetchPreview?si=" + si + "&preview=a.doc")).StatusCode);
        }
    }
}
