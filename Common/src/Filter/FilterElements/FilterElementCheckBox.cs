namespace Common.Filter.FilterElements
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Xml;

    using Common.Filter;
    using Common.Reporting;

    /// <summary>
    /// Класс, определяющий чекбокс.
    /// </summary>
    public  class FilterElementCheckBox : FilterElementBase
    {
        /// <summary>
        /// Контейнер компонентов.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Чекбокс значения.
        /// </summary>
        private System.Windows.Forms.CheckBox chkValue;

        /// <summary>
        /// Событие, вызываемое при изменении элемента.
        /// </summary>
        public override event EventHandler ElementChanged;

        /// <summary>
        /// Инициализирует новый класс, определяющий чекбокс.
        /// </summary>
        public FilterElementCheckBox()
        {
            this.InitializeComponent();

            this.InputTypes = new Type[] { typeof(bool) };

            // A click raises ElementGotFocus, not ElementChanged. The click changes Checked
            // without going through the Value setter.
            this.chkValue.Click += this.chkValue_Click;
        }

        /// <summary>
        /// Событие, вызываемое при получении фокуса контрола.
        /// </summary>
        public override event EventHandler ElementGotFocus;

        /// <summary>
        /// Обработчик клика по чекбоксу.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Аргументы.</param>
        private void chkValue_Click(Object sender, EventArgs e)
        {
            if (this.ElementGotFocus != null)
            {
                this.ElementGotFocus(this, e);
            }
        }

        /// <summary>
        /// Значение.
        /// </summary>
        public bool Value
        {
            get
            {
                return this.chkValue.Checked;
            }

            // ElementChanged is raised on every assignment, even when the value is unchanged, and
            // with null event arguments, so handlers must not dereference e.
            set
            { 
                this.chkValue.Checked = value;
                if (this.ElementChanged != null)
                {
                    this.ElementChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Загрузить Xml узел.
        /// </summary>
        /// <param name="node">Xml узел.</param>
        /// <param name="fType">Тип фильтра.</param>
        /// <param name="rs">Структура с данными отчета.</param>
        public override void LoadFromXml(XmlNode node, FilterTypes fType, ReportStruct rs)
        {
            base.LoadFromXml(node, fType, new ReportStruct());

            // A missing Value attribute still replaces ParsedRelObj, with the result of parsing an
            // empty string.
            if (node.Attributes["Value"] != null)
            {
                this.ParsedRelObj = FilterElementBase.ParseString(node.Attributes["Value"].Value);
            }
            else
            {
                this.ParsedRelObj = FilterElementBase.ParseString(string.Empty);
            }
        }

        /// <summary>
        /// Получить объекты для выполнения запроса.
        /// </summary>
        /// <param name="bForStore">Признак получения объектов для сохранения.</param>
        /// <param name="objects">Полученные объекты.</param>
        /// <param name="paramnames">Параметры.</param>
        /// <param name="cmdstring">Команда.</param>
        /// <returns>Возвращает признак получения объектов.</returns>
        public override bool TryGetObjects(bool bForStore, out object[] objects, out string[] paramnames, out string cmdstring)
        {
            // With no return column the filter contributes nothing: both arrays are null and the
            // command is empty. The result is still true, so callers must check for null.
            if (this.ReturnColumn == string.Empty)
            {
                objects = null;
                paramnames = null;
                cmdstring = string.Empty;
                return true;
            }

            // The parameter is named after the column. For example, column IsActive with a checked
            // box gives "IsActive = @IsActive" and objects { true }.
            objects = new object[] { this.Value };
            paramnames = new[] { this.ReturnColumn };
            cmdstring = this.ReturnColumn + " = @" + this.ReturnColumn;
            return true;
        }

        /// <summary>
        /// Задать объекты фильтра.
        /// </summary>
        /// <param name="objects">Объекты.</param>
        /// <returns>Возвращает признак установки значения.</returns>
        public override bool TrySetObjects(object[] objects)
        {
            // Only the first element is read, so a non-null array needs at least one element. Text
            // that bool.TryParse rejects, such as "1", leaves Value unchanged, and the result is
            // true either way.
            if (objects != null)
            {
                bool isTrue;
                if (bool.TryParse(Convert.ToString(objects[0]), out isTrue))
                {
                    this.Value = isTrue;
                }
            }

            return true;
        }

        /// <summary>
        /// Получить представление чекбокса, в виде строки.
        /// </summary>
        /// <param name="opts">Параметры получения значения строки.</param>
        /// <param name="SubParameters">Параметры подзапроса.</param>
        /// <returns>Возвращает представление в виде строки.</returns>
        public override string ToString(FilterToStringOptions opts, string SubParameters)
        {
            if (opts == FilterToStringOptions.ValueOnly)
            {
                return this.Value.ToString();
            }

            // bool.ToString gives "True" or "False", so this yields e.g. "IsActive = 'True'".
            return this.ReturnColumn + " = '" + this.Value.ToString() + "'";
        }

        /// <summary>
        /// Обработчик изменения родительского контрола группы. 
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Аргументы события.</param>
        public override void ParentChanged(object sender, EventArgs e)
        {
            // Recomputes the value from the stored relation and pushes it through TrySetObjects.
            // ElementChanged is therefore raised only if the compiled string parses as a bool.
            var newVal = FilterComponent.CompileString(this.ParsedRelObj);
            this.TrySetObjects(new object[] { newVal });
        }

        #region Component Designer generated code
        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkValue = new System.Windows.Forms.CheckBox();
            this.pnlCtrls.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkValue
            // 
            this.pnlCtrls.Controls.Add(this.chkValue);
            this.chkValue.AutoSize = true;
            this.chkValue.Location = new System.Drawing.Point(100, 4);
            this.chkValue.Name = "chkValue";
            this.chkValue.Size = new System.Drawing.Size(15, 14);
            this.chkValue.TabIndex = 0;
            this.chkValue.UseVisualStyleBackColor = true;
            // 
            // FilterElementCheckBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FilterElementCheckBox";
            this.pnlCtrls.ResumeLayout(false);
            this.pnlCtrls.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
