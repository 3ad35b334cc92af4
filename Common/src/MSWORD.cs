/*
 * Drives one Word application and one document through late-bound COM calls made with
 * Type.InvokeMember, so that code can fill report documents. A constructor starts Word and then
 * adds a blank document, adds one based on a template, or opens a file. It then collapses the
 * selection to position 0 and writes author and generator properties into the document. Most
 * editing methods share the cached Selection: a search (DefaultFind, Find or the character scan in
 * GetTextAfter) moves it onto a marker text, and the next call inserts text, formats it, or
 * anchors a table or picture there, so the order of calls decides where content lands. Table
 * helpers look tables up by their 1-based index and leave the last table touched in oTable, which
 * InsertTable and InsertDatatoTable fill right after CreateTable. Done shows, saves or closes the
 * document according to the flags given at construction, and Dispose releases the cached COM
 * objects.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;

using Sets;

namespace Common
{
	/// <summary>
	/// Each instance starts its own Word application in its constructors and keeps every Word
	/// object as an untyped object reference, so every member access is a reflection call by name;
	/// IDisposable lets a using block release those references once filling is finished.
	/// </summary>
	public class MSWORD : IDisposable
	{
		/// <summary>
		/// The Word application object this instance created; every other cached object is obtained
		/// from it.
		/// </summary>
		private object oWord = null;
		/// <summary>
		/// Documents collection of the application, used only to add or open the single document
		/// this object edits.
		/// </summary>
		private object oDocuments = null;
		/// <summary>
		/// The one document that the table, picture, save and close calls act on.
		/// </summary>
		private object oDocument = null;
		/// <summary>
		/// Cached application Selection; most edit methods read or move it, and GoTo and
		/// GetFileText fetch it again from the application before use.
		/// </summary>
		private object oSelection = null;
		private object oFind = null;
		/// <summary>
		/// Set by CreateTable and by every method that looks a table up by index; InsertTable and
		/// InsertDatatoTable rely on CreateTable leaving the new table here.
		/// </summary>
		private object oTables = null;
		private object oTable = null;
		/// <summary>
		/// Font of the selection from the latest font-changing call; each such call replaces it, so
		/// Dispose releases only the last one stored.
		/// </summary>
		private object oFont = null;
		/// <summary>
		/// ParagraphFormat from the latest alignment call, replaced on each call.
		/// </summary>
		private object oFormat = null;
        /// <summary>
        /// Read by Done: true makes Done show Word, false makes Done close the document after any
        /// save.
        /// </summary>
        private bool _DoShow = true;
        /// <summary>
        /// Target path for Done; null or empty means Done does not save.
        /// </summary>
        private string _SaveToFile = string.Empty;
		/// <summary>
		/// Culture handed to InvokeMember for argument conversion in Open and in the Saved calls;
		/// both initialisation paths set it to en-US.
		/// </summary>
		private CultureInfo ci;
		/// <summary>
		/// Scan position of GetTextAfter: the start of its last match, or -1 before any scan;
		/// NullSelect resets it.
		/// </summary>
		private int seli = -1;

		/// <summary>
		/// ShowWindow command Done uses to maximise the Word window.
		/// </summary>
		private const int SW_SHOWMAXIMIZED = 3;

		/// <summary>
		/// Win32 calls Done uses to bring the Word window to the front.
		/// </summary>
		[DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("User32.dll", EntryPoint = "ShowWindow")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("ole32.dll", EntryPoint = "CreateBindCtx")]
		public static extern int CreateBindCtx(int reserved, out UCOMIBindCtx bctx);

		#region WORD INPNNITIALIZATION
		/// <summary>
		/// Starts Word with a new blank document that Done will show, and passes a null window
		/// caption.
		/// </summary>
		public MSWORD()
		{
			WORDNewDoc(true, null);
		}
		/// <summary>
		/// Same as the parameterless constructor, except that DoShow decides whether Done shows
		/// Word or closes the document.
		/// </summary>
		public MSWORD(bool DoShow)
		{
			WORDNewDoc(DoShow, null);
		}
        /// <summary>
        /// Инициализация документа из файла, метод проверяет расширение файла, если путь к файу не указн то создается новый документ с именем из параметра
        /// </summary>
        /// <param name="wrName">Имя файла шаблона или его полный путь. Если содержит точку или слэш сслыка на фаал если нет новый документ с именем из этого параметра</param>
        public MSWORD(string wrName)
		{
            // Whole-string check: "Report" becomes the caption of a new blank document, while
            // "report.docx" or "C:\forms\act" is treated as a file and goes to WORDInitialization;
            // a null wrName throws NullReferenceException before Word is started.
            if (wrName.Contains(".") || wrName.Contains(@"\"))
                WORDInitialization(wrName, true, null, null);
            else
                WORDNewDoc(true, wrName);
        }
		/// <summary>
		/// Adds or opens wrName, with Word shown by Done, and uses DocName as the Word window
		/// caption.
		/// </summary>
		public MSWORD(string wrName, string DocName)
		{
			WORDInitialization(wrName, true, null, DocName); 
		}
		/// <summary>
		/// Конструктор вызыывающий метод WORDInitialization
		/// </summary>
		/// <param name="wrName">Имя файла шаблона или его полный путь</param>
		/// <param name="DoShow"> Надо ли показывать документ</param>
		/// <param name="SaveToFile">Если необходимо сохранение то полный путь, если нет то нул </param>
		public MSWORD(string wrName, bool DoShow, string SaveToFile)
		{
			// Passes a null caption; the document is saved to SaveToFile only when Done is called.
			WORDInitialization(wrName, DoShow, SaveToFile, null);
		}
		/// <summary>
		/// Конструктор вызыывающий метод WORDInitialization
		/// </summary>
		/// <param name="wrName">Имя файла шаблона или его полный путь</param>
		/// <param name="DoShow"> Надо ли показывать документ</param>
		/// <param name="SaveToFile">Если необходимо сохранение то полный путь, если нет то нул </param>
		public MSWORD(string wrName, bool DoShow, string SaveToFile,string DocName)
		{
			WORDInitialization(wrName, DoShow, SaveToFile, DocName);
		}


        /// <summary>
        /// Starts a new Word application and loads wrName, storing DoShow and SaveToFile for Done;
        /// unlike WORDNewDoc, COM failures after Word starts reach the caller.
        /// </summary>
        public void WORDInitialization(string wrName, bool DoShow, string SaveToFile, string DocName)
		{
			_DoShow = DoShow;
			_SaveToFile = SaveToFile;

			//Получим тип объекта.
			Type objApp_file_type = Type.GetTypeFromProgID("Word.Application");

			// GetTypeFromProgID returns null when no Word.Application ProgID is registered on the
			// machine; this branch then tells the user.
			if (objApp_file_type == null)
			{
				MessageBox.Show("При попытке создания отчета возникла ошибка.\n\n" +
					   " Убедитесь, что у вас установлен Microsoft Word! \n\n", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Activator.CreateInstance starts a Word application object through COM, separate for
			// every MSWORD instance.
			oWord = Activator.CreateInstance(objApp_file_type);
            try
            {
                // The single argument for Add or Open: the template or file name.
                object[] paramslop = new object[] { wrName };
                ci = new CultureInfo("en-US");
                // Documents collection of this application; the document is created only through
                // it.
                oDocuments = oWord.GetType().InvokeMember(
                                "Documents",
                                BindingFlags.GetProperty,
                                null,
                                oWord,
                                null);

                // Substring test on the whole name: "act.dot" and "act.dotx" go to Documents.Add,
                // which creates a new document based on that template, while "act.docx" goes to
                // Documents.Open; ".dot" anywhere in the path, folder names included, also selects
                // Add.
                if (wrName.Contains(".dot") || wrName.Contains(".dotx"))
                {
                    oDocument = oDocuments.GetType().InvokeMember(
                                    "Add",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    oDocuments,
                                    paramslop);
                }
                else
                {
                    // Open receives only the file name; ci governs argument conversion.
                    oDocument = oDocuments.GetType().InvokeMember(
                                    "Open",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    oDocuments,
                                    paramslop,
                                    ci);
                }

                // The Selection belongs to the application, not to the document, and follows
                // whichever document is active; it is cached for the edit methods.
                oSelection = oWord.GetType().InvokeMember(
                        "Selection",
                        BindingFlags.GetProperty,
                        null,
                        oWord,
                        null);
                // Sets the application Caption to DocName, which may be null.
                oWord.GetType().InvokeMember(
                    "Caption",
                    BindingFlags.SetProperty,
                    null,
                    oWord,
                    new object[] { DocName }
                );

                // Start and end 0 collapse the selection at the very start of the document, so
                // later searches and inserts begin at the top.
                paramslop = new object[]
                                {
                                    0,
                                    0
                                };
                oSelection.GetType().InvokeMember(
                    "SetRange",
                    BindingFlags.InvokeMethod,
                    null,
                    oSelection,
                    paramslop);

                // Runs last, once the document exists; Sign swallows its own errors, so they do
                // not stop initialisation.
                Sign(oDocument);
            }
            catch (Exception) { throw; }
		}

        /// <summary>
        /// Starts Word with a new blank document. Every exception after Word starts is caught and
        /// dropped, so a failed step leaves the fields assigned after it null.
        /// </summary>
        public void WORDNewDoc(bool DoShow, string DocName)
		{
			// Only DoShow is stored; _SaveToFile keeps its value, which is empty for the
			// constructors that come here, so Done skips saving.
			_DoShow = DoShow;

			//Получим тип объекта.
			Type objApp_file_type = Type.GetTypeFromProgID("Word.Application");

			if (objApp_file_type == null)
			{
				MessageBox.Show("При попытке создания отчета возникла ошибка.\n\n" +
					   " Убедитесь, что у вас установлен Microsoft Word! \n\n", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			oWord = Activator.CreateInstance(objApp_file_type);
            try
            {
                ci = new CultureInfo("en-US");
                oDocuments = oWord.GetType().InvokeMember(
                    "Documents",
                    BindingFlags.GetProperty,
                    null,
                    oWord,
                    null);
                // With no arguments, Documents.Add bases the new document on Word's default
                // template.
                oDocument = oDocuments.GetType().InvokeMember(
                    "Add",
                    BindingFlags.InvokeMethod,
                    null,
                    oDocuments,
                    null);

                oSelection = oWord.GetType().InvokeMember(
                        "Selection",
                        BindingFlags.GetProperty,
                        null,
                        oWord,
                        null);
                oWord.GetType().InvokeMember(
                    "Caption",
                    BindingFlags.SetProperty,
                    null,
                    oWord,
                    new object[] { DocName }
                );

                // Collapses the selection to position 0, as WORDInitialization does.
                object[]  paramslop = new object[]
								{
								0,
								0
								};
                oSelection.GetType().InvokeMember(
                    "SetRange",
                    BindingFlags.InvokeMethod,
                    null,
                    oSelection,
                    paramslop);

                Sign(oDocument);
            }
            catch (Exception e) { }
		}

		/// <summary>
		/// Имя программы и версия записываются в виде свойств документа Word, которые можно вывести из него, а так же в сам выгруженный файл
		/// </summary>
		/// <param name="document"></param>
		private static void Sign(object document)
		{
			// A null document is rejected before Word is touched.
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			// GetEntryAssembly returns null when managed code is entered from an unmanaged host,
			// so the executing assembly is the fallback.
			AssemblyName assemblyName = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
			string signstring = string.Format("{0}, version={1}", assemblyName.Name, assemblyName.Version.ToString());

			try
			{
				const string AuthorKey = "Author";

				// Writes the signature into the built-in Author property through Item; on any
				// failure Author keeps its previous value and the error is ignored.
				object BuiltInDocumentProperties = document.GetType().InvokeMember("BuiltInDocumentProperties", BindingFlags.GetProperty, null, document, null);
				BuiltInDocumentProperties.GetType().InvokeMember("Item", BindingFlags.SetProperty, null, BuiltInDocumentProperties, new object[] { AuthorKey, signstring });
			}
			catch (Exception e) { }

			// A separate try keeps the custom property apart from the Author write, so either can
			// succeed when the other fails.
			try
			{
				const string GenKey = "X-Generator";

                // Arguments for CustomDocumentProperties.Add in order: name, LinkToContent false,
                // the type, and the value.
                object[]  addParams = new object[] { GenKey, false, 4 /* msoPropertyTypeString */, signstring };
				object CustomDocumentProperties = document.GetType().InvokeMember("CustomDocumentProperties", BindingFlags.GetProperty, null, document, null);
				try
				{
					CustomDocumentProperties.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, CustomDocumentProperties, addParams);
				}
				catch (TargetInvocationException tie)
				{
					// InvokeMember wraps errors raised inside the COM call in
					// TargetInvocationException, so the HRESULT is read from the inner
					// COMException.
					COMException ce = tie.InnerException as COMException;
					// Only this one HRESULT leads to the fallback that sets the value through
					// Item; any other failure of Add leaves the property unset and raises no
					// error.
					if (ce != null && ce.ErrorCode == unchecked((int)0x80004005))
					{
						CustomDocumentProperties.GetType().InvokeMember("Item", BindingFlags.SetProperty, null, CustomDocumentProperties, new object[] { GenKey, signstring });
					}
				}
			}
			catch (Exception e) { }
		}
		#endregion

		#region WORD END
		/// <summary>
		/// Marks the document saved, releases each cached COM object, and releases the application
		/// last; Word is never told to quit, so a window shown by Done stays open for the user.
		/// </summary>
		public void Dispose()
		{
			#region WORD END
			// Runs first, while oDocument is still live; with Saved set, Word does not treat the
			// document as having unsaved changes when the user later closes it.
			NoSaveNeeded();
			if (oDocument != null) Marshal.ReleaseComObject(oDocument);
			if (oDocuments != null) Marshal.ReleaseComObject(oDocuments);
			if (oSelection != null) Marshal.ReleaseComObject(oSelection);
			if (oFind != null) Marshal.ReleaseComObject(oFind);
			if (oTables != null) Marshal.ReleaseComObject(oTables);
			if (oTable != null) Marshal.ReleaseComObject(oTable);
			if (oFont != null) Marshal.ReleaseComObject(oFont);
			if (oFormat != null) Marshal.ReleaseComObject(oFormat);
			// The application reference is released last, after every object obtained from it.
			if (oWord != null) Marshal.ReleaseComObject(oWord);
			// GetTotalMemory(true) forces a full collection before returning, so runtime callable
			// wrappers no longer referenced can be finalised.
			System.GC.GetTotalMemory(true);
			#endregion WORD END
		}
		/// <summary>
		/// Метод применить при заврешении заполнения документа и последующей отправке.Метод вызывает вывод параметров
		/// </summary>
		public void Done()
		{
			// Fixed order: show, then save to _SaveToFile if set, then close if hidden; the save
			// comes first because CloseIt closes the document and releases the application.
			if (_DoShow)
			{
                object[] paramslop = new object[] { "true" };
                oWord.GetType().InvokeMember(
					"Visible",
					BindingFlags.SetProperty,
					null,
					oWord,
					paramslop);

				#region Get WINPROCESS BaseAddress 
				// Looks for a running winword process to maximise and bring to the front; any
				// error during this lookup is swallowed, and Word stays visible whether or not its
				// window is activated.
				try
				{
					Process[] processes = Process.GetProcessesByName("winword");
					if (processes != null && processes.Length != 0)
					{
						for(int i =0; i<processes.Length; i ++)
						{
							if(processes[i].MainModule.BaseAddress== (IntPtr)oDocument)
							{
							IntPtr window = processes[0].MainWindowHandle;

							// and finally let's bring the window to front
							ShowWindow(window, SW_SHOWMAXIMIZED);
							SetForegroundWindow(window);
							}
						}
					}
				}
				catch { }

				#endregion Get WINPROCESS BaseAddress 
			}
			// Example: with SaveToFile "out.docx" and DoShow false, Done saves out.docx and then
			// closes the document; with DoShow true it shows Word, saves, and leaves the document
			// open.
			if (!string.IsNullOrEmpty(_SaveToFile))
			{
				SaveIt(_SaveToFile);
			}
			if (!_DoShow)
			{
				CloseIt();
			}
		}
		/// <summary>
		/// Метод применить при закрытии приложения, вы выгрузке не нужного документа
		/// </summary>
		public void Hide()
		{
            // Only hides the application window; the document stays open and no object is
            // released.
            object[] paramslop = new object[] { "false" };
            oWord.GetType().InvokeMember(
				"Visible",
				BindingFlags.SetProperty,
				null,
				oWord,
				paramslop);
		}
		/// <summary>
		/// Sets the document's Saved flag to true when it is false, so a later close does not ask
		/// about unsaved changes; every error, including one from a null oDocument, is swallowed.
		/// </summary>
		private void NoSaveNeeded()
		{
            try
            {
                if (!Convert.ToBoolean(oDocument.GetType().InvokeMember(
                        "Saved",
                        BindingFlags.GetProperty,
                        null,
                        oDocument,
                        null,
                        ci
                    )))
                {
                    object[] paramslop = new object[]
                                                {
                                                    true
                                                };
                    oDocument.GetType().InvokeMember(
                        "Saved",
                        BindingFlags.SetProperty,
                        null,
                        oDocument,
                        paramslop,
                        ci);
                }
            }
            catch (Exception e) { }
		}
		/// <summary>
		/// Сохранение файла, передается путь сохранения файла, метод перезаписывает файл если существует такой же! - и есть необходимые права
		/// </summary>
		/// <param name="FileName"> Полный путь файла итогового документа</param>
		public void SaveIt(string FileName)
		{
            // SaveAs gets only the file name and leaves its other options at Word's defaults;
            // errors propagate to the caller, and Done has no handler around this call.
            try {
                object[] paramslop = new object[] { FileName };
                oDocument.GetType().InvokeMember(
                    "SaveAs",
                    BindingFlags.InvokeMethod,
                    null,
                    oDocument,
                    paramslop);
            }
            catch (Exception) { throw; }
		}
		/// <summary>
		/// Закрытие документа соответсвенно вызывается при отсутствии режима отображения файла
		/// </summary>
		public void CloseIt()
		{
            // Marking the document saved first lets Close run without a save prompt.
            NoSaveNeeded();
            try
            {
                object[] paramslop = new object[] { "false" };
                // Close is called without arguments; paramslop built above is used by the Visible
                // call that follows.
                oDocument.GetType().InvokeMember(
                    "Close",
                    BindingFlags.InvokeMethod,
                    null,
                    oDocument,
                    null);
                // Word is hidden after the document closes; the application object is released
                // here and cleared, so Dispose does not release it again.
                oWord.GetType().InvokeMember(
                    "Visible",
                    BindingFlags.SetProperty,
                    null,
                    oWord,
                    paramslop);
                Marshal.ReleaseComObject(oWord);
                oWord = null;
                System.GC.GetTotalMemory(true);
            }
            catch (Exception e) { }
		}
		#endregion

		#region Мои новые функции

		/// <summary>
		/// Метод осуществляет вставку записей в документе word 
		/// </summary>
		/// <param name="findtext"> Текст района документа с которого необходимо вставить запись</param>
		/// <param name="replacetext"> Текст вставки</param>
		public void Ins(string findtext, string replacetext)
		{
            // Calls ReplaceText and discards its result; any exception is shown in a message box
            // owned by GlobSet.CMFC.TheForm and does not reach the caller.
            try
            {
                bool temp = ReplaceText(findtext, replacetext);

            }
            catch (Exception exp)
            {
                MessageBox.Show(GlobSet.CMFC.TheForm, exp.Message);

            }


		}
		/// <summary>
		/// Метод, который вызывается методом вставки текста Ins
		/// </summary>
		/// <param name="a_TextToReplace"></param>
		/// <param name="a_Replacement"></param>
		/// <returns></returns>
		public bool ReplaceText(string a_TextToReplace, string a_Replacement)
		{
			// Word ends paragraphs with \r, so each \n in the inserted text becomes a paragraph
			// break.
			string replacementMod = a_Replacement.Replace('\n', '\r');
			// Word's Find.Execute refuses replacement text longer than 255 characters, so longer
			// text is written in pieces: the first 230 characters plus the 23-character marker
			// (253 in all) replace the search text, then the rest replaces the marker, and this
			// repeats while the rest is still too long. Example: 600 characters take three Execute
			// calls carrying 230, 230 and 140 characters.
			if (replacementMod.Length > 255)
			{
				string st = replacementMod.Substring(0, 230) + "{{{continue_continue}}}";
				if (ReplaceText(a_TextToReplace, st))
				{
					// The rest goes wherever the next search finds the marker, so the marker text
					// must not otherwise appear in the document.
					return ReplaceText("{{{continue_continue}}}", replacementMod.Substring(230));
				}
				else
				{
					return false;
				}
			}
            object textToReplace = a_TextToReplace;
            object replacementText = replacementMod;
            // Uses the Find object of the cached Selection, so the search starts from the
            // selection's current position.
            object findExec = oSelection.GetType().InvokeMember(
                "Find",
                BindingFlags.GetProperty,
                null,
                oSelection,
                null);
            // Positional arguments of Find.Execute: search text, MatchCase true, MatchWholeWord
            // true, no wildcards, sounds-like or word forms, Forward true, then the wrap value,
            // Format false, the replacement text and the replace value.
            object[] foundparam = new object[] {
                                textToReplace,
                                true,
                                true,
                                false,
                                false,
                                false,
                                true,
                                1,
                                false,
                               replacementText,
                                1
                            };
            findExec.GetType().InvokeMember("Execute", BindingFlags.InvokeMethod, null, findExec, foundparam);
            // The Find object is released at once and is not kept in oFind.
            Marshal.ReleaseComObject(findExec);
			// Returns true once Execute has run, whether or not the text was found; failures come
			// out as exceptions.
			return true;
		}

		/// <summary>
		/// Метод вставки текста
		/// </summary>
		/// <param name="text">Текст вставки</param>
		public void InsAfter(string text)
		{
			// Plain insertion after the selection, with no overwrite and no font change.
			InsAfter(text, false, false, false);
		}
		/// <summary>
		/// Метод вставки текста
		/// </summary>
		/// <param name="text">Текст вставки</param>
		/// <param name="Rewrite"> Будет ли удалён текст в найденном выбранном фрагенте или же произойдёт сдвиг</param>
		public void InsAfter(string text, bool Rewrite)
		{
			InsAfter(text, Rewrite, false, false);
		}

		/// <summary>
		/// Метод вставки текста
		/// </summary>
		/// <param name="text">Текст вставки</param>
		/// <param name="Rewrite"> Будет ли удалён текст в найденном выбранном фрагенте или же произойдёт сдвиг</param>
		/// <param name="UndLine"> Подчёркнутый текст при true</param>
		/// <param name="Italic"> Курсив при true</param>
		public void InsAfter(string text, bool Rewrite, bool UndLine, bool Italic)
		{
			try
			{
				// Start and end of the range to overwrite; they are filled and used only when
				// Rewrite is true.
				object[] rw = new object[2];

				// Selects as many existing characters as the new text has, from the selection
				// start. Example: selection start 100 and text "abc" select 100 to 103; with empty
				// text the selection collapses at 100.
				if (Rewrite)
				{
					#region Expand range if necessary
					
					object selRang = oSelection.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, oSelection, null);
                    int startpnt = (int)selRang.GetType().InvokeMember("Start", BindingFlags.GetProperty, null, selRang, null);
					rw[0] = startpnt;
					if (text.Length > 0) rw[1] = startpnt + text.Length; else rw[1] = startpnt;
                    oSelection.GetType().InvokeMember("SetRange", BindingFlags.InvokeMethod, null, oSelection, rw);
					if(selRang!=null)Marshal.ReleaseComObject(selRang);
					#endregion Expand range if necessary
				}

				// Both attributes are written when either one is requested, so asking for italic
				// alone also turns underline off; the font object goes to oFont and the next font
				// call replaces it.
				if (UndLine || Italic)
				{
					#region Installation of attributes
					oFont = oSelection.GetType().InvokeMember("Font", BindingFlags.GetProperty, null, oSelection, null);
					oFont.GetType().InvokeMember("Underline", BindingFlags.SetProperty, null, oFont, new object[] { UndLine });
					oFont.GetType().InvokeMember("Italic", BindingFlags.SetProperty, null, oFont, new object[] { Italic });
					#endregion Installation of attributes
				}

                object[]  param = new object[] { text };
                // InsertAfter puts the text after the selection and extends the selection over it.
                oSelection.GetType().InvokeMember("InsertAfter", BindingFlags.InvokeMethod, null, oSelection, param);

                // Reselects the original characters and deletes them, so the new text takes their
                // place. Trace: "xxxyyy" with the cursor at 0 and text "abc" becomes "xxxabcyyy"
                // after the insert and "abcyyy" after the delete.
                if (Rewrite && text.Length > 0)
                {
                    //Expand range if necessary
                    oSelection.GetType().InvokeMember("SetRange", BindingFlags.InvokeMethod, null, oSelection, rw);
                    oSelection.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null, oSelection, null);

                }
            }
			catch (Exception exp)
			{
				// Errors are shown in a message box and the method returns normally.
				MessageBox.Show(GlobSet.CMFC.TheForm, "Ошибка!" + exp.Message);
			}
		}
		/// <summary>
		/// Переход к определённому фрагменту в тексте документа
		/// </summary>
		/// <param name="ParagraphNom">Номер абзаца(начиная с 1)</param>
		/// <param name="WordNom">Номер слова в абзаце</param>
		/// <param name="LitNom">Номер литеры в слове</param>
		public void GoTo(int ParagraphNom, int WordNom, int LitNom)
		{
			try
			{
				object[] addrang;
				// Selecting the whole document first makes the selection and selRang cover all of
				// its content; with all three arguments 0 the cursor ends at the document start.
				oDocument.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, oDocument, null);
                // The selection is fetched again after Select and replaces the cached oSelection.
                oSelection = oWord.GetType().InvokeMember("Selection", BindingFlags.GetProperty, null, oWord, null);
                object selRang = oSelection.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, oSelection, null);

				#region Setting cursor position

				// Paragraph numbers start at 1; a number above the paragraph count throws, ends in
				// the message box below, and leaves the whole document selected.
				if (ParagraphNom != 0)
				{
					object Paragraphs = oDocument.GetType().InvokeMember("Paragraphs", BindingFlags.GetProperty, null, oDocument, new object[] { });
					int countPar = (int)Paragraphs.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, Paragraphs, null);
					if (ParagraphNom <= countPar)
					{
                        object Paragraph = Paragraphs.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Paragraphs, new object[] { ParagraphNom });
                        selRang = Paragraph.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, Paragraph, null);
					}
					else
						throw new Exception("Неверное число параграфов");

				}

				// Words are counted on oSelection, which at this point still covers the whole
				// document, so WordNom counts from the document start; a found word replaces any
				// paragraph range as the base position.
				if (WordNom != 0)
				{
                    object wordcount = oSelection.GetType().InvokeMember("Words", BindingFlags.GetProperty, null, oSelection, null);
                    int count = (int)wordcount.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, wordcount, null);
                    if (WordNom <= count)
					{
                        object Word = wordcount.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, wordcount, new object[] { WordNom });
                        Word.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, Word, null);
                        oSelection = oWord.GetType().InvokeMember("Selection", BindingFlags.GetProperty, null, oWord, null);
                        selRang = oSelection.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, oSelection, null);
					}
					else
						throw new Exception("Неверное число слов");
				}

                // The cursor collapses at the base start plus LitNom. Example: a base range
                // starting at 40 with LitNom 5 leaves an empty selection at 45.
                addrang = new object[2];
                int piont = (int)selRang.GetType().InvokeMember("Start", BindingFlags.GetProperty, null, selRang, null);
				addrang[0] = piont + LitNom;
				addrang[1] = piont + LitNom;

                oSelection.GetType().InvokeMember("SetRange", BindingFlags.InvokeMethod, null, oSelection, addrang);
                if (selRang != null) Marshal.ReleaseComObject(selRang);
                #endregion Setting cursor position

            }
			catch (Exception exp)
			{
				MessageBox.Show(GlobSet.CMFC.TheForm, "Ошибка!" + exp.Message);
			}


		}
		/// <summary>
		/// Метод определяет позицию курсора
		/// </summary>
		/// <param name="Start">Левый отступ</param>
		/// <param name="End">Правый отступ</param>
		public void GetRange(ref int Start, ref int End)
		{
			try
			{
                // On failure a message box is shown, and Start and End keep the values the caller
                // passed in.
                object selRang = oSelection.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, oSelection, null);
                Start = (int)selRang.GetType().InvokeMember("Start", BindingFlags.GetProperty, null, selRang, null);
                End = (int)selRang.GetType().InvokeMember("End", BindingFlags.GetProperty, null, selRang, null);
                if (selRang != null) Marshal.ReleaseComObject(selRang);
			}
			catch (Exception exp)
			{
				MessageBox.Show(GlobSet.CMFC.TheForm, "Ошибка!" + exp.Message);
			}


		}
		/// <summary>
		/// Найти нужный текст в документе и вернуть эту позицию, при помощи метода DefaultFind
		/// </summary>
		/// <param name="text">Нужный текст</param>
		/// <returns>Возвращает конец участка найденного в word</returns>
		public int GetTextEnding(string text)
		{
			// Returns the End of the selection as it stands after the search, which is the end of
			// the found text when the search succeeds.
			DefaultFind(text);
			int start = 0, end = 0;
			GetRange(ref start, ref end);
			return end;
		}
		/// <summary>
		/// Поиск текста
		/// </summary>
		/// <param name="findtext">Текст поиска</param>
		public void DefaultFind(string findtext)
		{
			// Same match options as ReplaceText (case-sensitive, whole word, forward), without
			// replacing.
			Find(findtext, true, true, false, false, false, true);
		}
		/// <summary>
		/// Поиск текста
		/// </summary>
		/// <param name="findtext">Текст поиска</param>
		/// <param name="matchcase">Различение регистра</param>
		/// <param name="matchwhole"></param>
		/// <param name="matchwildcard"></param>
		/// <param name="matchsoundlike"></param>
		/// <param name="matchwordforms"></param>
		/// <param name="forward">От начала списка к концу</param>
		/// <returns>Возвращает найденный в word текст или же если не было найдено null</returns>
		public string Find(string findtext,
			bool matchcase,
			bool matchwhole,
			bool matchwildcard,
			bool matchsoundlike,
			bool matchwordforms,
			bool forward)
		{
			try
			{
                object[] paramslop;
                // The Find object comes from the cached Selection, so the search starts at the
                // current selection and a hit moves the selection onto the found text.
                object findExec = oSelection.GetType().InvokeMember("Find", BindingFlags.GetProperty, null, oSelection, null);
                paramslop = new object[]
                {
					findtext,
					matchcase,
					matchwhole,
					matchwildcard,
					matchsoundlike,
					matchwordforms,
					forward,
					1, false
                };

                findExec.GetType().InvokeMember("Execute", BindingFlags.InvokeMethod, null, findExec, paramslop);
				//Здесь возвращаем выделенный текст
				return (string)oSelection.GetType().InvokeMember("Text", BindingFlags.GetProperty, null, oSelection, null);
			}
			catch (Exception e)
			{
				// Null comes back only when a call throws; a search that finds nothing still
				// returns the text of the current selection.
				return null;
			}

		}
        /// <summary>
        /// Установка текущей позиции курсора в 0, метод загрузки документа набранного ПОСЛЕ вызова текста в документе обновляет положение курсора в 0 дабы не было сбоев в тексте
        /// </summary>
		public void NullSelect()
		{
            // Collapses the selection at position 0 and resets seli to -1, so the next
            // GetTextAfter scans from the document start again.
            object[] addrang = new object[2];
			addrang[0] = 0;
			addrang[1] = 0;
            oSelection.GetType().InvokeMember("SetRange", BindingFlags.InvokeMethod, null, oSelection, addrang);
			seli = -1;
		}
		/// <summary>
		/// Метод осуществляет вставку записей в документе word
		/// </summary>
		/// <param name="findtext"> Текст района документа с которого необходимо вставить запись</param>
		/// <param name="replacetext"> Текст вставки</param>
		public void InsAfter(string findtext, string replacetext)
		{
			string repltxt;
			// Keeps the marker and appends after it: "Total:" with "15" replaces "Total:" by
			// "Total: 15", using the same whole-word, case-sensitive search and 255-character
			// handling as ReplaceText.
			repltxt = findtext + @" " + replacetext;
			Ins(findtext, repltxt);
		}
		/// <summary>
		/// Получить весь текст документа
		/// </summary>
		/// <returns></returns>
		public string GetFileText()
		{
            // Fetches Selection again and selects the whole main story; the selection is left
            // covering the whole document, and the returned text separates paragraphs with \r.
            oSelection = oWord.GetType().InvokeMember("Selection", BindingFlags.GetProperty, null, oWord, null);
            oSelection.GetType().InvokeMember("WholeStory", BindingFlags.InvokeMethod, null, oSelection, null);
            return (string)oSelection.GetType().InvokeMember("Text", BindingFlags.GetProperty, null, oSelection, null);
		}
		#endregion

		#region Функции для работы с нашим объектом Word.Application
		/// <summary>
		/// Установка стиля шрифта, размера и форматирования для выделенного блока текста
		/// </summary>
		/// <param name="Type">Стиль шрифта</param>
		/// <param name="Size">Размер шрифта</param>
		/// <param name="Bold">Жирность</param>
		/// <param name="Italic">Курсивность</param>
		/// <param name="Underline">Подчеркивание</param>
		public void SetFont(string Type, int Size, bool Bold, bool Italic, bool Underline)
		{
            // Acts on whatever the selection covers at the time; no search is done first.
            oFont = oSelection.GetType().InvokeMember("Font", BindingFlags.GetProperty, null, oSelection, null);

            oFont.GetType().InvokeMember("Name", BindingFlags.SetProperty, null, oFont, new object[] { Type });
            oFont.GetType().InvokeMember("Size", BindingFlags.SetProperty, null, oFont, new object[] { Size });
            oFont.GetType().InvokeMember("Bold", BindingFlags.SetProperty, null, oFont, new object[] { Bold });
            oFont.GetType().InvokeMember("Italic", BindingFlags.SetProperty, null, oFont, new object[] { Italic });
            oFont.GetType().InvokeMember("Underline", BindingFlags.SetProperty, null, oFont, new object[] { Underline });
		}
		/// <summary>
		/// Установка стиля шрифта, размера и форматирования для текста
		/// </summary>
		/// <param name="text">Нужный текст</param>
		/// <param name="Type">Стиль шрифта</param>
		/// <param name="Size">Размер шрифта</param>
		/// <param name="Bold">Жирность</param>
		/// <param name="Italic">Курсивность</param>
		/// <param name="Underline">Подчеркивание</param>
		public void SetFontForText(string text, string Type, int Size, bool Bold, bool Italic, bool Underline)
		{

			// When the text is not found, the formatting falls on the selection left from before
			// the search.
			DefaultFind(text);
            oFont = oSelection.GetType().InvokeMember("Font", BindingFlags.GetProperty, null, oSelection, null);
            oFont.GetType().InvokeMember("Name", BindingFlags.SetProperty, null, oFont, new object[] { Type });
            oFont.GetType().InvokeMember("Size", BindingFlags.SetProperty, null, oFont, new object[] { Size });
            oFont.GetType().InvokeMember("Bold", BindingFlags.SetProperty, null, oFont, new object[] { Bold });
            oFont.GetType().InvokeMember("Italic", BindingFlags.SetProperty, null, oFont, new object[] { Italic });
            oFont.GetType().InvokeMember("Underline", BindingFlags.SetProperty, null, oFont, new object[] { Underline });

		}

		/// <summary>
		/// Установка цвета шрифта для текста
		/// </summary>
		/// <param name="text">Нужный текст</param>
		/// <param name="color">Цвет текста</param>
		public void SetFontColorForText(Color color, string text)
		{
			// Takes the color first and the text second, unlike the other ForText methods; the
			// Color value goes to Font.Color as given.
			DefaultFind(text);
            oFont = oSelection.GetType().InvokeMember("Font", BindingFlags.GetProperty, null, oSelection, null);
            oFont.GetType().InvokeMember("Color", BindingFlags.SetProperty, null, oFont, new object[] { color });
		}

		/// <summary>
		/// Установка жирности для текста
		/// </summary>
		/// <param name="text">Нужный текст</param>
		/// <param name="bold">Нужна ли жирность</param>
		public void SetFontBoldForText(string text, bool bold)
		{
			// Only Bold changes; the other font attributes of the found text stay as they were.
			DefaultFind(text);
            oFont = oSelection.GetType().InvokeMember("Font", BindingFlags.GetProperty, null, oSelection, null);
            oFont.GetType().InvokeMember("Bold", BindingFlags.SetProperty, null, oFont, new object[] { bold });
		}

        /// <summary>
        /// Установка жирности для выбранного текста
        /// </summary>
        /// <param name="bold">Нужна ли жирность</param>
        public void SetFontBold(bool bold)
        {
            // Same as SetFontBoldForText, without the search.
            oFont = oSelection.GetType().InvokeMember("Font", BindingFlags.GetProperty, null, oSelection, null);
            oFont.GetType().InvokeMember("Bold", BindingFlags.SetProperty, null, oFont, new object[] { bold });
        }


        /// <summary>
        /// Метод осуществляет вставку записей в документе word
        /// </summary>
        /// <param name="PlaceText"> Текст района документа с которого необходимо вставить запись</param>
        /// <param name="TypedText"> Текст вставки</param>
        public void TypeText(string PlaceText, string TypedText)
        {

            // DefaultFind selects the placeholder, and TypeText types over the selection, which
            // under Word's default typing options replaces the selected text; if the placeholder
            // is missing, the text goes to the selection left from before the search.
            DefaultFind(PlaceText);
            oSelection.GetType().InvokeMember("TypeText", BindingFlags.InvokeMethod, null, oSelection, new object[] { TypedText });
        }

        /// <summary>
        /// Получить текст после метода Find.
        /// Выставляет границы на строку, полученную методом GetTextAfter
        /// </summary>
        /// <param name="findtext">Текст, на который выставляется граница</param>
        /// <param name="NumbValue">Количество прилегающих слов + границы "[]", одно слово естественно не учитывается</param>
        /// <returns>Строку слов, находящихся после строки, получаемой методом Find</returns>
        public string GetTextAfter(string findtext, int NumbValue)
		{
			object[] paramslop;
			int lengthOfSource = findtext.Length;
			bool Finded = false;
			// The end of the document content is the limit of the scan.
			object content = oDocument.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, oDocument, null);
			int docEnd = (int)content.GetType().InvokeMember("End", BindingFlags.GetProperty, null, content, null);
			do
			{
				// Walks the selection one character at a time from the current seli, comparing a
				// window as long as findtext with it. The loop stops with an exception once the
				// window passes the end of the document. seli is kept
				// between calls, so NullSelect must be called to search again from the start of
				// the document.
				seli++;
				if (seli + lengthOfSource > docEnd)
					throw new Exception("Текст не найден: " + findtext);
				paramslop = new object[] { 
					seli,
					seli + lengthOfSource
				};
                oSelection.GetType().InvokeMember("SetRange", BindingFlags.InvokeMethod, null, oSelection, paramslop);
                // A window equal to findtext counts only at the document start or right after a
                // space, paragraph mark or tab, so "total" inside "Subtotal" is skipped; the
                // character after the match is not checked.
                if ((string)oSelection.GetType().InvokeMember("Text", BindingFlags.GetProperty, null, oSelection, null) == findtext) //проверяет равен ли текст find
				{
					// At position 0 there is no preceding character; continue jumps to the loop
					// test, which ends the loop with the match accepted.
					if (seli == 0) { Finded = true; continue; }
					paramslop[1] = seli;
					paramslop[0] = seli - 1;
					oSelection.GetType().InvokeMember("SetRange", BindingFlags.InvokeMethod, null, oSelection, paramslop);
					string nz = (string)oSelection.GetType().InvokeMember("Text", BindingFlags.GetProperty, null, oSelection, null);
                    if
                        (
                            nz.Contains(" ")
                            ||
                            nz.Contains("\r")
                            ||
                            nz.Contains("\t")
                        )
                        Finded = true;
                    else
                        Finded = false;
				}
			} while (!Finded);

            // Selects the NumbValue characters right after the match and returns them. Example: a
            // document starting "Table: XY" with findtext "Table:" matches at 0, and NumbValue 2
            // returns " X" from positions 6 to 8. The selection is left on those characters, and
            // seli stays at the match, so the next call finds the next occurrence.
            paramslop[0] = seli + lengthOfSource;
            paramslop[1] = seli + lengthOfSource + NumbValue;
            oSelection.GetType().InvokeMember("SetRange", BindingFlags.InvokeMethod, null, oSelection, paramslop);
            return (string)oSelection.GetType().InvokeMember("Text", BindingFlags.GetProperty, null, oSelection, null);
		}

        /// <summary>
        /// Задание горизонтального выравнивания текста в параграфе
        /// </summary>
        /// <param name="findtext">Текст параграфа</param>
        /// <param name="Alignment">Выравнивание
        /// 0 - по левому краю
        /// 1 - по центру
        /// 2 - по правому краю
        /// 3 - по ширине
        ///</param>
        public void SetAlignment(string findtext, int Alignment)
		{
			// After the search, Alignment is set on the ParagraphFormat of the selection, so the
			// whole paragraph holding the found text is aligned.
			DefaultFind(findtext);
            oFormat = oSelection.GetType().InvokeMember("ParagraphFormat", BindingFlags.GetProperty, null, oSelection, null);
            // The property is set on oFormat; oSelection only supplies the type the call starts
            // from.
            oSelection.GetType().InvokeMember("Alignment", BindingFlags.SetProperty, null, oFormat, new object[] { Alignment });
		}
		#endregion

		#region Функции для работы с таблицами
		/// <summary>
		/// Создает таблицу начиная с параграфа, содержащего специальный текст findtext
		/// </summary>
		/// <param name="findtext">Текст, с которго начинается создание таблицы</param>
		/// <param name="Rows">Количество строк</param>
		/// <param name="Columns">Количество колонок</param>
		public void CreateTable(string findtext, int Rows, int Columns)
		{
            object[] paramslop = new object[] { 0, 0 };
			// Anchors the table: GetTextAfter selects the two characters after the marker and
			// returns them, TypeText searches for them and types a space over its selection, and
			// the table is then added at the resulting selection.
			string afterString = GetTextAfter(findtext, 2);
            TypeText(afterString, " ");
            // Keeps the Tables collection in oTables.
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            object selRang = oSelection.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, oSelection, null);

            // Tables.Add takes the range, the row count and the column count in that order, so the
            // Columns parameter becomes the row count and Rows the column count. Example:
            // CreateTable(m, 2, 5) builds 5 rows of 2 columns.
            paramslop = new object[] { selRang, Columns, Rows };
			//Добавление таблицы

            oTable = oTables.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oTables, paramslop);


            // Sets the outside and inside border line styles to 1 on the new table, which stays in
            // oTable for the callers that fill it.
            object Border = oTable.GetType().InvokeMember("Borders", BindingFlags.GetProperty, null, oTable, null);

            Border.GetType().InvokeMember("OutsideLineStyle", BindingFlags.SetProperty, null, Border, new object[] { 1 });
            Border.GetType().InvokeMember("InsideLineStyle", BindingFlags.SetProperty, null, Border, new object[] { 1 });
            if (Border != null) Marshal.ReleaseComObject(Border);
		}

		/// <summary>
		/// Добавление строк в таблицу
		/// </summary>
		/// <param name="tableId">Индекс таблицы</param>
		/// <param name="rowCount">Количество добавляемых строк</param>
		public void AddNewRowToTable(int tableId, int rowCount)
		{
            // Word table indexes start at 1 and follow document order.
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);

            object[]  paramslop = new object[] { tableId };
            object oldTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);
            object oldRow = oldTable.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null, oldTable, null);
            paramslop = new object[] { };
			// Both branches call Rows.Add rowCount times; with no argument Add appends each row at
			// the end of the table, and a rowCount of 0 or less adds nothing.
			if (rowCount == 1)
                oldRow.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oldRow, null);
			else
				for (int i = 0; i < rowCount; i++)
                    oldRow.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oldRow, null);   
		}


		/// <summary>
		/// Удаление таблиц
		/// </summary>
		/// <param name="tableId">Индекс таблицы</param>
		public void DeleteTable(int tableId)
		{
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            object[] paramslop = new object[] { tableId };
            object oldTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);
            object oldRow = oldTable.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null, oldTable, null);
            // Calls Delete on the table's Rows collection, removing all of its rows.
            oldRow.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null, oldRow, null); 
		}


		public void InsertTable(string findtext, DataTable data)
		{
			int Columns = data.Columns.Count;
			int Rows = data.Rows.Count;

			// CreateTable gets the column count in its Rows slot and the row count in its Columns
			// slot; after its own reordering, Word gets Rows rows and Columns columns. Example: a
			// DataTable of 3 rows and 2 columns yields a Word table of 3 rows and 2 columns.
			CreateTable(findtext, Columns, Rows);

			#region Перенос данных из Data Table в таблицу Word

			string temp = "";
			for (int i = 1; i <= Rows; i++)
			{
				for (int j = 1; j <= Columns; j++)
				{
					// DBNull values become empty strings; Word cells count from 1, hence i - 1 and
					// j - 1 into the DataTable.
					if (data.Rows[i - 1][j - 1] is DBNull)
						temp = "";
					else
						temp = data.Rows[i - 1][j - 1].ToString();
                    // Cell(i, j) is row i, column j of oTable, the table CreateTable has just
                    // added.
                    object Cell = oTable.GetType().InvokeMember("Cell", BindingFlags.InvokeMethod, null, oTable, new object[] { i, j});
                    object cellRange = oTable.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, Cell, null);
                    // Text is set on cellRange; oWord only supplies the type the call starts from.
                    oWord.GetType().InvokeMember("Text", BindingFlags.SetProperty, null, cellRange, new object[] { temp });
				}
			}

			#endregion
		}

		/// <summary>
		/// Вставка данных в таблицу, начиная с ячейки 1,1 - первая ячейка
		/// Вызывает метод определение количества ячеек
		/// </summary>
		/// <param name="findtext">Текст нужного абзаца</param>
		/// <param name="data">Массив данных</param>
		public void InsertDatatoTable(string findtext, object[,] data)
		{
			int Rows=0;
			int Columns=0 ;


            // Finds the row count by probing data.GetValue(count, 0) until it throws, and the
            // column count the same way along the first row. Example: a 3×4 array gives 3 and 4;
            // an array with no rows also gives 0 columns, because the first column probe throws.
            int count = 0;
            while (true)
            {
                try
                {
                    data.GetValue(count, 0);
                }
                catch
                {
                    Rows = count;
                    break;
                }
                count++;
            }
            count = 0;
            while (true)
            {
                try
                {
                    data.GetValue(0, count);
                }
                catch
                {
                    Columns = count;
                    break;
                }
                count++;
            }
			// Word gets Columns as the row count and Rows as the column count (see CreateTable),
			// and cells are then addressed as Cell(j, i), so array row i fills table column i.
			// Example: a 2×3 array makes a table of 3 rows and 2 columns, and data[0,2] lands in
			// row 3, column 1.
			CreateTable(findtext, Rows, Columns);

			#region Перенос данных из массива в таблицу Worda

			string temp = "";
			for (int i = 1; i <= Rows; i++)
			{
				for (int j = 1; j <= Columns; j++)
				{
					// Null entries become empty strings.
					if (data.GetValue(i - 1, j - 1) == null)
						temp = "";
					else
						temp = data.GetValue(i - 1, j - 1).ToString();
                    object Cell = oTable.GetType().InvokeMember("Cell", BindingFlags.InvokeMethod, null, oTable, new object[] { j, i });
                    object cellRange = oTable.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, Cell, null);
                    oWord.GetType().InvokeMember("Text", BindingFlags.SetProperty, null, cellRange, new object[] { temp });
				}
			}

			#endregion
		}
		/// <summary>
		/// Вставка данных в таблицу
		/// </summary>
		/// <param name="tabInd">Индекс таблицы</param>
		/// <param name="data">Массив данных</param>
		/// <param name="startRow">Номер строки таблицы, начиная с которого вставлять данные</param>
		public void InsertDatatoCells(int tabInd, string[,] data, int startRow)
		{
			int ind = 0;
			int ind2 = 0;

            object[] paramslop;
            paramslop = new object[] { tabInd };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            // Looks the table up by its 1-based index and keeps it in oTable.
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

			#region Перенос данных из массива в таблицу Word

			// Array row i goes to table row startRow + i, and array column j to table column j +
			// 1. Example: startRow 2 puts data[1,3] into Cell(3, 4). The table must already have
			// enough rows and columns, because no rows are added here.
			for (int i = 0; i < data.GetLength(0); i++)
			{
				for (int j = 0; j < data.GetLength(1); j++)
				{
					ind = i + startRow;
					ind2 = j + 1;

                    object Cell = oTable.GetType().InvokeMember("Cell", BindingFlags.InvokeMethod, null, oTable, new object[] { ind, ind2 });
                    object cellRange = Cell.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, Cell, null);
                    cellRange.GetType().InvokeMember("Text", BindingFlags.SetProperty, null, cellRange, new object[] { data[i, j] });

				}
			}

			#endregion
		}

		/// <summary>
		/// Установка цвета фона для ячейки 
		/// http://support.microsoft.com/kb/240766
		/// Color wdColorBlue = 16711680
		/// Color wdColorBrightGreen = 65280
		/// Color wdColorDarkBlue = 8388608
		/// Color wdColorDarkGreen = 32768
		/// Color wdColorRed = 255
		/// Color wdColorYellow = 65535
		/// </summary>
		/// <param name="tabInd">Индекс таблицы</param>
		/// <param name="rowNum">Номер строки</param>
		/// <param name="colNum">Номер столбца</param>
		/// <param name="color">Цвет</param>
		public void SetBackColorCell(int tabInd, int rowNum, int colNum, int color)
		{
            object[] paramslop;
            paramslop = new object[] { tabInd };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            object oCell = oTable.GetType().InvokeMember("Cell", BindingFlags.InvokeMethod, null, oTable, new object[] { rowNum, colNum });
            object oShading = oCell.GetType().InvokeMember("Shading", BindingFlags.GetProperty, null, oCell, null);

            // The int is passed to the cell's Shading.BackgroundPatternColor as given.
            oShading.GetType().InvokeMember("BackgroundPatternColor", BindingFlags.SetProperty, null, oShading, new object[] { color });
		}

		/// <summary>
		/// Same lookup as the int overload; the Color value is passed to BackgroundPatternColor
		/// unchanged.
		/// </summary>
		public void SetBackColorCell(int tabInd, int rowNum, int colNum, Color color)
		{
            object[] paramslop;
            paramslop = new object[] { tabInd };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            object oCell = oTable.GetType().InvokeMember("Cell", BindingFlags.InvokeMethod, null, oTable, new object[] { rowNum, colNum });
            object oShading = oCell.GetType().InvokeMember("Shading", BindingFlags.GetProperty, null, oCell, null);

            oShading.GetType().InvokeMember("BackgroundPatternColor", BindingFlags.SetProperty, null, oShading, new object[] { color });
		}

		/// <summary>
		/// Получение колличества таблиц в документе
		/// </summary>
		/// <returns></returns>
		public int GetTablesCount()
		{
            // Also refreshes oTables.
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            return (int)oTables.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oTables, null);
		}

		/// <summary>
		/// Looks the table up and leaves it in oTable, counts its rows, and releases the Rows
		/// object; TableWidth and TableHeight call this and keep using oTable afterwards.
		/// </summary>
		public int GetTableRowCount(int TableIndex)
		{
            object[] paramslop;
			paramslop = new object[] { TableIndex };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            object Rows =  oTable.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null, oTable, null);
            int count = (int)Rows.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, Rows, null);
            Marshal.ReleaseComObject(Rows);
			return count;
		}

		/// <summary>
		/// Counts the cells in one 1-based row; rows can differ, which is why TableWidth sizes each
		/// row separately. The three intermediate objects are released.
		/// </summary>
		public int GetRowCellCount(int TableIndex, int RowIndex)
		{
            object[] paramslop;
            paramslop = new object[] { TableIndex };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            paramslop = new object[] { RowIndex };
            object Rows = oTable.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null, oTable, null);
            object Row = Rows.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Rows, paramslop);

            object Cells = Row.GetType().InvokeMember("Cells", BindingFlags.GetProperty, null, Row, null);
            int count = (int)Cells.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, Cells, null);

            Marshal.ReleaseComObject(Rows);
            Marshal.ReleaseComObject(Row);
            Marshal.ReleaseComObject(Cells);

			return count;
		}

		/// <summary>
		/// Reaches cell CellIndex of row RowIndex and sets its Width, which Word measures in
		/// points; the intermediate objects are released.
		/// </summary>
		public void TableCellWidth(int TableIndex, int RowIndex, int CellIndex, int width)
		{
            object[] paramslop;
            paramslop = new object[] { TableIndex };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            paramslop = new object[] { RowIndex };
            object Rows = oTable.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null, oTable, null);
            object Row = Rows.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Rows, paramslop);

            paramslop = new object[] { CellIndex };
            object Cells = Row.GetType().InvokeMember("Cells", BindingFlags.GetProperty, null, Row, null);
            object Cell = Cells.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Cells, paramslop);

            paramslop = new object[] { width };
            Cell.GetType().InvokeMember("Width", BindingFlags.SetProperty, null, Cell, paramslop);


            Marshal.ReleaseComObject(Rows);
            Marshal.ReleaseComObject(Row);
            Marshal.ReleaseComObject(Cells);
            Marshal.ReleaseComObject(Cell);
		}

		/// <summary>
		/// Same path as TableCellWidth, setting Height instead.
		/// </summary>
		public void TableCellHeight(int TableIndex, int RowIndex, int CellIndex, int height)
		{
            object[] paramslop;
            paramslop = new object[] { TableIndex };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            paramslop = new object[] { RowIndex };
            object Rows = oTable.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null, oTable, null);
            object Row = Rows.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Rows, paramslop);

            paramslop = new object[] { CellIndex };
            object Cells = Row.GetType().InvokeMember("Cells", BindingFlags.GetProperty, null, Row, null);
            object Cell = Cells.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Cells, paramslop);

            paramslop = new object[] { height };
            Cell.GetType().InvokeMember("Height", BindingFlags.SetProperty, null, Cell, paramslop);


            Marshal.ReleaseComObject(Rows);
            Marshal.ReleaseComObject(Row);
            Marshal.ReleaseComObject(Cells);
            Marshal.ReleaseComObject(Cell);
		}

		/// <summary>
		/// Spreads width evenly over the cells of each row, row by row, with integer division.
		/// Example: width 450 over a row of 4 cells gives 112 each, leaving 2 unassigned, while a
		/// row of 3 cells in the same table gets 150 each.
		/// </summary>
		public void TableWidth(int TableIndex, int width)
		{
            object[] paramslop;
            int rowsCount = 0; //количество строк в таблице
            int CellIndex = 0; //количество колонок в текущей строке
            int avsize = 0; //ширина колонки
            paramslop = new object[] { TableIndex };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            paramslop = new object[] { 1 };
            rowsCount = GetTableRowCount(TableIndex);

            for (int rw = 1; rw <= rowsCount; rw++)
            {
                paramslop = new object[] { rw };
                object Rows = oTable.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null, oTable, null);
                object Row = Rows.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Rows, paramslop);


                CellIndex = GetRowCellCount(TableIndex, rw);
                avsize = width / CellIndex;

                for (int cw = 1; cw <= CellIndex; cw++)
                {
                    paramslop = new object[] { cw };
                    object Cells = Row.GetType().InvokeMember("Cells", BindingFlags.GetProperty, null, Row, null);
                    Cells.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Cells, paramslop);
                    TableCellWidth(TableIndex, rw, cw, avsize);
                }
            }
		}

		/// <summary>
		/// Gives every row the same height, height / rowsCount rounded down, by setting the height
		/// of the row's first cell. Example: 300 over 4 rows gives 75 each.
		/// </summary>
		public void TableHeight(int TableIndex, int height)
		{
            object[] paramslop;
            int rowsCount = 0; //количество строк в таблице
            // Stays 1: only the first cell of each row is sized.
            int CellIndex = 1; //номер ячейки в текущей строке
            int avsize = 0; //высота строки
            paramslop = new object[] { TableIndex };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);


            paramslop = new object[] { 1 };
            rowsCount = GetTableRowCount(TableIndex);
            avsize = height / rowsCount;

            for (int rw = 1; rw <= rowsCount; rw++)
            {
                paramslop = new object[] { rw };

                object Rows = oTable.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null, oTable, null);
                object Row = Rows.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Rows, paramslop);

                paramslop = new object[] { CellIndex };
                object Cells = Row.GetType().InvokeMember("Cells", BindingFlags.GetProperty, null, Row, null);
                Cells.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Cells, paramslop);

                TableCellHeight(TableIndex, rw, CellIndex, avsize);
            }
		}

		/// <summary>
		/// Takes cell FirstCellInd of row FirstCellRow and cell SecondCellInd of row SecondCellRow,
		/// all 1-based, and calls Merge on the first with the second as its argument, which joins
		/// them into one cell.
		/// </summary>
		public void MergeCells(int TableIndex, int FirstCellRow, int SecondCellRow, int FirstCellInd, int SecondCellInd)
		{
            object[] paramslop;
            paramslop = new object[] { TableIndex };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            object Rows = oTable.GetType().InvokeMember("Rows", BindingFlags.GetProperty, null, oTable, null);
            paramslop = new object[] { FirstCellRow };
            object FirstRow = Rows.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Rows, paramslop);
            paramslop = new object[] { SecondCellRow };
            object SecondRow = Rows.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, Rows, paramslop);

            paramslop = new object[] { FirstCellInd };
            object FirstRowCells = FirstRow.GetType().InvokeMember("Cells", BindingFlags.GetProperty, null, FirstRow, null);
            object FirstRCell = FirstRowCells.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, FirstRowCells, paramslop);
            paramslop = new object[] { SecondCellInd };
            object SecondRowCells = SecondRow.GetType().InvokeMember("Cells", BindingFlags.GetProperty, null, SecondRow, null);
            object SecondRCell = SecondRowCells.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, SecondRowCells, paramslop);

            paramslop = new object[] { (object)SecondRCell };
            FirstRCell.GetType().InvokeMember("Merge", BindingFlags.InvokeMethod, null, FirstRCell, paramslop);
        }

		/// <summary>
		/// Sets the text of Cell(CellRow, CellIndex) in table TableIndex, replacing what the cell
		/// held, and then releases the range and the cell.
		/// </summary>
		public void InsertTextInCell(int TableIndex, int CellRow, int CellIndex, string InsertText)
		{
            object[] paramslop;
            paramslop = new object[] { TableIndex };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            paramslop = new object[] { CellRow, CellIndex };
            object Cell = oTable.GetType().InvokeMember("Cell", BindingFlags.InvokeMethod, null, oTable, paramslop);
            object cellRange = oTable.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, Cell, null);
            oWord.GetType().InvokeMember("Text", BindingFlags.SetProperty, null, cellRange, new object[] { InsertText });

            Marshal.ReleaseComObject(cellRange);
            Marshal.ReleaseComObject(Cell);
		}

		/// <summary>
		/// Alignment is passed to the cell's VerticalAlignment unchanged; the cell is released
		/// afterwards.
		/// </summary>
		public void SetCellAlignmentVertical(int TableIndex, int CellRow, int CellIndex, int Alignment)
		{
            object[] paramslop;
            paramslop = new object[] { TableIndex };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            paramslop = new object[] { CellRow, CellIndex };
            object Cell = oTable.GetType().InvokeMember("Cell", BindingFlags.InvokeMethod, null, oTable, paramslop);
            paramslop = new object[] { Alignment };
            Cell.GetType().InvokeMember("VerticalAlignment", BindingFlags.SetProperty, null, Cell, paramslop);

            Marshal.ReleaseComObject(Cell);
		}

		/// <summary>
		/// Sets ParagraphFormat.Alignment of the cell's text, the same property SetAlignment sets,
		/// so the same 0 to 3 codes listed there apply; the format object is kept in oFormat.
		/// </summary>
		public void SetCellAlignmentHorizontal(int TableIndex, int CellRow, int CellIndex, int Alignment)
		{
            object[] paramslop;
            paramslop = new object[] { TableIndex };
            oTables = oDocument.GetType().InvokeMember("Tables", BindingFlags.GetProperty, null, oDocument, null);
            oTable = oTables.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTables, paramslop);

            paramslop = new object[] { CellRow, CellIndex };
            object Cell = oTable.GetType().InvokeMember("Cell", BindingFlags.InvokeMethod, null, oTable, paramslop);
            paramslop = new object[] { Alignment };
            object cellRange = oTable.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, Cell, null);
            // The calls act on cellRange and oFormat; oDocument only supplies the type they start
            // from.
            oFormat = oDocument.GetType().InvokeMember("ParagraphFormat", BindingFlags.GetProperty, null, cellRange, null);
            oDocument.GetType().InvokeMember("Alignment", BindingFlags.SetProperty, null, oFormat, paramslop);

            Marshal.ReleaseComObject(cellRange);
            Marshal.ReleaseComObject(Cell);
		}
		#endregion

		#region Функции для работы с картинками

		/// <summary>
		/// Anchors the picture like CreateTable: the two characters after the marker become a
		/// space, and the picture is added at the selection as an inline shape.
		/// </summary>
		public void InsertPicture(string findtext, string FileName)
		{
            object[] paramslop = new object[] { 0, 0 };
			string afterString = GetTextAfter(findtext, 2);
			TypeText(afterString, " ");


            object selRang = oSelection.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, oSelection, null);
            // AddPicture arguments: file name, LinkToFile false, SaveWithDocument true, and the
            // range, so the picture is embedded in the document.
            paramslop = new object[] { FileName, false, true, selRang };

            object collect = oDocument.GetType().InvokeMember("InlineShapes", BindingFlags.GetProperty, null, oDocument, null);
            // OptionalParamBinding lets the call omit AddPicture's remaining optional parameters.
            collect.GetType().InvokeMember("AddPicture", BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding , null, collect, paramslop);
		}


		/// <summary>
		/// Counts every inline shape in the document, including the pictures InsertPicture added.
		/// </summary>
		public int GetPicturesCount()
		{
            object collect = oDocument.GetType().InvokeMember("InlineShapes", BindingFlags.GetProperty, null, oDocument, null);
            return (int)collect.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, collect, null);

		}


		/// <summary>
		/// PicIndex is 1-based in InlineShapes order; Width is set before Height, both in points.
		/// </summary>
		public void SetPictureSize(int PicIndex, int width, int height)
		{
            object[] paramslop = new object[] { PicIndex };
            object collect = oDocument.GetType().InvokeMember("InlineShapes", BindingFlags.GetProperty, null, oDocument, null);

            object item = collect.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, collect, paramslop);

            paramslop = new object[] { width };
            item.GetType().InvokeMember("Width", BindingFlags.SetProperty, null, item, paramslop);

            paramslop = new object[] { height };
            item.GetType().InvokeMember("Height", BindingFlags.SetProperty, null, item, paramslop);

		}


		/// <summary>
		/// Album is passed to PageSetup.Orientation of the selection unchanged.
		/// </summary>
		public void SetPageOrient(int Album)
		{
            object setup = oSelection.GetType().InvokeMember("PageSetup", BindingFlags.GetProperty, null, oSelection, null);
            object[] paramslop = new object[] { Album };
            setup.GetType().InvokeMember("Orientation", BindingFlags.SetProperty, null, setup, paramslop);
		}

	}
		#endregion
}
