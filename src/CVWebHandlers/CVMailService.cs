using System.Net.Mail;
using AppDataContract;
using Stubs;

namespace CVMailService
{
    /// <summary>
    /// Mail over Exchange Web Services
    /// </summary>
    public class MailService
    {
        private readonly ExchangeWebServicesStandIn exchange = new ExchangeWebServicesStandIn();

        /// <summary>
        /// Finds the mailboxes whose name or address holds nameToResolve
        /// </summary>
        public EmailAppRecipientsList ResolveName(string nameToResolve, string mailboxAddress, bool returnFullContactData)
        {
            EmailAppRecipientsList list = new EmailAppRecipientsList();
            foreach (MailAddress mailbox in exchange.ResolveName(nameToResolve, mailboxAddress))
                list.recipients.Add(new EmailAppRecipient { name = returnFullContactData ? mailbox.DisplayName : null, address = mailbox.Address });
            return list;
        }

        /// <summary>
        /// Sends an email
        /// </summary>
        public void SendEmail(MailMessage mail)
        {
            exchange.Send(mail);
        }
    }
}
