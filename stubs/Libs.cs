// Stand-in for the host program's translation table and application functions. The host itself
// is not rebuilt; SendEmail sends real mail over SMTP.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace LanguageEditor
{
    public static class LanguageRuntime
    {
        /// <summary>
        /// The translations the host fills, by key.
        /// </summary>
        public static Dictionary<string, string> Translations { get; } = new Dictionary<string, string>();

        public static string GetValue(string key)
        {
            return Translations.TryGetValue(key, out string text) ? text : key;
        }
    }
}

namespace PHIFunctionLibrary.Libs
{
    public static class SVApplications
    {
        /// <summary>
        /// Sends one message over SMTP, signed in as fromAddress, from fromAddress shown as
        /// displayName. True when the server took the message, false on any failure.
        /// </summary>
        public static bool SendEmail(string fromAddress, string password, string displayName, string to, string subject, string body, string smtpServer, int port)
        {
            try
            {
                using (SmtpClient client = new SmtpClient(smtpServer, port) { Credentials = new NetworkCredential(fromAddress, password) })
                using (MailMessage message = new MailMessage(new MailAddress(fromAddress, displayName), new MailAddress(to)) { Subject = subject, Body = body })
                {
                    client.Send(message);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the text as one line to the host's output pane, here the console.
        /// </summary>
        public static void Output(string text)
        {
            Console.WriteLine(text);
        }
    }
}
