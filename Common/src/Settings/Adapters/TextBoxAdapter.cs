/*
 * Declares an empty adapter class with only a parameterless constructor.
 */
namespace Common.Settings.Adapters
{
    public class TextBoxAdapter
    {
        public TextBoxAdapter()
        {
        }
    }
}
