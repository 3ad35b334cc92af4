/*
 * Holds the state shared by a row editing form: the parent form and grid, a name-keyed table of
 * edit controls plus their collection, the value collection and the current edit mode. Setting the
 * edit state retitles the parent form, setting the alias looks up the table name in XML table
 * descriptions, and Dispose drops every reference.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using Interfaces;
using System.Collections.ObjectModel;
using Common.MyXML;
using static Interfaces.CommonEnums;

namespace Common
{
	public class RowEditorCommonInfo : IDisposable
	{
		#region Переменные класса

		private Form _ParentForm;

		public RowEditor RowEditor;

		private EditNature _CurrentEditNature;
		public string CurrentSessionID;

		public MyDataGrid ParentGrid;

		public Hashtable MyControls;

		public Collection<RowEdit> ControlCollect;

		public MyValCollection MyVals;

		private RowEditorState sysEditState;

		#endregion Переменные класса

		#region Конструкторы и закрывашки

		public RowEditorCommonInfo()
		{
		}

		public Form ParentForm
		{
			get { return _ParentForm; }
			set { _ParentForm = value; }
		}

		public EditNature CurrentEditNature
		{
			get { return this._CurrentEditNature; }
			set { _CurrentEditNature = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RowEditorState EditState
		{
			get { return this.sysEditState; }
			set
			{
				this.sysEditState = value;

				// The title changes only when the form exists and the setter runs on the form's
				// own thread; otherwise only the state is stored.
				if ((this.ParentForm != null) && !this.ParentForm.InvokeRequired)
				{
					// States other than Insert and View leave the title as it was.
					switch (this.sysEditState)
					{
						case RowEditorState.Insert:
							this.ParentForm.Text = RowEditorCommonInfo.sStateUpdate;
							break;
						case RowEditorState.View:
							this.ParentForm.Text = RowEditorCommonInfo.sStateView;
							break;
					}
				}
			}
		}

		private static string sStateUpdate = "";
		private static string sStateInsert = "";
		private static string sStateView = " Просмотр";

		#region Не очень работающее

		private string _EditAliase;
		public string EditTable;

		public string EditAliase
		{
			get { return this._EditAliase; }
			set
			{
				XMLTableParser XML = null;

				// The grid's own XML description is searched first; without a grid the parser's
				// default instance is used.
				if (ParentGrid != null)
				{
					XML = XMLTableParser.GetInstance(ParentGrid.XMLName);
				}
				else
				{
					XML = XMLTableParser.GetInstance();
				}

				this.EditTable = XML.GetTableName(value);

				// If that description does not know the alias, the first XML description that
				// lists it is tried; if none lists it, EditTable stays null while the alias is
				// still stored.
				if (this.EditTable == null)
				{
					string[] XMLID = XMLTableParser.GetXMLNamesWithAliase(value);

					if (XMLID.Length != 0)
					{
						XML = XMLTableParser.GetInstance(XMLID[0]);
						this.EditTable = XML.GetTableName(value);
					}
				}

				this._EditAliase = value;
			}
		}

		#endregion Не очень работающее

		#region Работа с контролами из формы в методах

		public RowEdit GetControlRow(string controlName)
		{
			// Null, empty or whitespace names are rejected, while an unknown name yields null
			// instead of an exception.
			if (string.IsNullOrWhiteSpace(controlName))
			{
				throw new ArgumentNullException("controlName");
			}

			if (this.MyControls.ContainsKey(controlName))
			{
				return this.MyControls[controlName] as RowEdit;
			}

			return null;
		}

		public object GetControlValue(string controlName)
		{
			if (string.IsNullOrWhiteSpace(controlName))
			{
				throw new ArgumentNullException("controlName");
			}

			if (this.MyControls.ContainsKey(controlName))
			{
				RowEdit rowEdit = this.MyControls[controlName] as RowEdit;

				// An entry that is not a RowEdit also yields null.
				if (rowEdit != null)
				{
					return rowEdit.GetValue();
				}
			}

			return null;
		}

		#endregion Работа с контролами из формы в методах

		#region IDisposable Memebers

		public void Dispose()
		{
			// вызываем закрывашку класса
			this.Dispose(true);

			// говорим сборщику, чтобы объект больше не был в очереди на закрывание
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			// This object stops holding the form, grid and controls, and both collections are
			// emptied before they are released.
			this.ParentForm = null;
			this.ParentGrid = null;
			this.MyVals = null;
			this.RowEditor = null;

			if (this.MyControls != null)
			{
				this.MyControls.Clear();
				this.MyControls = null;
			}

			if (this.ControlCollect != null)
			{
				this.ControlCollect.Clear();
				this.ControlCollect = null;
			}
		}

		#endregion IDisposable Members

		#endregion Конструкторы и закрывашки
	}
}
