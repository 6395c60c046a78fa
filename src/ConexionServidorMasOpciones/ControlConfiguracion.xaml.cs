/*
 * Builds the settings screen for the ticket title, phone, address and whether to print the ticket
 * number. The constructor reads the stored ticket settings and app info from the SQLite store at
 * "Configuracion.db" and fills the controls. The save handler checks the three text fields, then
 * writes them to the same file through a new store object. Volver puts the home control back in
 * the main window.
 */
using Gestion4.ConfiguracionDB;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Gestion4
{
    public partial class ControlConfiguracion : UserControl
    {
		private Gestion4.ConfiguracionDB.ConfiguracionDBSQLite datosIniciales;

        public ControlConfiguracion()
        {
            InitializeComponent();
			this.DataContext = this;
			datosIniciales = new Gestion4.ConfiguracionDB.ConfiguracionDBSQLite("Configuracion.db");

			ConfiguracionTicket datosActuales = datosIniciales.ObtenerConfiguracion();

			// When no stored settings come back, the controls keep whatever values the markup gave
			// them.
			if (datosActuales != null)
			{
				TextoTitulo.Text = datosActuales.Titulo;
				TextoTelefono.Text = datosActuales.Telefono;
				TextoDireccion.Text = datosActuales.Direccion;
				CheckboxImprimirNumeroTicket.IsChecked = datosActuales.ImprimirNumeroTicket;
			}

			AppInfo info = datosIniciales.ObtenerAppInfo();

			if(info != null)
			{
				textoVersion.Text = "Version: " + info.Version;
				textoInstanciaId.Text = info.InstanciaId;
			}
		}

        private void Volver(object sender, RoutedEventArgs e)
        {
            MainWindow ventana = Application.Current.MainWindow as MainWindow;
            // If the main window is not a MainWindow, the click does nothing.
            if (ventana != null)
            {
                ventana.ContentControl.Content = new ControlHome();
            }
        }

		private void botonGuardarConfiguracion_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			string titulo = TextoTitulo.Text;
			string telefono = TextoTelefono.Text;
			string direccion = TextoDireccion.Text;
            // Requires at least one character, each an ASCII letter, digit, whitespace, comma, dot
            // or hyphen; an empty field fails, and so does "Peña" because ñ is outside a-z.
            string patronValidoTexto = @"^[a-zA-Z0-9\s,.\-]+$";
			// An indeterminate checkbox (null) is stored as false.
			bool imprimirNumeroTicket = CheckboxImprimirNumeroTicket.IsChecked ?? false;

			// Checks run in the order title, phone, address; the first failing field shows its
			// error and ends the save, so nothing is written.
			if (!System.Text.RegularExpressions.Regex.IsMatch(titulo, patronValidoTexto))
			{
                Gestion4.Herramientas.Carteles.Error("El título contiene caracteres no permitidos. Solo se permiten letras, números, espacios, comas, puntos y guiones.");
				return;
			}
			if (!System.Text.RegularExpressions.Regex.IsMatch(telefono, patronValidoTexto))
			{
				Gestion4.Herramientas.Carteles.Error("El teléfono contiene caracteres no permitidos. Solo se permiten letras, números, espacios, comas, puntos y guiones.");
				return;
			}
			if (!System.Text.RegularExpressions.Regex.IsMatch(direccion, patronValidoTexto))
			{
				Gestion4.Herramientas.Carteles.Error("La dirección contiene caracteres no permitidos. Solo se permiten letras, números, espacios, comas, puntos y guiones.");
				return;
			}

			Gestion4.ConfiguracionDB.ConfiguracionTicket infoGuardada = new Gestion4.ConfiguracionDB.ConfiguracionTicket(titulo, telefono, direccion, imprimirNumeroTicket);
			Gestion4.ConfiguracionDB.ConfiguracionDBSQLite guardadoDatos = new Gestion4.ConfiguracionDB.ConfiguracionDBSQLite("Configuracion.db");

			if(guardadoDatos.GuardarConfiguracion(infoGuardada))
			{
				Gestion4.Herramientas.Carteles.Exito("Los datos de configuración se han guardado correctamente.");
			} else
			{
				Gestion4.Herramientas.Carteles.Error("Error al guardar la configuración. Por favor, inténtelo de nuevo.");
			}
		}
	}
}
