using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Text;
using AppDataContract;
using CVMailService;
using CVWebService.ExchangeEmail;
using DM2ContentIndexingDataContract;
using DM2ContentIndexingMsg;
using GALLANIX.WebServer.Handlers.Common;
using GALLANIX.WebServer.Services;

namespace GALLANIX.WebServer.Handlers
{
    /// <summary>
    /// Exchange mail and preview handler
    /// </summary>
    public class CVWebHandlerExchange
    {
        /// <summary>
        /// Whether the email web app is installed: its folder exists
        /// </summary>
        public bool isEmailWebappEnabled()
        {
            return Directory.Exists(ServiceContext.Path("EmailWebAppFolder"));
        }

        /// <summary>
        /// Sends an email from the web server's mailbox
        /// </summary>
        public void PopulateParamsAndSendEmail(EmailAppPreview preview)
        {
            MailMessage mail = new MailMessage { From = new MailAddress(ExEmailUtils.FetchAuthenticatedUserEmailAddress()), Subject = preview.subject, Body = preview.body };
            foreach (string recipient in preview.recipients)
                mail.To.Add(recipient);
            new MailService().SendEmail(mail);
        }

        /// <summary>
        /// Gets the preview of the email and its attachments from the CommServe and saves them under a new folder, whose name (si) it returns
        /// </summary>
        public string GetPreview(CVSearchFilter filter)
        {
            List<string> items = new List<string> { filter.emailId };
            items.AddRange(filter.attachments);
            DM2GetPreviewReq request = new DM2GetPreviewReq { items = items };
            DM2GetPreviewResp resp = (DM2GetPreviewResp)ServiceContext.CommServ.ProcessMessage(request, typeof(DM2GetPreviewResp), 0, 0, nameof(GetPreview));
            string si = Guid.NewGuid().ToString("N");
            string folder = Directory.CreateDirectory(Path.Combine(ServiceContext.Path("PreviewFolder"), si)).FullName;
            for (int i = 0; i < items.Count; i++)
                File.WriteAllText(Path.Combine(folder, PreviewFileName(items[i])), resp.previews[i]);
            return si;
        }

        /// <summary>
        /// A saved preview, by the si that GetPreview returned and the item; none: ParameterException
        /// </summary>
        public string fetchPreview(string si, string preview)
        {
            string file = Path.Combine(ServiceContext.Path("PreviewFolder"), si, PreviewFileName(preview));
            if (!Guid.TryParseExact(si, "N", out _) || !File.Exists(file))
                throw new ParameterException("No preview " + preview + " was saved under " + si, nameof(fetchPreview));
            return File.ReadAllText(file);
        }

        /// <summary>
        /// Gets an Exchange client's properties from the CommServe
        /// </summary>
        public CVGuiMsg.GetExchClientPropsResp GetExchangeClientProps(int subclientId, AppMsg.ExchangeClientOperation opType)
        {
            CVGuiMsg.GetExchClientPropsReq request = new CVGuiMsg.GetExchClientPropsReq
            {
                subclient = new CvEntitiesMsg.SubClientEntity { subclientId = subclientId },
                opType = opType
            };
            return (CVGuiMsg.GetExchClientPropsResp)ServiceContext.CommServ.ProcessMessage(request, typeof(CVGuiMsg.GetExchClientPropsResp), 0, 0, nameof(GetExchangeClientProps));
        }

        private static string PreviewFileName(string item)
        {
            return Convert.ToHexString(Encoding.UTF8.GetBytes(item ?? "")) + ".html";
        }
    }
}
