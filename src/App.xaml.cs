using System.Windows;

namespace RalvaTia
{
    public partial class App : Application
    {
    }
}
