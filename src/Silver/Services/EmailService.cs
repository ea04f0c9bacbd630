using System.Net.Mail;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Silver.Services;

/// <summary>Sends the mails of the core (password reset links).</summary>
public interface IEmailService
{
    Task SendAsync(string to, string subject, string body);
}

/// <summary>
/// Writes each mail as an .eml file into the pickup folder of the configuration (Email:PickupDirectory, relative to the
/// content root) with SmtpClient's SpecifiedPickupDirectory: no mail server is called. Email:From is the sender.
/// </summary>
public class EmailService(IConfiguration configuration, IHostEnvironment environment) : IEmailService
{
    public async Task SendAsync(string to, string subject, string body)
    {
        string folder = Path.GetFullPath(configuration["Email:PickupDirectory"] ?? "mail", environment.ContentRootPath);
        Directory.CreateDirectory(folder);
        using var client = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = folder };
        using var message = new MailMessage(configuration["Email:From"] ?? "silver@localhost", to, subject, body);
        // Plain text as written, so the link in the .eml file reads as it is.
        message.BodyTransferEncoding = System.Net.Mime.TransferEncoding.SevenBit;
        await client.SendMailAsync(message);
    }
}
