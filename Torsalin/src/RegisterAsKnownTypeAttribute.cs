using System;

namespace Torsalin
{
   /// <summary>Помечает тип контракта данных, передаваемый через WCF как известный тип.</summary>
   [AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
   public sealed class RegisterAsKnownTypeAttribute : Attribute
   {
   }
}
