namespace Torsalin.Common.Reporting
{
	using System;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using DocumentFormat.OpenXml;
	using Torsalin.Environment;
	using Torsalin.Exceptions;
    using Torsalin.Interfaces.Logging;
    using Torsalin.ReferenceCollector;
    using DocumentFormat.OpenXml.Spreadsheet;
    using DocumentFormat.OpenXml.Packaging;

	/// <summary>
	/// Менеджер Excel-документов приложения.
	/// </summary>
	public sealed class ExcelManager : IExcelManager
	{
		#region Methods

		/// <summary>
		/// Создать новый Excel-документ.
		/// </summary>
		/// <param name="fileName"> Путь к файлу, представленному на диске, или только имя файла. Если каталог не указан, используется папка временных файлов. </param>
		/// <returns> Excel-документ. </returns>
		/// <exception cref="UIException"> Файл с таким именем уже существует на диске. </exception>
		/// <exception cref="ExcelException"> Ошибка при создании документа. </exception>
		/// <exception cref="ArgumentNullException"> Имя файла не задано. </exception>
		/// <exception cref="ArgumentException"> Неверно задано имя файла. </exception>
		public IExcelWriter CreateNew(string fileName)
		{
			#region Проверка входных данных

			if (String.IsNullOrWhiteSpace(fileName))
			{
				throw new ArgumentNullException("fileName");
			}

			// This first check covers a fileName given with its own directory; a bare name is
			// checked again after the temporary folder is added.
			if (File.Exists(fileName))
			{
				RC.Get<ILog>().Error("Файл с таким именем уже существует. Путь к файлу: " + fileName);
				throw new UIException("Файл с таким именем уже существует: " + Path.GetFileName(fileName), new IOException(fileName));
			}

			#endregion

			// Имя временного файла, соответствующее fileName.
			var result = Path.GetFileName(fileName);
			if (String.IsNullOrWhiteSpace(result))
			{
				throw new ArgumentException("Неверно задано имя файла", "fileName");
			}

			#region Получение полного пути к файлу

			// Путь к папке, где хранится файл, соответствующий fileName.
			var resultLocation = Path.GetDirectoryName(fileName);

			// A bare file name has no directory part, so the file is placed in the temporary
			// folder from the path manager.
			if (String.IsNullOrWhiteSpace(resultLocation))
			{
				var pathManager = RC.Get<IPathManager>();
				if (pathManager == null)
				{
					throw new ExcelException("Менеджер путей не найден");
				}
				resultLocation = pathManager.TempPath;
				if (String.IsNullOrWhiteSpace(resultLocation))
				{
					throw new ExcelException("Папка для временных файлов не определена в менеджере путей.");
				}
			}

			// Полный путь.
			result = Path.Combine(resultLocation, result);

			if (File.Exists(result))
			{
				RC.Get<ILog>().Error("Файл с таким именем уже существует. Путь к файлу: " + result);
				throw new UIException("Файл с таким именем уже существует: " + Path.GetFileName(result), new IOException(result));
			}

			#endregion

			try
			{
				// The document is disposed before the writer is created, so the new file is fully
				// written and closed when ExcelWriter opens it.
				using (var spreadsheetDocument = SpreadsheetDocument.Create(result, SpreadsheetDocumentType.Workbook))
				{
					WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
					workbookPart.Workbook = new Workbook();
					// The styles part holds one default cell format; cells with style index 0 need
					// it to exist.
					GenerateWorkbookStylesPart(workbookPart.AddNewPart<WorkbookStylesPart>());
					var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
					worksheetPart.Worksheet = new Worksheet(new SheetData());
					// The worksheet must be linked through a Sheet entry with the relationship id
					// of its part, otherwise the workbook shows no sheets.
					var sheets = spreadsheetDocument.WorkbookPart.Workbook.AppendChild(new Sheets());
					var sheet = new Sheet
					            {
					            	Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
					            	SheetId = 1,
					            	Name = "Лист 1"
					            };
					sheets.Append(sheet);
				}
			}
			catch (Exception exception)
			{
				// Any failure here can leave a partly written file at result, which would make a
				// repeated call with the same name fail the existence check.
				throw new ExcelException("Ошибка создания документа", exception);
			}

			return new ExcelWriter(result);
		}

