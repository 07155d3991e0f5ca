/*
 * Collects mail settings in public properties and sends them through one MailMessage that lives as
 * long as the object does. Each Send first runs SettingMail, which copies the properties into that
 * message. The message is then handed to an SmtpClient built either from configuration or from the
 * given host and credentials. Both Send overloads report failure only as false and drop the
 * exception. The sender is the address passed to the constructor or, failing that, the SMTP user
 * name in the mailSettings configuration section.
 */
using System;
using System.Configuration;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text;

namespace JalmeRel.UtilityLayer
{
    public class utilMail : ParentSys, IDisposable
    {

        private MailMessage Mail { get; set; }
        public string displayName { get; set; }
        /// <summary>
        /// 郵件主旨
        /// </summary>
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsBodyHtml { get; set; }
        public MailPriority MailPriority { get; set; }
        public Encoding Encoding { get; set; }
        public MailAddressCollection MailTo { get; set; }
        public MailAddressCollection Mailcc { get; set; }
        public MailAddressCollection MailBcc { get; set; }
        public Collection<Attachment> Attachments { get; set; }

        #region --灰塵的屬性--
        /// <summary>
        /// If a sender was given but MailAddress rejects it, the catch falls back to the configured
        /// user name. An error in that fallback is not caught.
        /// </summary>
        private MailAddress FromAddress
        {
            get 
            {
                MailAddress mail = null;
                try
                {
                    if (FromAddr != null)
                        mail = new MailAddress(FromAddr, displayName, Encoding);
                    else
                    {
                        SmtpSection config = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                        mail = new MailAddress(config.Network.UserName, displayName, Encoding);
                    }
                }
                catch
                {
                    SmtpSection config = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    mail = new MailAddress(config.Network.UserName, displayName, Encoding);
                }

                return mail;
            } 
        }
        private string FromAddr = null;
        #endregion

        #region --建構子--

        /// <summary>
        /// The defaults are an HTML body, high priority, and UTF-8 for the subject, the body and
        /// recipient names.
        /// </summary>
        public utilMail()
        {
            FromAddr = null;
            displayName = null;
            MailTo = new MailAddressCollection();
            Mailcc = new MailAddressCollection();
            MailBcc = new MailAddressCollection();
            Attachments = new Collection<Attachment>();
            Subject = null;
            IsBodyHtml = true;
            MailPriority = MailPriority.High;
            Encoding = Encoding.UTF8;
            Mail = new MailMessage();
        }



        public utilMail(string FromAddress, string displayName)
            : this()
        {
            FromAddr = FromAddress;
            this.displayName = displayName;
        }

        public utilMail(string FromAddress, string displayName, string Subject)
            : this(FromAddress, displayName)
        {
            this.Subject = Subject;
        }

        #endregion       

        #region --IDispose--
        /// <summary>
        /// Disposing the message also disposes the attachments added to it. These are the same
        /// Attachment objects held in Attachments.
        /// </summary>
        public void Dispose()
        {
            MailTo.Clear();
            Mail.Dispose();
        }
        #endregion
        #region --方法--
           
        /// <summary>
        /// 將屬性設定塞入Mail中
        /// </summary>
        private void SettingMail()
        {
            //傳送郵件設定---------------------------------------------------------------             
            Mail.Priority = MailPriority;
            Mail.IsBodyHtml = IsBodyHtml;
            this.Mail.SubjectEncoding = this.Mail.BodyEncoding = Encoding;
            this.Mail.Subject = Subject;
            this.Mail.From = FromAddress;
            this.Mail.Body = Body;

            // A Send before this one already added them, so they are cleared before being added again.
            this.Mail.To.Clear(); this.Mail.CC.Clear(); this.Mail.Bcc.Clear(); Mail.Attachments.Clear();
            // Each recipient is rebuilt with the chosen Encoding, so display names are encoded
            // with it.
            foreach (MailAddress sendto in MailTo)
                this.Mail.To.Add(new MailAddress(sendto.Address, sendto.DisplayName, Encoding));


            foreach (MailAddress sendto in Mailcc)
                this.Mail.CC.Add(new MailAddress(sendto.Address, sendto.DisplayName, Encoding));


            foreach (MailAddress sendto in MailBcc)
                this.Mail.Bcc.Add(new MailAddress(sendto.Address, sendto.DisplayName, Encoding));

            // Attachments are added as the same objects, not as copies.
            foreach (Attachment attach in Attachments)
                Mail.Attachments.Add(attach);
        }

        /// <summary>
        /// 沒有使用SMTP的標籤
        /// </summary>
        /// <returns></returns>
        public bool Send()
        {
            SettingMail();
            // The header stays on the shared message, so a later call to the Send overload that
            // takes SMTP settings also sends it.
            this.Mail.Headers["Precedence"] = "bulk"; //offSet to Spam  
            try
            {
                //Send --------------------------------------------------------------                                     
                using (SmtpClient SmtpClient = new SmtpClient())
                    SmtpClient.Send(Mail);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 把SMTP寫在siteCompany內使用, 當mail 傳送者與sender不符時使用
        /// </summary>
        /// <param name="SmtpHost"></param>
        /// <param name="SmtpPort"></param>
        /// <param name="SmtpUserName"></param>
        /// <param name="SmtpPassword"></param>
        /// <param name="SmtpEnableSSL"></param>
        /// <returns></returns>
        public bool Send(string SmtpHost, int SmtpPort, string SmtpUserName, string SmtpPassword, bool SmtpEnableSSL)
        {
            // Unlike the parameterless Send, this overload sets no Precedence header itself.
            SettingMail();

            //設定SMTP
            SmtpClient SmtpClient = new SmtpClient();
            SmtpClient.Host = SmtpHost;
            SmtpClient.Port = SmtpPort;
            SmtpClient.Credentials = new NetworkCredential(SmtpUserName, SmtpPassword);
            SmtpClient.EnableSsl = SmtpEnableSSL;

            // Any exception, such as an unreachable host or a refused login, becomes false. The
            // client is disposed in finally on both paths.
            try
            {
                //傳送
                SmtpClient.Send(Mail);
            }
            catch
            {
                return false;
            }
            finally
            {
                SmtpClient.Dispose();
            }
            return true;
        }
        #endregion
    }
}
