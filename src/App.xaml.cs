using System.Windows;

namespace Gestion4
{
    public partial class App : Application
    {
    }
}
