/*
 * Main window code-behind whose constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;

namespace Teldalia.TrafficLane.Client
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
