/*
 * Collects the text constants of the base mobile client packet: header names at the top, and
 * nested groups of result codes, ticket kinds and command names. As const fields, their values are
 * copied into each calling assembly at build time, so a changed value takes effect there only
 * after that assembly is rebuilt.
 */
using System;
using System.Collections.Generic;
using Interfaces;

namespace Interfaces
{
    /// <summary>
    /// Набор заголовков пакета для базового мобильного клиента
    /// </summary>
    public static class ISPacketBaseHeaders
    {
        public const string CommandType = "Command-Type";
        public const string AbonentNumber = "Abonent-Single";
        public const string AbonentList = "Abonent-List";
        public const string ChannelID = "Channel-ID";
        public const string ResultCode = "Result-Code";
        public const string TicketType = "Ticket-Type";
        public const string BinaryData = "Binary-Data";
        public const string ClientGUID = "Client-GUID";
        /// <summary>
        /// The key text is Error-Message, not TicketMessage; code comparing keys must use the
        /// string value, not the member name.
        /// </summary>
        public const string TicketMessage = "Error-Message";
        public const string ErrorInformation = "Error-Information";
        public const string Quality = "Качество";
        public const string Tag = "Tag";
        /// <summary>
        /// Codes are two-digit text, so "1" does not equal OkStarted; they are listed as 01, 03,
        /// 02, not in numeric order.
        /// </summary>
        public static class ResultCodes
        {
            // Успешный старт операции
            public const string OkStarted = "01";
            // Успешное окончание операции
            public const string OkEnded = "03";
            // Ошибка при старте операции
            public const string FailStart = "02";
        }
        public static class TicketTypes
        {
            // Квитанция о начале операции
            public const string OperationInformation = "Begin-Ticket";
            // Квитанция с результатом операции
            public const string ResultOperation = "Result-Ticket";
        }
        /// <summary>
        /// Command values mix hyphenated, camel-case and Russian forms; all are distinct texts, so
        /// an exact comparison tells any two apart.
        /// </summary>
        public static class CommandTypes
        {
            public const string ChannelOwned = "Channel-Owned";
            public const string MarkChannelForFuture = "Mark-Channel-For-Future";
            public const string CurrentTalkingAbonent = "Current-Talking-Abonent";
            public const string DataRecieved = "Data-Recieved";
            public const string DataDeleted = "Data-Deleted";
            public const string TestConnection = "Test-Connection";
            
            public const string RequestGPSRoute = "RequestGPSRoute";
            public const string RequestGPSContour = "RequestGPSContour";
            public const string RequestGPSPosition = "RequestGPSPosition";
            public const string RequestGPSFireAsPoint = "RequestGPSFireAsPoint";
            /// <summary>
            /// The value is SetALLGPSOptions, which differs from this member's name.
            /// </summary>
            public const string SendGPSOptions = "SetALLGPSOptions";
            public const string RequestData = "RequestData";
            
            public const string MobileObjectStartWriteRoute = "MobileObjectStartWriteRoute";
            public const string MobileObjectStopWriteRoute ="MobileObjectStopWriteRoute";

            /// <summary>
            /// These two values are full Russian phrases containing spaces and Cyrillic letters,
            /// unlike most commands.
            /// </summary>
            public const string CallRPC = "Вызов удаленной процедуры";
            public const string RPCAnswer = "Ответ на вызов удаленной процедуры";

            public const string MobileObjectTrackingBegin = "MobileObjectTrackingBegin";
            public const string MobileObjectTrackingStop = "MobileObjectTrackingStop";

            public const string SendData = "SendData";
            public const string SendDataIncomingRequest = "SendDataIncomingRequest";
            public const string AbonentMessageCountInfo = "AbonentMessageCountInfo";
            public const string InterruptOperation = "InterruptOperation";
            public const string UpdateSchedules = "UpdateSchedules";
            /// <summary>
            /// Подключение клиента для создания отношения Клиент0-Абонент0
            /// </summary>
            public const string Login = "Login!"; 
            /// <summary>
            /// As with ErrorReport and GotDataFromDataSourceChannel, these values are Russian text
            /// rather than the identifier.
            /// </summary>
            public const string LoginAbonentAdded = "ДобавленАбонентЭтомуКлиенту";
            public const string LoginAbonentRemoved = "УдаленАбонентЭтогоКлиента";
            public const string ErrorReport = "Отчет об ошибке";
            public const string GotDataFromDataSourceChannel = "Получены данные из канала типа DataSource";

            public const string RemoteAbonentInfo = "RemoteAbonentInfo";
            
            public const string GetRemoteAbonentInfo = "GetRemoteAbonentInfo";



        }

    }
}
