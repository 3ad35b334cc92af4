namespace Torsalin.Common.Mail
{
    /// <summary>
    /// Описание почтового сообщения для IMailer.
    /// </summary>
    public class TorsalinMail
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
