// Stand-in for Exchange Web Services, which this machine lacks: the mailboxes are those listed in the settings
// (Exchange:Mailboxes, name: address), and a sent message is delivered as an .eml file into the Sent Items
// folder (Exchange:SentItems) through System.Net.Mail's pickup-directory delivery.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using GALLANIX.WebServer.Services;

namespace Stubs
{
    /// <summary>
    /// Stand-in for Exchange Web Services
    /// </summary>
    public class ExchangeWebServicesStandIn
    {
        /// <summary>
        /// The mailboxes whose name or address holds the hint, ignoring case; the mailbox that searches must be one
        /// </summary>
        public IEnumerable<MailAddress> ResolveName(string hint, string mailboxAddress)
        {
            List<MailAddress> mailboxes = ServiceContext.Settings.GetSection("Exchange:Mailboxes").GetChildren().Select(m => new MailAddress(m.Value, m.Key)).ToList();
            if (!mailboxes.Any(m => string.Equals(m.Address, mailboxAddress, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException("Unknown mailbox " + mailboxAddress);
            return mailboxes.Where(m => m.DisplayName.Contains(hint, StringComparison.OrdinalIgnoreCase) || m.Address.Contains(hint, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Delivers a message into Sent Items; one with no recipient is refused
        /// </summary>
        public void Send(MailMessage mail)
        {
            string folder = Directory.CreateDirectory(ServiceContext.Path("Exchange:SentItems")).FullName;
            using SmtpClient client = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = folder };
            client.Send(mail);
        }
    }
}
