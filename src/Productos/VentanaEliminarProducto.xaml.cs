/*
 * Asks to confirm deleting a given number of items. The message grows louder above one item, and
 * confirming more than one needs a second Yes; Result and DialogResult report the choice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gestion4.Herramientas;

namespace Gestion4.Productos
{
    public partial class VentanaEliminarProducto : Window
    {
        public bool Result { get; private set; }

        /// <summary>
        /// With a count of zero or less, an error is shown and the text keeps its XAML content.
        /// With 1 the text is plain at size 30. Above 1 it is extra bold, size 50, white on red;
        /// for example, 3 gives "Eliminar 3 elementos? (!!!!)".
        /// </summary>
        public VentanaEliminarProducto(int cantidadElementos)
        {
            this.InitializeComponent();
            this.cantidadElementosEliminar = cantidadElementos;
            if (cantidadElementos <= 0)
            {
                Carteles.Error("EEROR FATAL VENTANA ELIMINAR ELEMENTOS: LISTA VACIA!!!");
                return;
            }
            if (cantidadElementos == 1)
            {
                this.MensajeTextBlock.Text = string.Format("Eliminar {0} elementos?", cantidadElementos);
                this.MensajeTextBlock.FontSize = 30.0;
                return;
            }
            this.MensajeTextBlock.Text = string.Format("Eliminar {0} elementos? (!!!!)", cantidadElementos);
            this.MensajeTextBlock.FontSize = 50.0;
            this.MensajeTextBlock.FontWeight = FontWeights.ExtraBold;
            this.MensajeTextBlock.Background = Brushes.Red;
            this.MensajeTextBlock.Foreground = Brushes.White;
        }

        /// <summary>
        /// For counts above 1 a second MessageBox must be answered Yes; answering No leaves this
        /// window open with Result unchanged.
        /// </summary>
        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.cantidadElementosEliminar > 1 && MessageBox.Show(string.Format("¿Deseas eliminar {0} elementos?", this.cantidadElementosEliminar), "Confirmación", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            this.Result = true;
            base.DialogResult = true;
            base.Close();
        }

        /// <summary>
        /// Sets Result to false and closes with DialogResult false.
        /// </summary>
        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = false;
            base.DialogResult = false;
            base.Close();
        }

        private int cantidadElementosEliminar;
    }
}