		/// <summary>
		/// Производит открытие excel шаблона.
		/// </summary>
		/// <param name="templateFileName">
		/// Имя excel-шаблона.
		/// </param>
		/// <param name="fileName"> Путь к каталогу, куда необходимо сохранить копию файла. </param>
		/// <returns>
		/// Excel-документ.
		/// Excel-обертка над сгенерированным файлом.
		/// </returns>
		public IExcelWriter OpenTemplate(string templateFileName, string fileName = null)
		{
			if (String.IsNullOrWhiteSpace(templateFileName))
			{
				throw new ArgumentNullException("templateFileName");
			}

			//Имя файла с шаблонами
			var copyTemplateFileName = templateFileName;

			// Если сам путь к шаблону не пришел, смотрим в папке, где хранятся все шаблоны в этом формате
			if (!File.Exists(copyTemplateFileName))
			{
				var pathManager = RC.Get<IPathManager>();
				if (pathManager == null)
				{
					throw new ExcelException("Менеджер путей не найден");
				}
				var templates = pathManager.Templates;
				if (String.IsNullOrWhiteSpace(templates))
				{
					throw new ExcelException("Папка для хранения шаблонов документов не определена в менеджере путей.");
				}

				copyTemplateFileName = Path.Combine(templates, Path.GetFileName(templateFileName));
				if (!File.Exists(copyTemplateFileName))
				{
					RC.Get<ILog>().Error("Файл шаблона не найден. Путь к файлу: " + copyTemplateFileName);
					throw new UIException("Файл шаблона не найден: " + Path.GetFileName(copyTemplateFileName), new IOException(copyTemplateFileName));
				}
			}

			var copyFilename = fileName;

			// имя файла пришло пустое, значит надо генерировать новый из шаблона
			if (String.IsNullOrWhiteSpace(copyFilename))
			{
				// The full template argument is passed, but only its name and extension are used;
				// the copy lands in the temporary folder.
				copyFilename = GenerateFileName(templateFileName, false);
			}
			else
			{
				// Here fileName is treated as a target directory, not a file path, and it is
				// created when absent so the probe in GenerateFileName does not fail with
				// DirectoryNotFoundException.
				if (!Directory.Exists(copyFilename))
				{
					Directory.CreateDirectory(copyFilename);
				}

				var templateName = Path.GetFileName(templateFileName);

				// имя файла задано
				copyFilename = GenerateFileName(templateName, copyFilename);
			}

			// Overwrite is required because GenerateFileName has already created an empty file
			// under this name.
			File.Copy(copyTemplateFileName, copyFilename, true);
			// Copies inherit the template's attributes; a read-only template would otherwise
			// produce a read-only report that cannot be written.
			File.SetAttributes(copyFilename, FileAttributes.Normal);

			return new ExcelWriter(copyFilename);
		}

		/// <summary>
		/// Показать Excel-документ.
		/// </summary>
		/// <param name="writer"> Excel-документ. </param>
		/// <param name="fileName"> Путь для сохранения сгенерированного отчета или только имя файла. Если не указан, генерируется стандартный путь со случайным именем. </param>
		/// <param name="overwrite"> Значение, указывающее, будут ли перезаписаны файлы по указанному пути. Если значение <paramref name="overwrite"/>
		/// равно true, необходимо указать путь в параметре <paramref name="fileName"/>, а файлы с таким именем будут заменены. </param>
		/// <exception cref="IOException"> Файл документа не найден или произошла ошибка при открытии документа. </exception>
		/// <exception cref="ArgumentNullException"> Excel-документ равен null. </exception>
		public void Show(IExcelWriter writer, string fileName = null, bool overwrite = true)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			var destFileName = fileName;

			var sourceFileName = writer.FileName;
			try
			{
				// Saving first makes sure pending changes from the writer are on disk before the
				// file is copied.
				writer.Save();
				if (String.IsNullOrWhiteSpace(destFileName))
				{
					// Without a target name the report goes to the personal documents folder under
					// a unique name; the copy overwrites the empty placeholder the generator
					// created.
					destFileName = GenerateFileName(writer.FileName, true);
					File.Copy(sourceFileName, destFileName, true);
				}
				else if (File.Exists(destFileName))
				{
					if (overwrite)
					{
						File.Copy(sourceFileName, destFileName, true);
					}
					else
					{
						// When overwriting is not allowed, a numbered name is generated in the
						// same folder as fileName, keeping the requested base name and extension.
						destFileName = GenerateFileName(fileName, Path.GetDirectoryName(fileName));
						File.Copy(sourceFileName, destFileName, true);
					}
				}
				else
				{
					// The target did not exist at the check above; overwrite is off here so a file
					// created in the meantime raises an error instead of being replaced.
					File.Copy(sourceFileName, destFileName, false);
				}
			}
			catch (Exception exception)
			{
				// The message uses the requested fileName, which may be null or differ from the
				// generated destination actually used.
				RC.Get<ILog>().Error("Ошибка при сохранении отчета на диск. Путь к файлу: " + fileName, exception);
				throw new UIException("Ошибка при сохранении отчета на диск: " + Path.GetFileName(fileName), new IOException(fileName, exception));
			}

