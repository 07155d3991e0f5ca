/*
 * Checks utilMail against a minimal SMTP server on loopback port 2525. It sends once with the
 * default sender and server, once with a host, port and login given to Send, and once with nothing
 * listening. ReceiveOne plays the server for one connection and returns every line the client
 * sent, message included, so the asserts search that transcript.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using JalmeRel.UtilityLayer;
using Xunit;

namespace JalmeRel.Tests
{
    public class MailTests
    {
        /// <summary>
        /// Takes one SMTP session on 127.0.0.1 and returns its envelope and message as text.
        /// </summary>
        static async Task<string> ReceiveOne(TcpListener Listener)
        {
            using (TcpClient Client = await Listener.AcceptTcpClientAsync())
            using (StreamReader Reader = new StreamReader(Client.GetStream(), Encoding.ASCII))
            using (StreamWriter Writer = new StreamWriter(Client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                StringBuilder Session = new StringBuilder();
                Writer.WriteLine("220 localhost");
                string Line;
                // The loop ends at QUIT or when the client closes, and any command not handled
                // below gets 250.
                while ((Line = Reader.ReadLine()) != null)
                {
                    Session.AppendLine(Line);
                    if (Line.StartsWith("QUIT")) { Writer.WriteLine("221 bye"); break; }
                    // A 250- line continues the reply, so the client reads both lines and sees
                    // AUTH PLAIN offered.
                    if (Line.StartsWith("EHLO")) { Writer.WriteLine("250-localhost"); Writer.WriteLine("250 AUTH PLAIN"); continue; }
                    if (Line.StartsWith("AUTH")) { Writer.WriteLine("235 ok"); continue; }
                    if (!Line.StartsWith("DATA")) { Writer.WriteLine("250 ok"); continue; }
                    Writer.WriteLine("354 go on");
                    // Message lines are collected until a line holding only a dot, which ends the
                    // DATA section.
                    while ((Line = Reader.ReadLine()) != null && Line != ".")
                        Session.AppendLine(Line);
                    Writer.WriteLine("250 queued");
                }
                return Session.ToString();
            }
        }

        [Fact]
        public async Task SendFromConfigAndToGivenHost()
        {
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 2525);
            Listener.Start();
            try
            {
                // The server task starts before Send and is awaited after it, because Send waits
                // on replies that only this task writes.
                Task<string> Received = ReceiveOne(Listener);
                using (utilMail Mail = new utilMail { Subject = "Order 42", Body = "<b>鐵板麵</b>" })
                {
                    Mail.MailTo.Add(new MailAddress("cook@example.com", "Cook"));
                    Mail.MailBcc.Add("boss@example.com");
                    Assert.True(Mail.Send());
                }
                string Session = await Received;
                Assert.Contains("MAIL FROM:<shop@example.com>", Session);
                Assert.Contains("RCPT TO:<cook@example.com>", Session);
                // The Bcc address still gets its own RCPT command.
                Assert.Contains("RCPT TO:<boss@example.com>", Session);
                Assert.Contains("Order 42", Session);

                Received = ReceiveOne(Listener);
                using (utilMail Mail = new utilMail("waiter@example.com", "Waiter", "Table 7") { Body = "Two plates" })
                {
                    Mail.Mailcc.Add("cook@example.com");
                    Assert.True(Mail.Send("127.0.0.1", 2525, "waiter", "pw", false));
                }
                Session = await Received;
                // AUTH PLAIN carries an empty authorization name, then the user and the password,
                // each after a zero byte, all in Base64.
                Assert.Contains("AUTH PLAIN " + System.Convert.ToBase64String(Encoding.ASCII.GetBytes("\0waiter\0pw")), Session);
                Assert.Contains("MAIL FROM:<waiter@example.com>", Session);
                Assert.Contains("RCPT TO:<cook@example.com>", Session);
                Assert.Contains("Table 7", Session);
            }
            finally
            {
                Listener.Stop();
            }
            using (utilMail Mail = new utilMail("a@example.com", "A", "Nobody listens"))
            {
                Mail.MailTo.Add("b@example.com");
                // With the listener stopped the connection fails, and Send reports that as false
                // rather than throwing.
                Assert.False(Mail.Send("127.0.0.1", 2525, "a", "pw", false));
            }
        }
    }
}
