/*
 * Declares an empty settings class with only a parameterless constructor.
 */
namespace SOLMEREX.Models
{
    public class FormGenSettings
    {
        public FormGenSettings() { }
    }
}
