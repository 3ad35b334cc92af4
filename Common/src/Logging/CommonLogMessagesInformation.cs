/*
 * Supplies display text for the two common log message codes. The constructor fills a hashtable
 * keyed by enum values; LogMessageText exposes that same table, and LogMessageEnumType names the
 * enum its keys belong to.
 */
using System;
using System.Collections;

namespace Common.Logging
{
    public class CommonLogMessagesInformation : ILogMessageInformationStorer
    {
        #region enum CommonLogMessages
        public enum CommonLogMessages
        {
            SystemStarted = 0,
            SystemShutdown = 1,
        }

        public Type LogMessageEnumType
        {
            get { return typeof(CommonLogMessages); }
        }
        #endregion

        public CommonLogMessagesInformation()
        {
            Text[CommonLogMessages.SystemStarted] = "Система запущена";
            Text[CommonLogMessages.SystemShutdown] = "Система выгружена";
        }
        public Hashtable LogMessageText
        {
            get { return Text; }
        }

        /// <summary>
        /// Keys are CommonLogMessages values, not integers, so lookups must pass the enum value.
        /// </summary>
        private HashTableTyped<CommonLogMessages> Text = new HashTableTyped<CommonLogMessages>();
    }
}
