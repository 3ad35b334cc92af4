using System;
using Common.Editor.Controls;

namespace Data.Gis.Model.BaseObject
{
    /// <summary>
    /// Точка с географическими координатами в долях градуса
    /// </summary>
    public class GPSPoint
    {
        /// <summary>
        /// Текст координаты LatOrLon ("lat" - широта, иначе долгота). DMSSHORT - градусы, минуты и
        /// секунды (55°30΄00˝), другие форматы - доли градуса с шестью знаками.
        /// </summary>
        public static string GetFormatString(string Format, double Lat, double Lon, string LatOrLon)
        {
            bool isLat = string.Equals(LatOrLon, "lat", StringComparison.OrdinalIgnoreCase);
            double value = isLat ? Lat : Lon;
            if (string.Equals(Format, "DMSSHORT", StringComparison.OrdinalIgnoreCase))
                return CoordinateTextBox.DecToGMS_W_Ap_3(value, isLat ? CoordinateType.Shirota : CoordinateType.Dolgota);
            return value.ToString("0.000000");
        }
    }
}
