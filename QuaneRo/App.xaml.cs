using System.Windows;

namespace QuaneRo
{
    public partial class App : Application
    {
    }
}
