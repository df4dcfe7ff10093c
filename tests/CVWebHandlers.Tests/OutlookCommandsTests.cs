using System.Threading.Tasks;
using DM2ContentIndexingMsg;
using Xunit;

namespace CVWebHandlers.Tests
{
    public class OutlookCommandsTests : IClassFixture<Server>
    {
        private readonly Server server;

        public OutlookCommandsTests(Server server)
        {
            this.server = server;
        }

        [Fact]
        public async Task Command_IsAddedUpdatedRunAndDeleted()
        {
            // A successful reply has no errList because Commands.Send turns the empty list it
            // reads into null. With no proxy registered yet, webServiceURL falls back to the test
            // client's base URL.
            Assert.Null((await server.Json<GenericResp>("AddCommands", "{'basicInfo':{'cmdid':0,'name':'Archive','command':'archive.exe'}}")).errList);
            DM2CmdInfo added = await server.Json<DM2CmdInfo>("GetCommand?commandId=1");
            Assert.Equal(("Archive", "archive.exe", "http://localhost/"), (added.basicInfo.name, added.basicInfo.command, added.basicInfo.webServiceURL));
            Assert.Contains("<userName>admin<", server.CommServe.LastRequest);

            Assert.Null((await server.Json<GenericResp>("UpdateCommand", "{'basicInfo':{'cmdid':1,'name':'Archive all'}}")).errList);
            Assert.Equal("Archive all", (await server.Json<DM2CmdInfo>("GetCommand?commandId=1")).basicInfo.name);
            Assert.Equal("Archive all", (await server.Json<DM2CmdEditResponse>("OnEditCommand?commandId=1")).basicInfo.name);
            Assert.Null((await server.Json<GenericResp>("RunCommand?commandId=1")).errList);
            Assert.Contains("no command with id 99", Assert.Single((await server.Json<GenericResp>("RunCommand?commandId=99")).errList).errLogMessage);

            Assert.Null((await server.Json<GenericResp>("DeleteCommands", "{'cmdids':[1]}")).errList);
            Assert.Contains("no command with id 1", (await server.Json<DM2CmdInfo>("GetCommand?commandId=1")).error.errLogMessage);

            // The proxy is registered last so that earlier commands keep the base URL. The failed
            // registration afterwards throws before the field is assigned, so the registered proxy
            // stays.
            Assert.Equal("", await server.Text("RegisterProxy?proxyURL=http://127.0.0.1:8080/outlook/"));
            await server.Json<GenericResp>("AddCommands", "{'basicInfo':{'cmdid':0,'name':'Export'}}");
            Assert.Equal("http://127.0.0.1:8080/outlook/", (await server.Json<DM2CmdInfo>("GetCommand?commandId=2")).basicInfo.webServiceURL);
            Assert.Equal("Failed to register proxy URL", await server.Text("RegisterProxy?proxyURL=nonsense"));
        }
    }
}
