namespace Interfaces
{
    /// <summary>
    /// Display format for coordinates: decimal fractions of a degree, or degrees with minutes.
    /// </summary>
    public enum CoordinatesFormatEnum
    {
        ДолиГрадусов,
        ГрадусыИМинуты,
    }
}
