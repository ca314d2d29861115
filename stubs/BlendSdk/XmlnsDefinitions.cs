// Stand-in for the Blend SDK: maps its two XAML namespaces onto the stand-in's CLR namespaces.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Drawing.Core")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/controls", "Microsoft.Expression.Controls")]
