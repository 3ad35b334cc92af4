' Stand-in for Microsoft Excel, the host program that Common.EXL drives through late binding
' (Type.InvokeMember), written from EXL's calls. Excel cannot run here; this plain stand-in keeps the
' workbooks, sheets and cell values in memory so the reports' code runs, and SaveCopyAs hands the values
' on to DocumentFormat.OpenXml to write a real workbook. A workbook the program shows to the user
' (Visible set true) is written so too, as <template name><number>.xlsx, to the folder that the setting
' ShownWorkbooksFolder (appSettings of the program's .config) names, by default the user's temporary
' folder. Formatting, printing, pictures, charts and macros are accepted and not rendered. As with
' COM, where every object has one runtime type, every object here is an ExcelObject: EXL sometimes
' calls a member through another object's type.
Imports System.Collections.Generic
Imports System.IO
Imports DocumentFormat.OpenXml
Imports DocumentFormat.OpenXml.Packaging
Imports S = DocumentFormat.OpenXml.Spreadsheet

''' <summary>
''' Keeps workbooks, sheets and cell values in memory in place of Excel. Every object shares its
''' Application's book list and points at one book, one sheet and one cell block, so values written
''' through one Range are seen through any other object on the same sheet. Open reads a template
''' with ReadBook. WriteBook writes a file when a workbook is saved with SaveCopyAs or when the
''' application is made visible. Each property or Item call makes a new object, so formatting set on
''' one object is not seen through the next.
''' </summary>
Public Class ExcelObject
    Private Enum Kind
        Application
        Workbooks
        Workbook
        Sheets
        Sheet
        Range
        Properties
        Other
    End Enum

    Private Class SheetData
        Public Name As String
        Public Cells As New Dictionary(Of Long, Object)
    End Class

    Private Class BookData
        Public Name As String = "Книга"
        Public Sheets As New List(Of SheetData)
        Public Properties As New Dictionary(Of String, Object)
    End Class

    Private Const MaxRow As Integer = 1048576
    Private Const MaxCol As Integer = 16384

    Private ReadOnly _kind As Kind
    Private ReadOnly _books As List(Of BookData)
    Private ReadOnly _book As BookData
    Private ReadOnly _sheet As SheetData
    Private ReadOnly _r1, _c1, _r2, _c2 As Integer

    ''' <summary>Excel.Application</summary>
    Public Sub New()
        _kind = Kind.Application
        _books = New List(Of BookData)
    End Sub

    Private Sub New(k As Kind, books As List(Of BookData), book As BookData, sheet As SheetData,
                    Optional r1 As Integer = 0, Optional c1 As Integer = 0, Optional r2 As Integer = 0, Optional c2 As Integer = 0)
        _kind = k : _books = books : _book = book : _sheet = sheet
        _r1 = r1 : _c1 = c1 : _r2 = r2 : _c2 = c2
    End Sub

    Private Function Make(k As Kind) As ExcelObject
        Return New ExcelObject(k, _books, _book, _sheet)
    End Function

    Private Function MakeRange(r1 As Integer, c1 As Integer, r2 As Integer, c2 As Integer) As ExcelObject
        Return New ExcelObject(Kind.Range, _books, _book, _sheet, System.Math.Min(r1, r2), System.Math.Min(c1, c2), System.Math.Max(r1, r2), System.Math.Max(c1, c2))
    End Function

#Region "Application"
    ''' <summary>
    ''' Fixed at 0, where Excel gives the handle of its running instance.
    ''' </summary>
    Public ReadOnly Property Hinstance As Integer = 0
    ''' <summary>
    ''' Fixed at "16.0" whatever is installed, where Excel reports its own version.
    ''' </summary>
    Public ReadOnly Property Version As String = "16.0"
    ''' <summary>
    ''' Always empty, where Excel names the current printer.
    ''' </summary>
    Public ReadOnly Property ActivePrinter As String = String.Empty
    ''' <summary>Applications made visible, oldest first: the workbooks a finished report leaves on the
    ''' user's screen (Excel's running objects).</summary>
    Public Shared ReadOnly Shown As New List(Of ExcelObject)

    Private _visible As Object
    Public Property Visible As Object
        Get
            Return _visible
        End Get
        Set(value As Object)
            _visible = value
            SyncLock Shown
                If CBool(value) AndAlso Not Shown.Contains(Me) Then Shown.Add(Me)
            End SyncLock
            If CBool(value) Then
                For Each book As BookData In _books
                    WriteBook(book, ShownFile(book.Name))
                Next
            End If
        End Set
    End Property

    ''' <summary>A new file for a shown workbook: its name with the first number that no file of the
    ''' folder has yet (1_avia1.xlsx, 1_avia2.xlsx, ...).</summary>
    Private Shared Function ShownFile(name As String) As String
        Dim folder As String = System.Configuration.ConfigurationManager.AppSettings("ShownWorkbooksFolder")
        If String.IsNullOrEmpty(folder) Then folder = Path.GetTempPath()
        Directory.CreateDirectory(folder)
        Dim n As Integer = 1
        While File.Exists(Path.Combine(folder, name & n & ".xlsx"))
            n += 1
        End While
        Return Path.Combine(folder, name & n & ".xlsx")
    End Function

    Public Property Interactive As Boolean = True
    Public Property Calculation As Object

    Public ReadOnly Property Application As ExcelObject
        Get
            Return New ExcelObject(Kind.Application, _books, Nothing, Nothing)
        End Get
    End Property

    Public ReadOnly Property Workbooks As ExcelObject
        Get
            Return Make(Kind.Workbooks)
        End Get
    End Property

    ''' <summary>
    ''' Does nothing. Excel recalculates the open workbooks, but this stub keeps no formulas.
    ''' </summary>
    Public Sub Calculate()
    End Sub

    Public Sub Run(macroName As Object)
    End Sub
#End Region

#Region "Workbooks, Workbook, Sheets"
    ''' <summary>Workbooks.Open: an Open XML workbook is read; any other template starts empty.</summary>
    Public Function Open(fileName As Object) As ExcelObject
        ' A missing file raises IOException inside ReadBook, so it opens as one empty sheet here.
        ' Excel raises an error instead.
        Dim book As BookData = ReadBook(CStr(fileName))
        book.Name = Path.GetFileNameWithoutExtension(CStr(fileName).Replace("\"c, "/"c))
        _books.Add(book)
        Return New ExcelObject(Kind.Workbook, _books, book, Nothing)
    End Function

    ''' <summary>Workbooks.Add(); Sheets.Add(Before, After, Count, Type); HPageBreaks.Add(Before).</summary>
    Public Function Add() As ExcelObject
        Dim book As New BookData()
        book.Sheets.Add(New SheetData With {.Name = "Лист1"})
        _books.Add(book)
        Return New ExcelObject(Kind.Workbook, _books, book, Nothing)
    End Function

    Public Function Add(before As Object) As ExcelObject
        Return Me
    End Function

    ''' <summary>
    ''' With neither Before nor After given, the sheets go at the end here. Excel puts them before
    ''' the active sheet.
    ''' </summary>
    Public Function Add(Optional before As Object = Nothing, Optional after As Object = Nothing, Optional count As Object = Nothing, Optional type As Object = Nothing) As ExcelObject
        If _kind = Kind.Properties Then
            ' CustomDocumentProperties.Add(Name, LinkToContent, Type, Value)
            _book.Properties(CStr(before)) = type
            Return Me
        End If
        Dim n As Integer = If(count Is Nothing, 1, CInt(count))
        Dim at As Integer = IndexOfSheet(before)
        If at < 0 Then at = IndexOfSheet(after) + 1
        If at < 0 OrElse at > _book.Sheets.Count Then at = _book.Sheets.Count
        Dim added As SheetData = Nothing
        For i As Integer = 1 To n
            added = New SheetData With {.Name = "Лист" & (_book.Sheets.Count + 1)}
            _book.Sheets.Insert(at, added)
        Next
        Return New ExcelObject(Kind.Sheet, _books, _book, added)
    End Function

    Private Function IndexOfSheet(sheet As Object) As Integer
        Dim eo As ExcelObject = TryCast(sheet, ExcelObject)
        If eo Is Nothing OrElse eo._sheet Is Nothing Then Return -1
        Return _book.Sheets.IndexOf(eo._sheet)
    End Function

    Public ReadOnly Property Worksheets As ExcelObject
        Get
            Return Make(Kind.Sheets)
        End Get
    End Property

    Public ReadOnly Property Sheets As ExcelObject
        Get
            Return Make(Kind.Sheets)
        End Get
    End Property

    Public ReadOnly Property Charts As ExcelObject
        Get
            Return Make(Kind.Other)
        End Get
    End Property

    Public ReadOnly Property BuiltInDocumentProperties As ExcelObject
        Get
            Return Make(Kind.Properties)
        End Get
    End Property

    Public ReadOnly Property CustomDocumentProperties As ExcelObject
        Get
            Return Make(Kind.Properties)
        End Get
    End Property

    ''' <summary>Workbooks(i), Sheets(i or name), DocumentProperties(name).</summary>
    Public Property Item(index As Object) As Object
        Get
            Select Case _kind
                Case Kind.Workbooks
                    Return New ExcelObject(Kind.Workbook, _books, _books(CInt(index) - 1), Nothing)
                Case Kind.Sheets
                    Dim sheet As SheetData = Nothing
                    If TypeOf index Is String Then
                        sheet = _book.Sheets.Find(Function(x) x.Name = CStr(index))
                    Else
                        sheet = _book.Sheets(CInt(index) - 1)
                    End If
                    If sheet Is Nothing Then Throw New ArgumentException("Нет листа " & CStr(index))
                    Return New ExcelObject(Kind.Sheet, _books, _book, sheet)
                Case Kind.Properties
                    Dim value As Object = Nothing
                    ' Gives the stored value itself, or Nothing for an unknown name. Excel returns
                    ' a DocumentProperty object and raises an error for an unknown name. Built-in
                    ' and custom properties share one dictionary here.
                    _book.Properties.TryGetValue(CStr(index), value)
                    Return value
                Case Else
                    Throw New ArgumentOutOfRangeException(NameOf(index))
            End Select
        End Get
        Set(value As Object)
            _book.Properties(CStr(index)) = value
        End Set
    End Property

    Public ReadOnly Property Count As Integer
        Get
            Select Case _kind
                Case Kind.Workbooks : Return _books.Count
                Case Kind.Sheets : Return _book.Sheets.Count
                Case Else : Return 0
            End Select
        End Get
    End Property

    ''' <summary>
    ''' A plain flag here. Excel sets Saved to False whenever the workbook changes.
    ''' </summary>
    Public Property Saved As Boolean

    Public Sub Close()
        _books.Remove(_book)
    End Sub

    ''' <summary>Workbook.SaveCopyAs: writes the values of every sheet with Open XML.</summary>
    Public Sub SaveCopyAs(fileName As Object)
        WriteBook(_book, CStr(fileName))
    End Sub

    ''' <summary>Worksheets.PrintOut(From, To, Copies, Preview, Printer, ToFile, Collate, PrToFileName): nothing to print on.</summary>
    Public Sub PrintOut(Optional p1 As Object = Nothing, Optional p2 As Object = Nothing, Optional p3 As Object = Nothing, Optional p4 As Object = Nothing,
                        Optional p5 As Object = Nothing, Optional p6 As Object = Nothing, Optional p7 As Object = Nothing, Optional p8 As Object = Nothing)
    End Sub
#End Region

#Region "Worksheet"
    Public Property Name As String
        Get
            Return If(_sheet IsNot Nothing, _sheet.Name, Nothing)
        End Get
        Set(value As String)
            If _sheet IsNot Nothing Then _sheet.Name = value
        End Set
    End Property

    Public ReadOnly Property Range(address As Object) As ExcelObject
        Get
            Dim text As String = CStr(address).Replace("$", "")
            Dim parts As String() = text.Split(":"c)
            Dim a As Integer() = ParseCell(parts(0))
            Dim b As Integer() = ParseCell(parts(parts.Length - 1))
            If a(0) = 0 OrElse b(0) = 0 Then a(0) = 1 : b(0) = MaxRow
            If a(1) = 0 OrElse b(1) = 0 Then a(1) = 1 : b(1) = MaxCol
            Return MakeRange(a(0), a(1), b(0), b(1))
        End Get
    End Property

    Public ReadOnly Property Rows(index As Object) As ExcelObject
        Get
            Dim text As String = CStr(index)
            Dim parts As String() = text.Split(":"c)
            Return MakeRange(CInt(parts(0)), 1, CInt(parts(parts.Length - 1)), MaxCol)
        End Get
    End Property

    Public ReadOnly Property Columns(index As Object) As ExcelObject
        Get
            Dim parts As String() = CStr(index).Split(":"c)
            Return MakeRange(1, ParseCell(parts(0))(1), MaxRow, ParseCell(parts(parts.Length - 1))(1))
        End Get
    End Property

    Public ReadOnly Property Columns As ExcelObject
        Get
            Return MakeRange(1, _c1, MaxRow, _c2)
        End Get
    End Property

    Public ReadOnly Property PageSetup As ExcelObject
        Get
            Return Make(Kind.Other)
        End Get
    End Property

    Public ReadOnly Property HPageBreaks As ExcelObject
        Get
            Return Make(Kind.Other)
        End Get
    End Property

    Public ReadOnly Property Pictures As ExcelObject
        Get
            Return Make(Kind.Other)
        End Get
    End Property

    Public ReadOnly Property Shapes As ExcelObject
        Get
            Return Make(Kind.Other)
        End Get
    End Property

    Public ReadOnly Property ShapeRange As ExcelObject
        Get
            Return Make(Kind.Other)
        End Get
    End Property

    Public Sub Activate()
    End Sub

    Public Sub [Select]()
    End Sub

    ''' <summary>Worksheet.Copy(Before, After): a copy of the sheet next to it.</summary>
    Public Sub Copy(Optional before As Object = Nothing, Optional after As Object = Nothing)
        ' With no argument, Excel copies the sheet into a new workbook. Here the copy always stays
        ' in the same book, at the end.
        Dim copy As New SheetData With {.Name = _sheet.Name & " (2)", .Cells = New Dictionary(Of Long, Object)(_sheet.Cells)}
        Dim at As Integer = IndexOfSheet(before)
        If at < 0 Then at = IndexOfSheet(after) + 1
        If at < 0 Then at = _book.Sheets.Count
        _book.Sheets.Insert(at, copy)
    End Sub

    ' Page setup values that the reports set; kept, not used.
    Public Property LeftHeader As Object
    Public Property RightHeader As Object
    Public Property Orientation As Object
    Public Property TopMargin As Object
    Public Property BottomMargin As Object
    Public Property LeftMargin As Object
    Public Property RightMargin As Object
    Public Property HeaderMargin As Object
    Public Property FooterMargin As Object

    ' Pictures.Insert(File), Shapes.AddPicture(...), ShapeRange.Increment*: pictures are not kept.
    Public Function Insert(fileName As Object) As ExcelObject
        Return Make(Kind.Other)
    End Function

    Public Function AddPicture(fileName As Object, link As Object, save As Object, left As Object, top As Object, width As Object, height As Object) As ExcelObject
        Return Make(Kind.Other)
    End Function

    Public Sub IncrementLeft(value As Object)
    End Sub

    Public Sub IncrementTop(value As Object)
    End Sub

    Public ReadOnly Property Axes(type As Object) As ExcelObject
        Get
            Return Make(Kind.Other)
        End Get
    End Property

    Public Property MajorUnit As Object
    Public Property MinorUnit As Object
    Public Property MaximumScale As Object
    Public Property MinimumScale As Object
#End Region

#Region "Range"
    Private Function Key(row As Integer, col As Integer) As Long
        Return CLng(row) * (MaxCol + 1) + col
    End Function

    Private Function UsedRows() As Integer
        Dim m As Integer = 0
        For Each k As Long In _sheet.Cells.Keys
            m = System.Math.Max(m, CInt(k \ (MaxCol + 1)))
        Next
        Return m
    End Function

    Private Function UsedCols() As Integer
        Dim m As Integer = 0
        For Each k As Long In _sheet.Cells.Keys
            m = System.Math.Max(m, CInt(k Mod (MaxCol + 1)))
        Next
        Return m
    End Function

    Public Property Value As Object
        Get
            Return Value(Nothing)
        End Get
        Set(v As Object)
            Dim arr As Array = TryCast(v, Array)
            If arr IsNot Nothing AndAlso arr.Rank = 2 Then
                Dim lb0 As Integer = arr.GetLowerBound(0), lb1 As Integer = arr.GetLowerBound(1)
                For i As Integer = lb0 To arr.GetUpperBound(0)
                    For j As Integer = lb1 To arr.GetUpperBound(1)
                        SetCell(_r1 + i - lb0, _c1 + j - lb1, arr.GetValue(i, j))
                    Next
                Next
            Else
                ' Unlike Excel, a single value fills only the part of the range inside the used
                ' area. On an empty sheet, Range("A1:A10").Value = 0 gives UsedRows 0, so r runs
                ' from 1 to Min(10, Max(1, 0)) = 1 and only A1 is written.
                For r As Integer = _r1 To System.Math.Min(_r2, System.Math.Max(_r1, UsedRows()))
                    For c As Integer = _c1 To System.Math.Min(_c2, System.Math.Max(_c1, UsedCols()))
                        SetCell(r, c, v)
                    Next
                Next
            End If
        End Set
    End Property

    ''' <summary>Range.Value(RangeValueDataType): one cell gives its value, a block a 1-based array.</summary>
    Public ReadOnly Property Value(dataType As Object) As Object
        Get
            If _r1 = _r2 AndAlso _c1 = _c2 Then Return GetCell(_r1, _c1)
            ' The array is cut to the used area, where Excel returns one element per cell of the
            ' range. With data only in A1 and B2, Range("A1:D100") gives a 2 by 2 array, not 100
            ' by 4.
            Dim r2 As Integer = System.Math.Min(_r2, System.Math.Max(_r1, UsedRows()))
            Dim c2 As Integer = System.Math.Min(_c2, System.Math.Max(_c1, UsedCols()))
            Dim result As Array = Array.CreateInstance(GetType(Object), New Integer() {r2 - _r1 + 1, c2 - _c1 + 1}, New Integer() {1, 1})
            For r As Integer = _r1 To r2
                For c As Integer = _c1 To c2
                    result.SetValue(GetCell(r, c), r - _r1 + 1, c - _c1 + 1)
                Next
            Next
            Return result
        End Get
    End Property

    Private Function GetCell(row As Integer, col As Integer) As Object
        Dim v As Object = Nothing
        _sheet.Cells.TryGetValue(Key(row, col), v)
        Return v
    End Function

    Private Sub SetCell(row As Integer, col As Integer, v As Object)
        ' Nothing, DBNull and "" all remove the cell, so reading it back gives Nothing.
        If v Is Nothing OrElse TypeOf v Is DBNull OrElse (TypeOf v Is String AndAlso CStr(v) = "") Then
            _sheet.Cells.Remove(Key(row, col))
        Else
            _sheet.Cells(Key(row, col)) = v
        End If
    End Sub

    ''' <summary>Range.Insert(): cells at and below the range (or right of whole columns) move on.</summary>
    Public Sub Insert()
        If _r1 = 1 AndAlso _r2 = MaxRow Then
            Shift(0, _c2 - _c1 + 1, _c1, 1, MaxCol)
        Else
            Shift(_r2 - _r1 + 1, 0, _r1, _c1, _c2)
        End If
    End Sub

    ''' <summary>Range.Delete(): the range is removed and the cells after it move back.</summary>
    Public Sub Delete()
        If _kind = Kind.Sheet Then
            _book.Sheets.Remove(_sheet)
            Return
        End If
        For Each k As Long In New List(Of Long)(_sheet.Cells.Keys)
            Dim r As Integer = CInt(k \ (MaxCol + 1)), c As Integer = CInt(k Mod (MaxCol + 1))
            If r >= _r1 AndAlso r <= _r2 AndAlso c >= _c1 AndAlso c <= _c2 Then _sheet.Cells.Remove(k)
        Next
        If _r1 = 1 AndAlso _r2 = MaxRow Then
            Shift(0, -(_c2 - _c1 + 1), _c2 + 1, 1, MaxCol)
        Else
            Shift(-(_r2 - _r1 + 1), 0, _r2 + 1, _c1, _c2)
        End If
    End Sub

    ' Moves every cell from row (or column, when dRows is 0) "from" on by dRows rows or dCols columns.
    Private Sub Shift(dRows As Integer, dCols As Integer, from As Integer, cFrom As Integer, cTo As Integer)
        Dim moved As New Dictionary(Of Long, Object)
        For Each k As Long In New List(Of Long)(_sheet.Cells.Keys)
            Dim r As Integer = CInt(k \ (MaxCol + 1)), c As Integer = CInt(k Mod (MaxCol + 1))
            Dim hit As Boolean = If(dRows <> 0, r >= from AndAlso c >= cFrom AndAlso c <= cTo, c >= from)
            If hit Then
                moved(Key(r + dRows, c + dCols)) = _sheet.Cells(k)
                _sheet.Cells.Remove(k)
            End If
        Next
        For Each kv As KeyValuePair(Of Long, Object) In moved
            _sheet.Cells(kv.Key) = kv.Value
        Next
    End Sub

    ''' <summary>Range.Copy(Destination): the values go to the block starting at the destination.</summary>
    Public Sub Copy(destination As Object)
        Dim dest As ExcelObject = DirectCast(destination, ExcelObject)
        Dim values As New Dictionary(Of Long, Object)
        For Each kv As KeyValuePair(Of Long, Object) In _sheet.Cells
            Dim r As Integer = CInt(kv.Key \ (MaxCol + 1)), c As Integer = CInt(kv.Key Mod (MaxCol + 1))
            If r >= _r1 AndAlso r <= _r2 AndAlso c >= _c1 AndAlso c <= _c2 Then
                values(Key(dest._r1 + r - _r1, dest._c1 + c - _c1)) = kv.Value
            End If
        Next
        For Each kv As KeyValuePair(Of Long, Object) In values
            dest._sheet.Cells(kv.Key) = kv.Value
        Next
    End Sub

    Public Sub Merge()
    End Sub

    Public Sub AutoFit()
    End Sub

    Public ReadOnly Property Top As Double
        Get
            ' Assumes every row is 15 points high and every column 48 points wide, ignoring
            ' RowHeight and ColumnWidth. Excel uses the real sizes, so a cell below a taller row
            ' gets a different Top there.
            Return (_r1 - 1) * 15.0
        End Get
    End Property

    Public ReadOnly Property Left As Double
        Get
            Return (_c1 - 1) * 48.0
        End Get
    End Property

    Public ReadOnly Property Font As ExcelObject
        Get
            ' Each call gives a new object, so a Bold or Color set here is lost. Reading it back
            ' gives the default, where Excel returns the value that was set.
            Return Make(Kind.Other)
        End Get
    End Property

    Public ReadOnly Property Interior As ExcelObject
        Get
            Return Make(Kind.Other)
        End Get
    End Property

    Public ReadOnly Property Borders(index As Object) As ExcelObject
        Get
            Return Make(Kind.Other)
        End Get
    End Property

    ' Formatting that the callers set; kept on this object only, not written out.
    Public Property NumberFormat As Object
    Public Property HorizontalAlignment As Object
    ''' <summary>
    ''' Also a fresh default on each Range or Columns object, so a width set earlier reads back as
    ''' 8.43 here, unlike in Excel.
    ''' </summary>
    Public Property ColumnWidth As Object = 8.43
    Public Property RowHeight As Object = 15.0
    Public Property Bold As Object
    Public Property Size As Object
    Public Property Color As Object = 16777215
    Public Property ColorIndex As Object = -4142
    Public Property LineStyle As Object
    Public Property Weight As Object
#End Region

#Region "Open XML"
    Private Shared Function ParseCell(text As String) As Integer()
        Dim col As Integer = 0, row As Integer = 0
        For Each ch As Char In text.Trim().ToUpperInvariant()
            If ch >= "A"c AndAlso ch <= "Z"c Then
                col = col * 26 + (AscW(ch) - AscW("A"c) + 1)
            ElseIf Char.IsDigit(ch) Then
                row = row * 10 + (AscW(ch) - AscW("0"c))
            End If
        Next
        Return New Integer() {row, col}
    End Function

    Private Shared Function ColumnName(col As Integer) As String
        Dim name As String = ""
        While col > 0
            Dim m As Integer = (col - 1) Mod 26
            name = ChrW(AscW("A"c) + m) & name
            col = (col - m) \ 26
        End While
        Return name
    End Function

    Private Shared Function ReadBook(path As String) As BookData
        Dim book As New BookData()
        Try
            Using doc As SpreadsheetDocument = SpreadsheetDocument.Open(path, False)
                Dim wbPart As WorkbookPart = doc.WorkbookPart
                Dim strings As S.SharedStringTable = If(wbPart.SharedStringTablePart IsNot Nothing, wbPart.SharedStringTablePart.SharedStringTable, Nothing)
                For Each sh As S.Sheet In wbPart.Workbook.Sheets.Elements(Of S.Sheet)()
                    Dim data As New SheetData With {.Name = sh.Name}
                    Dim wsPart As WorksheetPart = DirectCast(wbPart.GetPartById(sh.Id), WorksheetPart)
                    For Each cell As S.Cell In wsPart.Worksheet.Descendants(Of S.Cell)()
                        Dim rc As Integer() = ParseCell(cell.CellReference)
                        Dim text As String = If(cell.CellValue IsNot Nothing, cell.CellValue.Text, cell.InnerText)
                        Dim v As Object = text
                        If cell.DataType IsNot Nothing AndAlso cell.DataType.Value = S.CellValues.SharedString AndAlso strings IsNot Nothing Then
                            v = strings.ElementAt(Integer.Parse(text)).InnerText
                        ElseIf cell.DataType Is Nothing Then
                            Dim d As Double
                            If Double.TryParse(text, Globalization.NumberStyles.Float, Globalization.CultureInfo.InvariantCulture, d) Then v = d
                        End If
                        If Not String.IsNullOrEmpty(text) Then data.Cells(CLng(rc(0)) * (MaxCol + 1) + rc(1)) = v
                    Next
                    book.Sheets.Add(data)
                Next
            End Using
        Catch ex As Exception When TypeOf ex Is IOException OrElse TypeOf ex Is OpenXmlPackageException OrElse TypeOf ex Is InvalidDataException OrElse TypeOf ex Is FileFormatException
            ' Not an Open XML workbook (e.g. a binary .xlt): the report fills an empty sheet.
        End Try
        If book.Sheets.Count = 0 Then book.Sheets.Add(New SheetData With {.Name = "Лист1"})
        Return book
    End Function

    Private Shared Sub WriteBook(book As BookData, path As String)
        Using doc As SpreadsheetDocument = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook)
            Dim wbPart As WorkbookPart = doc.AddWorkbookPart()
            wbPart.Workbook = New S.Workbook()
            Dim sheets As S.Sheets = wbPart.Workbook.AppendChild(New S.Sheets())
            Dim id As UInteger = 1
            For Each data As SheetData In book.Sheets
                Dim wsPart As WorksheetPart = wbPart.AddNewPart(Of WorksheetPart)()
                Dim rows As New S.SheetData()
                Dim byRow As New SortedDictionary(Of Integer, SortedDictionary(Of Integer, Object))
                For Each kv As KeyValuePair(Of Long, Object) In data.Cells
                    Dim r As Integer = CInt(kv.Key \ (MaxCol + 1)), c As Integer = CInt(kv.Key Mod (MaxCol + 1))
                    If Not byRow.ContainsKey(r) Then byRow(r) = New SortedDictionary(Of Integer, Object)
                    byRow(r)(c) = kv.Value
                Next
                For Each rowKv As KeyValuePair(Of Integer, SortedDictionary(Of Integer, Object)) In byRow
                    Dim row As New S.Row() With {.RowIndex = CUInt(rowKv.Key)}
                    For Each cellKv As KeyValuePair(Of Integer, Object) In rowKv.Value
                        row.AppendChild(MakeCell(ColumnName(cellKv.Key) & rowKv.Key, cellKv.Value))
                    Next
                    rows.AppendChild(row)
                Next
                wsPart.Worksheet = New S.Worksheet(rows)
                sheets.AppendChild(New S.Sheet() With {.Id = wbPart.GetIdOfPart(wsPart), .SheetId = id, .Name = data.Name})
                id += 1UI
            Next
            wbPart.Workbook.Save()
        End Using
    End Sub

    Private Shared Function MakeCell(reference As String, v As Object) As S.Cell
        Dim cell As New S.Cell() With {.CellReference = reference}
        Select Case True
            Case TypeOf v Is Boolean
                cell.DataType = S.CellValues.Boolean
                cell.CellValue = New S.CellValue(If(CBool(v), "1", "0"))
            Case TypeOf v Is DateTime
                cell.CellValue = New S.CellValue(CDate(v).ToOADate().ToString(Globalization.CultureInfo.InvariantCulture))
            Case TypeOf v Is Byte, TypeOf v Is Short, TypeOf v Is Integer, TypeOf v Is Long, TypeOf v Is Single, TypeOf v Is Double, TypeOf v Is Decimal
                cell.CellValue = New S.CellValue(Convert.ToDouble(v).ToString("R", Globalization.CultureInfo.InvariantCulture))
            Case Else
                cell.DataType = S.CellValues.InlineString
                cell.InlineString = New S.InlineString(New S.Text(Convert.ToString(v)))
        End Select
        Return cell
    End Function
#End Region
End Class
