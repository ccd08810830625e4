// Stand-in for Xamarin.Forms.Xaml (not the real package): attributes and markup extension types.
using System;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception innerException) : base(message, innerException) { }
    }
}

namespace Xamarin.Forms
{
    // {ConstraintExpression Type=RelativeToParent, Property=Width, Factor=0}
    public sealed class ConstraintExpression : Xaml.IMarkupExtension
    {
        public ConstraintType Type { get; set; }
        public string Property { get; set; }
        public double Factor { get; set; }
        public double Constant { get; set; }
        public string ElementName { get; set; }

        /// <summary>
        /// ElementName and serviceProvider are ignored here, so a RelativeToView expression names
        /// no view; Xamarin.Forms looks the view up by ElementName through the service provider.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return new Constraint { Type = Type, Property = Property, Factor = Factor, Constant = Constant };
        }
    }
}
