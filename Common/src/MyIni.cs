namespace Common
{
  using System;
  using System.Windows.Forms;
  using System.Xml;
  using Sets;
  using System.Drawing;
  using Common.Security;

  public static class MyIni
  {
    /// <summary>
    /// Параметр IniFilename - имя файла который будет создаватся и сохранятся после закрытия приложения.
    /// </summary>
    private static string IniFileName = "ini";

    /// <summary>
    /// Имя тэга всех тэгов корневой системы ini файла.
    /// </summary>
    private static string IniTagName = "ini";

    /// <summary>
    /// Имя тэга папки для сохранения местоположения и размера
    /// </summary>
    private static string LSTagName = "SizeLocation";

    /// <summary>
    /// Имя тэга в котором храниться основная строка соединения с БД
    /// </summary>
    private static string AtbConnStr = "ConnectionString";

    /// <summary>
    ///  Основная строка соединения с БД
    /// </summary>
    private static string _connStr = null;

    /// <summary>
    /// Имя тэга в котором храниться дополнительная строка соединения с БД
    /// </summary>
    private static string AtbMirrorConnStr = "MirrorConnectionString";

    /// <summary>
    /// Дополнительная строка соединения с БД
    /// </summary>
    private static string _mirrorConnStr = null;

    /// <summary>
    /// документ с атрибутами
    /// </summary>
    private static XmlDocument doc = null;

    /// <summary>
    /// Метод инициализации данного класса. Он должен вызываться перед всеми другими 
    /// методами данного класса.
    /// </summary>
    public static void InitInstance()
    {
      try
      {
        doc = XMLService.GetXML("ini");
      }
      catch (Exception)
      {
        MessageBox.Show(GlobSet.CMFC.TheForm, "Ошибка загрузки " + IniFileName, "MyIni - Ошибка",
            MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Метод возвращает значение указанного аттрибута
    /// </summary>
    /// <param name="ParamName">Имя параметра</param>
    /// <returns>Строка содержаая значение аттрибута</returns>
    /// 
    public static string ReadIniVal(string ParamName)
    {
      if (doc == null) return null;
      XmlNodeList nodeList = doc.GetElementsByTagName(IniTagName);
      try
      {
        if (nodeList[0].Attributes[ParamName]!=null)
        {
          string val = Convert.ToString(nodeList[0].Attributes[ParamName].Value);
          // Encrypted values look like "enc:" + 8-character salt + Base64 ciphertext, so the
          // ciphertext begins at index 12.
          if  (val.StartsWith("enc:")) //Шифрованное значение
          {
            string salt = val.Substring(4, 8); //сначала 4 символа возвращаем, следующие 8 - соль ключа, затем добавляем зашифрованное
            // A malformed value (too short, bad Base64, failed decode) throws and is turned into a
            // null return by the catch below.
            val = MyCoding.DecodeBytes(Convert.FromBase64String(val.Substring(12, val.Length - 12)), "ENCRYPTION_KEY_PLACEHOLDER", salt);
            return val;            
          }
          else
            return val;
        }
        else return null;
      }
      catch (Exception)
      {
        // Any failure, including a missing ini root tag, reads as an absent value.
        return null;
      }
    }

    /// <summary>
    /// Меняем значение аттрибута в ini-файле (без шифрования)
    /// </summary>
    /// <param name="ParamName"></param>
    /// <param name="Val"></param>
    public static void WriteIniVal(string ParamName, string Val)
    {
      WriteIniVal(ParamName, Val, false);
    }

    /// <summary>
    /// Меняем значение аттрибута в ini-файле
    /// </summary>
    /// <param name="ParamName"></param>
    /// <param name="Val"></param>
    public static void WriteIniVal(string ParamName, string Val, bool IsEncoded)
    {
      if (doc == null) return;
      XmlNodeList nodeList = doc.GetElementsByTagName(IniTagName);
      try
      {
        // Empty or null values are never encrypted, so clearing a setting writes it as plain text.
        if (!IsEncoded || string.IsNullOrEmpty(Val))
        {
          // Only sets an existing attribute; an unknown ParamName throws and is reported as a save
          // error instead of adding it.
          nodeList[0].Attributes[ParamName].Value = Val;
        }
        else  //если надо шифровать
        {            
          // Salt length is set to 8 before each encryption because ReadIniVal takes exactly 8
          // characters after "enc:".
          MyCoding.SaltLength = 8;
          string salt = MyCoding.GetNewSalt();
          string ct = Convert.ToBase64String(MyCoding.EncodeString(Val, "ENCRYPTION_KEY_PLACEHOLDER", salt));
          // Example: salt "abcdefgh" and ciphertext "Zm9v" are stored as "enc:abcdefghZm9v".
          nodeList[0].Attributes[ParamName].Value = "enc:" + salt + ct;
        }

      }
      catch (Exception)
      {
        MessageBox.Show(GlobSet.CMFC.TheForm, "Ошибка сохранения " + IniFileName, "MyIni - Ошибка",
            MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Сохранение местоположения и размера
    /// </summary>
    /// <param name="valFormName">Имя формы</param>
    /// <param name="valBounds">Размер</param>
    public static void SaveLoacationSize(string valFormName, Rectangle valBounds)
    {
      if (doc != null)
      {
        XmlNode newChild;

        // Matches entries by the Name attribute; the first matching SL element is updated in
        // place.
        foreach (XmlNode child in doc.GetElementsByTagName("SL"))
        {
          if (child.Attributes["Name"].Value == valFormName)
          {
            // Stored as "width;height" and "x;y", e.g. a 800x600 form at 10,20 becomes "800;600"
            // and "10;20".
            child.Attributes["Size"].Value = Convert.ToString(valBounds.Width) + ";" + Convert.ToString(valBounds.Height);
            child.Attributes["Location"].Value = Convert.ToString(valBounds.X) + ";" + Convert.ToString(valBounds.Y);
            return;
          }
        }

        newChild = doc.CreateNode(XmlNodeType.Element, "", "SL", "");

        newChild.Attributes.Append(doc.CreateAttribute("Name"));
        newChild.Attributes.Append(doc.CreateAttribute("Size"));
        newChild.Attributes.Append(doc.CreateAttribute("Location"));

        newChild.Attributes["Name"].Value = valFormName;
        newChild.Attributes["Size"].Value = Convert.ToString(valBounds.Width) + ";" + Convert.ToString(valBounds.Height);
        newChild.Attributes["Location"].Value = Convert.ToString(valBounds.X) + ";" + Convert.ToString(valBounds.Y);

        XmlNodeList list = doc.GetElementsByTagName(LSTagName);        
        // If there is no SizeLocation element the new entry is created but never attached, so
        // nothing is kept.
        if (list.Count > 0)
          list[0].AppendChild(newChild);        
      }
    }

    /// <summary>
    /// Востановление местоположения и размера
    /// </summary>
    /// <param name="valFormName">Имя формы</param>
    /// <returns></returns>
    public static FormSL LoadLoacationSize(string valFormName)
    {
      // Returns null when the document is not loaded or the form has no saved entry.
      if (doc != null)
        foreach (XmlNode child in doc.GetElementsByTagName("SL"))
        {
          if (child.Attributes["Name"].Value == valFormName)
          {
            FormSL f = new FormSL();

            f.fName = valFormName;

            String[] l = child.Attributes["Size"].Value.Split(';');

            // Convert.ToInt16 limits each value to -32768..32767; a larger or non-numeric stored
            // value throws out of this method.
            f.fSize.Width = Convert.ToInt16(l[0]);
            f.fSize.Height = Convert.ToInt16(l[1]);

            l = child.Attributes["Location"].Value.Split(';');

            f.fLocation.X = Convert.ToInt16(l[0]);
            f.fLocation.Y = Convert.ToInt16(l[1]);

            f.isEmpty = false;
            return f;
          }
        }
      return null;
    }
  }

  /// <summary>
  /// Saved bounds of one form; isEmpty is set to false only when filled from a stored entry.
  /// </summary>
  public class FormSL
  {
    public bool isEmpty;
    public string fName;
    public Point fLocation;
    public Size fSize;
  }
}
