using System.Diagnostics.CodeAnalysis;

namespace Torsalin.Common.Management
{
    /// <summary>
    /// The plural name is kept though this is not a flags enum. Enabled is the zero member, so an
    /// unset value reads as Enabled.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
    public enum ManagementOptions
    {
        /// <summary>
        /// Управление разрешено. Обьект создан/регистрируется и доступет для управления
        /// </summary>
        Enabled,
        /// <summary>
        /// Управление запрещено для обьекта. Обьект не создан/не регистрируется
        /// </summary>
        Disabled,
    }
}
