/*
 * Reads, builds and writes text packets made of Name:Value header lines ended by a blank line, and
 * stores their fields in a Hashtable. GetFromStream and GetFromBytes cut incoming text on "\n\n",
 * keep an unfinished tail in a static buffer between calls, and parse each complete piece with the
 * text constructor. ToString writes fields back out, escaping newlines and turning other objects
 * into base64 XML, and GetObject reverses that. ISPError holds a status code with an optional
 * parameter and its user-facing text.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using Torsalin.ReferenceCollector;
using Torsalin.Interfaces.Logging;

namespace Interfaces
{
	public class ISPacketCommand : Hashtable
	{
		/// <summary>
		/// Reads until the buffered text ends with "\n\n" or the stream ends, then splits it into packets. Text after
		/// the last separator stays in the static PrevCache, which GetFromBytes shares. That text
		/// is prepended to the next read.
		/// </summary>
		public static ISPacketCommand[] GetFromStream(Stream Stream) 
		{
			byte[] AllBts = new byte[256];
            int Len = 256;
            var prev = PrevCache;
            do
            {
                Len = Stream.Read(AllBts, 0, AllBts.Length);
                if (Len > 0) prev.Append(Encoding.Default.GetString(AllBts, 0, Len));
                else break;
            }
            while (prev.Length < 2 || prev[prev.Length - 1] != '\n' || prev[prev.Length - 2] != '\n');
            String All = prev.ToString();
            // RemoveEmptyEntries drops empty pieces, so a run of four newlines does not produce an
            // empty packet.
            String[] Pieces = All.Split(new String[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);

            var rez = new ISPacketCommand[Pieces.Length];
            var frez = Pieces.Length;
            PrevCache.Length = 0;
            // Example: "A:1\n\nB:2" splits into "A:1" and "B:2". Because it does not end in a
            // blank line, only "A:1" is parsed and "B:2" waits in PrevCache. rez keeps
            // Pieces.Length slots, so its last slot stays null when a tail is held back.
            if (!All.EndsWith("\n\n") && Pieces.Length > 0)
            {
                --frez;
                PrevCache.Append(Pieces[Pieces.Length - 1]);
            }

            for (int I = 0; I < frez; I++)
                rez[I] = new ISPacketCommand(Pieces[I]);
            return rez;
		}

        /// <summary>
        /// Shared by every caller of GetFromStream and GetFromBytes in the process; it holds at
        /// most the text of one unfinished packet.
        /// </summary>
        private static StringBuilder PrevCache = new StringBuilder();
        /// <summary>
        /// Caches one XmlSerializer per type; only GetObject fills it.
        /// </summary>
        private static Dictionary<Type, XmlSerializer> SerializerHash = new Dictionary<Type, XmlSerializer>(); 

        /// <summary>
        /// Splits a block already received, the same way GetFromStream does. The result has exactly
        /// as many entries as there are complete packets, and may be empty.
        /// </summary>
        public static ISPacketCommand[] GetFromBytes(byte[] AllBts, int Len)
        {
            var prev = PrevCache;
            prev.Append(Encoding.Default.GetString(AllBts, 0, Len));
            String All = prev.ToString();
            String[] Pieces = All.Split(new String[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
            int frez = Pieces.Length;
            prev.Length = 0;
            if (!All.EndsWith("\n\n") && Pieces.Length > 0)
            {
                --frez;
                prev.Append(Pieces[Pieces.Length - 1]);
            }
            var rez = new ISPacketCommand[frez];
            for (int I = 0; I < frez; I++)
                rez[I] = new ISPacketCommand(Pieces[I]);
            return rez;
        }
        /// <summary>
        /// Pars alternates keys and values, so an odd count makes Pars[x + 1] go out of range. Keys
        /// go through the base object indexer, so values are stored as given, not as strings.
        /// </summary>
        public ISPacketCommand(String CommandType, params Object[] Pars)
        {
            this["Command-Type"] = CommandType;
            for (int x = 0; x < Pars.Length; x += 2)
                this[Pars[x]] = Pars[x + 1];
        }
		/// <summary>
		/// Text containing a colon is read as lines split at their first colon, so
		/// "Command-Type:Ping\nId:7" gives two fields. Lines with no colon, or starting with one,
		/// are skipped, and a repeated name makes Add throw. Text with no colon becomes the
		/// Command-Type on its own.
		/// </summary>
		public ISPacketCommand(String Text)
		{
            if (Text.Contains(":"))
            {
                String[] Pieces = Text.Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String Pair in Pieces)
                {
                    int Poz = Pair.IndexOf(':');
                    if (Poz > 0)
                    {
                        String Name = Pair.Substring(0, Poz);
                        String Value = Pair.Substring(Poz + 1);
                        Add(Name, Value);
                    }
                }
            }
            else this["Command-Type"] = Text;
        }

		/// <summary>
		/// Every line must contain a colon, since IndexOf then returns -1 and Substring(0, -1)
		/// throws. The literal backslash-n sequences written by EncodeString are turned back into
		/// newlines.
		/// </summary>
		public ISPacketCommand(byte[] Bytes)
		{
			String All = Encoding.Default.GetString(Bytes);
			String[] Pieces = All.Split(new String[] {"\n"}, StringSplitOptions.RemoveEmptyEntries);
			foreach(String Pair in Pieces)
			{
				int Poz = Pair.IndexOf(':');
                String Name = Pair.Substring(0, Poz);
                String Value = Pair.Substring(Poz + 1);
                Value = Value.Replace("\\n", "\n");
                Add(Name, Value);
			}
		}

        public ISPacketCommand() { }

		/// <summary>
		/// Hides the object indexer for string keys. Reads return the stored object's ToString, or
		/// null when the key is absent.
		/// </summary>
		public new String this[String key]
		{
			get {Object O = base[key]; if (O != null) return O.ToString(); else return null;}
			set {base[key] = value;}
		}

        /// <summary>
        /// Stores the object itself, so ToString later serializes it unless it is a string or value
        /// type.
        /// </summary>
        public void SetField(String Name, Object Value)
        {
            base[Name] = Value;
        }
		
		/// <summary>
		/// Removes any stored Content-Length field from the table itself, then writes each field as
		/// key:value plus a newline, followed by a closing blank line. A Content-Length line goes
		/// first, counting the characters of the whole result including its own 22 characters. For
		/// a single field "Command-Type:Ping" the body is 19 characters, which gives
		/// "Content-Length: 00041". Field order follows Hashtable enumeration.
		/// </summary>
		public override string ToString()
		{
			if (this.ContainsKey("Content-Length")) 
				this.Remove("Content-Length");
			StringBuilder sb = new StringBuilder();
			foreach (DictionaryEntry de in this) 
                sb.Append(de.Key?.ToString() + ":" + EncodeString(de.Value) + "\n");

            sb.Append("\n");
			String startstring = "Content-Length: 00000\n";
            startstring = startstring.Replace("00000", (sb.Length + startstring.Length).ToString("00000"));
            sb.Insert(0, startstring);
			return sb.ToString();
		}

        /// <summary>
        /// Strings and value types use ToString with newlines escaped as backslash-n. Other objects
        /// become their type's full name, the 0x1E separator and base64 of their XML, falling back
        /// to Convert.ToString when serialization throws. Null yields an empty string.
        /// </summary>
        private string EncodeString(object obj)
        {
            if ((obj is string) || ((obj != null) && obj.GetType().IsValueType))
            {
                return obj.ToString().Replace("\n", "\\n");
            }
            else if (obj != null)
            {
                try
                {
                    XmlSerializer x = new XmlSerializer(obj.GetType());
                    using (MemoryStream ms = new MemoryStream())
                    {
                        x.Serialize(ms, obj);
                        return obj.GetType().ToString() + "\x1E" + Convert.ToBase64String(ms.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    RC.Get<ILog>().Error(ex);
                    return Convert.ToString(obj);
                }
            }
            return Convert.ToString(obj);
        }

        /// <summary>
        /// Returns -1 when the field is missing; a value that is not an integer makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public int GetInteger(string HeaderName)
		{
			Object obj = this[HeaderName];
			if (obj != null)
				return Convert.ToInt32(obj);
			else return -1;
		}
		/// <summary>
		/// Returns a value only when GetObject restores an Array; otherwise null.
		/// </summary>
		public byte[] GetByteArray(string HeaderName)
		{
			Object obj = this.GetObject(HeaderName);
			if ((obj != null) && (obj is Array))
				return (byte[])obj;
			else return null;
		}

		/// <summary>
		/// Expects the form produced by EncodeString: type name, 0x1E, then base64 XML. Returns
		/// null when the field is missing, the type name contains a comma or does not resolve, or
		/// decoding throws; the last two cases are logged.
		/// </summary>
		public Object GetObject(String Header) 
		{
			if (!this.ContainsKey(Header)) 
				return null;
            String[] Pieces = this[Header].Split('\x1E');
            try
            {
                // EncodeString пишет имя типа без имени сборки, поэтому тип ищется только в этой сборке и в mscorlib
                var t = Pieces[0].IndexOf(',') < 0 ? System.Type.GetType(Pieces[0]) : null;
                if (t != null)
                {
                    MemoryStream ms = new MemoryStream();
                    using (ms)
                    {
                        var bf = Convert.FromBase64String(Pieces[1]);
                        ms.Write(bf, 0, bf.Length);
                        ms.Seek(0, SeekOrigin.Begin);
                        XmlSerializer x = null;
                        if (SerializerHash.ContainsKey(t))
                            x = SerializerHash[t];
                        else SerializerHash[t] = x = new XmlSerializer(t);
                        return x.Deserialize(ms);
                    }
                }
                else
                {
                    RC.Get<ILog>().Warn("ISPacketCommand.GetObject не распознал тип " + Pieces[0]);
                    return null;
                }
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error(ex);
                return null;
            }
		}

        private ISPError _ISPError = null;
        /// <summary>
        /// Parsed lazily from the Error-Information field and then cached; only the setter replaces
        /// the cached value. Plain text is parsed by ISPError(String), and text holding 0x1E is
        /// deserialized through GetObject.
        /// </summary>
        public ISPError ISPError
        {
            get
            {
                if (_ISPError == null)
                {
                    if (this.ContainsKey("Error-Information"))
                    {
                        String s = this["Error-Information"];
                        _ISPError = s.IndexOf('\x1E') < 0 ? new ISPError(s) : (ISPError)this.GetObject("Error-Information");
                        return _ISPError;
                    }
                    else
                        return null;
                }
                else
                    return _ISPError;
            }
            // Writes the Error:Parameter text form, so a fresh packet's getter reads it back
            // through the string constructor, with the parameter as a string.
            set
            {
                _ISPError = value;
                if (value != null)
                    this["Error-Information"] = value.ToString();
                else
                    this.Remove("Error-Information");
            }
        }
	}

    

    public class ISPError
    {
        public ISErrorEnum Error;
        public Object Parameter;
        public ISPError() { }
        public ISPError(ISErrorEnum Err, Object Param)
        {
            this.Error = Err;
            this.Parameter = Param;
        }
        /// <summary>
        /// Splits on every colon but keeps only the first two pieces, so "PortDamaged" gives no
        /// parameter and "NothingToSend:a:b" keeps "a". An unknown code name makes Enum.Parse
        /// throw.
        /// </summary>
        public ISPError(String Data)
        {
            String[] Pieces = Data.Split(new Char[] { ':' });
            this.Error = (ISErrorEnum)Enum.Parse(typeof(ISErrorEnum), Pieces[0]);
            if (Pieces.Length > 1) this.Parameter = Pieces[1];
        }
        public override string ToString()
        {
            return Error.ToString() + (Parameter == null ? "" : (":" + Parameter.ToString()));
        }
        /// <summary>
        /// Maps each listed code to a message for the user and falls back to the code's name. The
        /// size-limit message appends the parameter followed by the byte unit.
        /// </summary>
        public string GetErrorMessage()
        {
            switch (Error)
            {
                case ISErrorEnum.NoRouteToAbonent: return "Не установлены параметры связи с абонентом";
                case ISErrorEnum.ChannelNotSupportOperation: return "Операция не поддерживается данным типом канала передачи данных";
                case ISErrorEnum.ChannelIsBusyNow: return "Устройство занято выполнением другой операции";
                case ISErrorEnum.OperationNotSupportsRetranslator: return "Операция не работает при ретрансляции";
                case ISErrorEnum.NothingToSend: return "Нет данных для отправки!";
                case ISErrorEnum.NoConnectToMaxModule: return "Нет соединения с модулем передачи данных";
                case ISErrorEnum.DeviceNotResponding: return "Устройство не отвечает";
                case ISErrorEnum.DeviceResponding: return "Устройство отвечает";
                case ISErrorEnum.PortDamaged: return "Порт вышел из строя";
                case ISErrorEnum.NoChannelsSelected: return "Не выбраны каналы передачи";
                case ISErrorEnum.NoPrimoryOrSecondaryChannelSet: return "Не установлены основной и резервный канал передачи";
                case ISErrorEnum.DataSizeIsTooBigWhenIncomingRequest: return "Не все запрошенные данные были отправлены, не удается отправить все данные за один запрос. Ограничение: " + (Parameter != null ? Parameter.ToString() + " байт" : "");
                case ISErrorEnum.ChannelAddressUnknown: return "Не указан номер внутри сети (телефон, IP-адрес)";
                case ISErrorEnum.DataUnParsed: return "Внимание!! Данные не разобраны!!";
                default: return Error.ToString();
            }
        }
    }


}
