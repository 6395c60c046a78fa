/*
 * Shows a warning message in a modal window with yes and no buttons, and reports the choice both
 * through Result and through DialogResult, which WPF returns from ShowDialog.
 */
using System.Windows;
using Gestion4.Herramientas;


namespace Gestion4
{
    /// <summary>
    /// Lógica de interacción para VentanaAdvertenciaSeria.xaml
    /// </summary>
    public partial class VentanaAdvertenciaSeria : Window
    {
        public bool Result { get; private set; }

        public VentanaAdvertenciaSeria(string mensaje)
        {
            InitializeComponent();
            this.DataContext = this;

            MensajeTextBlock.Text = mensaje;
            ventana.Title = "Advertencia";
        }

        private void YesButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Result = true;
            // Set before Close so the caller can read the choice once the window shuts.
            this.DialogResult = true;
            Close();
        }

        private void NoButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Result = false;
            this.DialogResult = false;
            Close();
        }
    }
}
