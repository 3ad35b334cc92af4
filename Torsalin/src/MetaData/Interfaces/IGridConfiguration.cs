namespace Torsalin.MetaData.Interfaces
{
    /// <summary>
    /// Конфигурация грида (GridDefinition), на которую ссылается SelectionBoxVisualizer.
    /// </summary>
    public interface IGridConfiguration : IConfiguration
    {
    }
}