			// Opening happens outside the try so that opening errors keep their own message and
			// are not reported as save errors.
			InternalShow(destFileName);
		}

		/// <summary>
		/// Показать Excel-документ.
		/// </summary>
		/// <param name="fileName"> Имя файла. </param>
		/// <exception cref="IOException"> Файл документа не найден или произошла ошибка при открытии документа. </exception>
		/// <exception cref="ArgumentNullException"> Имя файла не задано. </exception>
		public void Show(string fileName)
		{
			InternalShow(fileName);
		}

		/// <summary>
		/// Произвести генерацию названия файла.
		/// </summary>
		/// <param name="templateFileName"> Имя файла excel-шаблона. </param>
		/// <param name="myDocumentsFolder">Признак получения получения каталога.</param>
		/// <returns> Сгенерированное имя файла. </returns>
		private string GenerateFileName(string templateFileName, bool myDocumentsFolder)
		{
			var pathManager = RC.Get<IPathManager>();
			if (pathManager == null)
			{
				throw new ExcelException("Менеджер путей не найден");
			}

			string location;
			if (myDocumentsFolder)
			{
				location = pathManager.MyDocuments;
				if (String.IsNullOrWhiteSpace(location))
				{
					throw new ExcelException("Папка 'Мои документы' не определена в менеджере путей.");
				}
			}
			else
			{
				location = pathManager.TempPath;
				if (String.IsNullOrWhiteSpace(location))
				{
					throw new ExcelException("Папка для временных файлов не определена в менеджере путей.");
				}
			}

			return GenerateFileName(templateFileName, location);
		}

		/// <summary>
		/// Probes names "name.ext", "name[1].ext", "name[2].ext" and so on in location until one
		/// can be created; the probe leaves an empty file there, so callers always overwrite it
		/// when copying.
		/// </summary>
		private string GenerateFileName(string templateFileName, string location)
		{
			var resultDir = location;
			var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(templateFileName);
			var extension = Path.GetExtension(templateFileName);
			var number = 0;
			var tryNumber = 0;
			string filename;
			string result;
			do
			{
				filename = Path.Combine(resultDir, fileNameWithoutExtension + (number > 0 ? "[" + number + "]" : string.Empty) + extension);
				number++;
				if (File.Exists(filename))
				{
					// The counter has already been advanced, so the next pass tries the following
					// number.
					continue;
				}

				try
				{
					// FileMode.CreateNew fails if another process created the same name after the
					// File.Exists check, so the name is reserved atomically rather than just
					// tested.
					using (var fs = new FileStream(filename, FileMode.CreateNew))
					{
					}

					result = filename;
				}
				catch (DirectoryNotFoundException)
				{
					throw;
				}
				catch (DriveNotFoundException)
				{
					throw;
				}
				catch (PathTooLongException)
				{
					throw;
				}
				catch (IOException)
				{
					// Other IO errors, such as a name taken in a race, move on to the next number;
					// after twelve such failures the last error is rethrown so the loop cannot
					// spin forever.
					if (tryNumber > 10)
					{
						throw;
					}

					tryNumber++;
					continue;
				}

				return result;
			}
			while (true);
		}

		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		private static void InternalShow(string fileName)
		{
			if (String.IsNullOrWhiteSpace(fileName))
			{
				throw new ArgumentNullException("fileName");
			}

			if (!File.Exists(fileName))
			{
				RC.Get<ILog>().Error("Файл документа не найден. Путь к файлу: " + fileName);
				throw new UIException("Файл документа не найден: " + Path.GetFileName(fileName), new IOException(fileName));
			}

			try
			{
				// UseShellExecute is needed so the file opens in the program associated with its
				// extension rather than being run as an executable.
				Process.Start(new ProcessStartInfo
				              {
				              	FileName = fileName,
				              	UseShellExecute = true
				              });
			}
			catch (IOException)
			{
				throw;
			}
			catch (Exception exception)
			{
				RC.Get<ILog>().Error("Файл лежит на диске, но в момент открытия произошла ошибка. Путь к файлу: " + fileName, exception);
				throw new UIException("Файл лежит на диске, но в момент открытия произошла ошибка: " + Path.GetFileName(fileName), new IOException(fileName, exception));
			}
		}

