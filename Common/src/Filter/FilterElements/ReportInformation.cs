namespace Common.Filter.FilterElements
{
    /// <summary>
    /// Информация по отчету.
    /// </summary>
    public class ReportInformation
    {
        #region Private fields

        /// <summary>
        /// Состояние по отчету.
        /// </summary>
        private ReportState _state;

        /// <summary>
        /// Пояснение ошибки.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// Путь к файлу отчета.
        /// </summary>
        private string _filePath;

        #endregion

        /// <summary>
        /// Id отчета.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Имя отчета.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Путь к файлу отчета.
        /// </summary>
        public string FilePath
        {
            get { return this._filePath; }
            // Assigning a non-blank path marks the report Done, and that also clears any error
            // message.
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    this.State = ReportState.Done;
                }

                this._filePath = value;
            }
        }

        /// <summary>
        /// Состояние отчета.
        /// </summary>
        public ReportState State
        {
            get { return this._state; }
            // The side effects run before _state is stored. Every state other than Error clears
            // the message, and Error clears the path. Both cleared values are empty, so the other
            // setters do not change the state again. Setting a message and then a non-Error state
            // loses the message.
            set
            {
                if (value != ReportState.Error)
                {
                    this.ErrorMessage = string.Empty;
                }
                else
                {
                    this.FilePath = string.Empty;
                }

                this._state = value;
            }
        }

        /// <summary>
        /// Пояснение ошибки.
        /// </summary>
        public string ErrorMessage
        {
            get { return this._errorMessage; }
            // A non-blank message switches to Error, which clears the path. So a non-blank message
            // exists only in Error, and a non-blank path never does.
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    this.State = ReportState.Error;
                }

                this._errorMessage = value;
            }
        }

        /// <summary>
        /// Требуется ли открывать отчет после его построения.
        /// </summary>
        public bool IsOpenReportAfterBuilding { get; set; }

        /// <summary>
        /// Инициализирует новый класс информации по отчету.
        /// </summary>
        public ReportInformation()
        {
            this.Id = string.Empty;
            this.Name = string.Empty;
            this.FilePath = string.Empty;
            this.State = ReportState.Wait;
            this.IsOpenReportAfterBuilding = true;
            this.ErrorMessage = string.Empty;
        }
    }
}
