using Torsalin.Common.Mail;

namespace Torsalin.Interfaces.Mail
{
    /// <summary>
    /// Sends one mail message described by a TorsalinMail.
    /// </summary>
    public interface IMailer
    {
        /// <summary>
        /// Отправляет сообщение по почте.
        /// </summary>
        /// <param name="torsalinMail">Описание сообщения, которое необходимо отправить.</param>
        void SendMessage(TorsalinMail torsalinMail);
    }
}
