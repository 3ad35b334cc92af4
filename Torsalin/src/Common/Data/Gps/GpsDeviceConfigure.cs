/*
 * Describes how to reach a GPS device: a serial port with speed, a Bluetooth address with PIN, or
 * another source type, plus a reconnection time. Equals and GetHashCode compare only the fields
 * that identify a device of its type. GetConfigElement writes the same per-type fields, and the
 * reconnection time, to an XML device element.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Torsalin.Interfaces.Logging;
using Torsalin.ReferenceCollector;

namespace Torsalin.Common.Data.Gps
{
  [DataContract]
  public class GpsDeviceConfigure
  {
    [DataMember]
    public GpsSourceType Type { get; set; }
    [DataMember]
    public string Port { get; set; }
    [DataMember]
    public int Speed { get; set; }
    [DataMember]
    public string BluetoothAddress { get; set; }
    [DataMember]
    public string BluetoothPin { get; set; }
    [DataMember]
    public int ReconnectionTime { get; set; }
    public GpsDeviceConfigure()
    {
      // Every new instance starts with a reconnection time of 3000, which GetConfigElement writes
      // out.
      ReconnectionTime = 3000;
    }
    public override bool Equals(object obj)
    {
      var device = obj as GpsDeviceConfigure;
      if (device == null)
        return false;
      // Configs of different types are never equal; for a type other than ComPort or Bluetooth, a
      // matching type alone means equal.
      if (this.Type == device.Type)
        switch (this.Type)
        {
          case GpsSourceType.ComPort:
            // Port comparison ignores case, so "com3" and "COM3" at the same speed are equal;
            // ReconnectionTime and the PIN are never compared.
            if (this.Port.ToUpper() == device.Port.ToUpper()
              && this.Speed == device.Speed)
              return true;
            return false;
          case GpsSourceType.Bluetooth:
            // Bluetooth devices match on address alone, compared case-sensitively.
            if (this.BluetoothAddress == device.BluetoothAddress)
              return true;
            return false;
          default:
            return true;
        }
      return false;
    }

    public override int GetHashCode()
    {
      // Hashes use the same fields as Equals, with Port upper-cased, so equal configs hash alike;
      // a null Port or address contributes 0.
      switch (this.Type)
      {
        case GpsSourceType.ComPort:
          return Type.GetHashCode() ^ (Port == null ? 0 : Port.ToUpper().GetHashCode()) ^ Speed;
        case GpsSourceType.Bluetooth:
          return Type.GetHashCode() ^ (BluetoothAddress == null ? 0 : BluetoothAddress.GetHashCode());
        default:
          return Type.GetHashCode();
      }
    }

    public string ToString1()
    {
      switch (this.Type)
      {
        case GpsSourceType.ComPort:
          // For example, a ComPort config gives text like GpsDevice 'ComPort COM3 9600'.
          return string.Format("GpsDevice '{0} {1} {2}'", Type.ToString(), Port, Speed);
        case GpsSourceType.Bluetooth:
          return string.Format("GpsDevice '{0} {1}'", Type.ToString(), BluetoothAddress);
        default:
          return string.Format("GpsDevice '{0}'", Type.ToString());
      }
    }
    public XElement GetConfigElement()
    {
      // Any exception while building the element is passed to the error log call below, and the
      // method then returns null.
      try
      {
        XElement device = null;
        switch (this.Type)
        {
          case GpsSourceType.ComPort:
            device = new XElement("device",
                     new XAttribute("Type", Type.ToString()),
                     new XAttribute("Port", Port),
                     new XAttribute("Speed", Speed.ToString()),
                     new XAttribute("ReconnectionTime", ReconnectionTime.ToString()));
            break;
          case GpsSourceType.Bluetooth:
            device = new XElement("device",
                     new XAttribute("Type", Type.ToString()),
                     new XAttribute("BluetoothAddress", BluetoothAddress),
                     new XAttribute("BluetoothPin", BluetoothPin),
                     new XAttribute("ReconnectionTime", ReconnectionTime.ToString()));
            break;
          default:
            device = new XElement("device",
              new XAttribute("Type", Type.ToString()),
              new XAttribute("ReconnectionTime", ReconnectionTime.ToString()));
            break;
        }
        return device;
      }
      catch(Exception ex)
      {
        RC.Get<ILog>().Error(ex);
      }
      return null;
    }
  }
}
