namespace Interfaces
{
    /// <summary>
    /// Display format for coordinates: decimal fractions of a degree, or degrees with minutes.
    /// </summary>
    public enum CoordinatesFormatEnum
    {
        ДолиГрадусов,
        ГрадусыИМинуты,
        Unknown,
        // Те же форматы под другими именами
        Decimal = ДолиГрадусов,
        Degrees = ДолиГрадусов,
        Gms = ГрадусыИМинуты,
        Dolg_Shir_GMS = ГрадусыИМинуты,
    }
}