		private static void GenerateWorkbookStylesPart(WorkbookStylesPart workbookStylesPart)
		{
			var stylesheet1 = new Stylesheet();

			var fonts1 = new Fonts
			             {
			             	Count = 1U
			             };

			var font1 = new Font();
			var fontSize1 = new FontSize
			                {
			                	Val = 11D
			                };
			var color1 = new Color
			             {
			             	Theme = 1U
			             };
			var fontName1 = new FontName
			                {
			                	Val = "Calibri"
			                };

			font1.Append(fontSize1);
			font1.Append(color1);
			font1.Append(fontName1);

			fonts1.Append(font1);

			// Two fills are written, the none and gray125 patterns, matching the default fills
			// Excel itself puts first in a styles part.
			var fills1 = new Fills
			             {
			             	Count = 2U
			             };

			var fill1 = new Fill();
			var patternFill1 = new PatternFill
			                   {
			                   	PatternType = PatternValues.None
			                   };

			fill1.Append(patternFill1);

			var fill2 = new Fill();
			var patternFill2 = new PatternFill
			                   {
			                   	PatternType = PatternValues.Gray125
			                   };

			fill2.Append(patternFill2);

			fills1.Append(fill1);
			fills1.Append(fill2);

			var borders1 = new Borders
			               {
			               	Count = 1U
			               };

			var border1 = new Border();
			var leftBorder1 = new LeftBorder();
			var rightBorder1 = new RightBorder();
			var topBorder1 = new TopBorder();
			var bottomBorder1 = new BottomBorder();
			var diagonalBorder1 = new DiagonalBorder();

			border1.Append(leftBorder1);
			border1.Append(rightBorder1);
			border1.Append(topBorder1);
			border1.Append(bottomBorder1);
			border1.Append(diagonalBorder1);

			borders1.Append(border1);

			var cellStyleFormats1 = new CellStyleFormats
			                        {
			                        	Count = 1U
			                        };
			var cellFormat1 = new CellFormat
			                  {
			                  	NumberFormatId = 0U,
			                  	FontId = 0U,
			                  	FillId = 0U,
			                  	BorderId = 0U
			                  };

			cellStyleFormats1.Append(cellFormat1);

			var cellFormats1 = new CellFormats
			                   {
			                   	Count = 1U
			                   };
			// FormatId 0 ties this cell format to the only cell style format above, whose font,
			// fill and border ids all point to the first entries.
			var cellFormat2 = new CellFormat
			                  {
			                  	NumberFormatId = 0U,
			                  	FontId = 0U,
			                  	FillId = 0U,
			                  	BorderId = 0U,
			                  	FormatId = 0U
			                  };

			cellFormats1.Append(cellFormat2);

			var cellStyles1 = new CellStyles
			                  {
			                  	Count = 1U
			                  };
			var cellStyle1 = new CellStyle
			                 {
			                 	Name = "Обычный",
			                 	FormatId = 0U,
			                 	BuiltinId = 0U
			                 };

			cellStyles1.Append(cellStyle1);
			var differentialFormats1 = new DifferentialFormats
			                           {
			                           	Count = 0U
			                           };
			var tableStyles1 = new TableStyles
			                   {
			                   	Count = 0U,
			                   	DefaultTableStyle = "TableStyleMedium9",
			                   	DefaultPivotStyle = "PivotStyleLight16"
			                   };

			// Children are appended in the order the spreadsheet schema requires for a stylesheet;
			// reordering them can make the file invalid.
			stylesheet1.Append(fonts1);
			stylesheet1.Append(fills1);
			stylesheet1.Append(borders1);
			stylesheet1.Append(cellStyleFormats1);
			stylesheet1.Append(cellFormats1);
			stylesheet1.Append(cellStyles1);
			stylesheet1.Append(differentialFormats1);
			stylesheet1.Append(tableStyles1);

			workbookStylesPart.Stylesheet = stylesheet1;
		}

		#endregion
	}
}
