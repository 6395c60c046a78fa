/*
 * Cart screen of the till: its grid lists ProductoCarro rows, shown through a VisorTabla and
 * changed through an AccionesTablaCarro that wraps the same viewer. Products arrive by typing or
 * scanning a numeric code and pressing Enter, by picking one in a list dialog, or by creating one
 * by hand. Each of these paths adds through accionesTabla, then refreshes the viewer, selects the
 * affected row and scrolls it into view. Row commands edit a quantity or delete a row after
 * confirmation. The total action replaces the host window's content with a ControlTotal, and most
 * actions hand focus back to the search box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gestion4.Tablas;
using Gestion4.Productos;
using Gestion4.Herramientas;

namespace Gestion4.Caja
{
    public partial class ControlCarrito : UserControl
    {
        /// <summary>
        /// Parameterless commands that run the click handlers and keyboard shortcuts; created in
        /// configurarComandos.
        /// </summary>
        public ICommand CommandAgregarDeLista { get; private set; }
        public ICommand CommandAgregarManualmente { get; private set; }
        public ICommand CommandAtajoEditarCantidad { get; private set; }
        public ICommand CommandAtajoFocusEscanear { get; private set; }
        public ICommand CommandVerTotal { get; private set; }

        /// <summary>
        /// accionesTabla is built on this visor, so every handler that changes the cart through it
        /// follows up with visor refresh and selection calls.
        /// </summary>
        VisorTabla<ProductoCarro> visor;
        AccionesTablaCarro<ProductoCarro> accionesTabla;

        ProductosDB baseDatos;
        
        
        /// <summary>
        /// Row commands that take the row's indiceTabla; created in configurarTabla rather than
        /// configurarComandos.
        /// </summary>
        public ICommand ComandoEditarCantidad { get; private set; }
        public ICommand ComandoEliminar { get; private set; }



        /// <summary>
        /// Starts with an empty cart.
        /// </summary>
        public ControlCarrito() : this(new List<ProductoCarro>()) { }

        public Producto ProductoCreado = new Producto();

        Tabla tabla = new();

        public ControlCarrito(List<ProductoCarro> preset)
        {
            InitializeComponent();

            // Binding to itself lets the XAML reach the command properties; the double-click and
            // shortcut handlers also read their command back through this DataContext.
            this.DataContext = this;

            
            // The database must exist before configurarTabla, which hands it to
            // AccionesTablaCarro.
            baseDatos = new ("BaseDatos.db");
            
            configurarTabla(preset);

            configurarComandos();
            // Shortcut forwarding waits for Loaded because only then is the control hosted in a
            // window.
            this.Loaded += ControlCarrito_Loaded;
        }

        private void ControlCarrito_Loaded(object sender, RoutedEventArgs e)
        {
            TextoBuscador.Focus();
            
            var ventana = Window.GetWindow(this);

            // Copies the control's input bindings to the window so the shortcuts fire wherever
            // focus sits in the window, not only inside this control.
            foreach (var binding in this.InputBindings)
            {
                ventana.InputBindings.Add((InputBinding)binding);
            }
        }

        private void configurarTabla(List<ProductoCarro> preset)
        {
            // The grid is attached to the Tabla before the viewer is built on it, and the viewer
            // before the actions that wrap it.
            tabla.TablaElementos = TablaCarro;
            visor = new VisorTabla<ProductoCarro>(1000, tabla);
            accionesTabla = new AccionesTablaCarro<ProductoCarro>(visor,baseDatos);
            // Shows the preset rows, empty for the parameterless constructor.
            visor.Renderizar(preset);
            ComandoEditarCantidad = new RelayCommand<int>(accionEditarCantidad);
            ComandoEliminar = new RelayCommand<int>(accionEliminarProducto);

            // hacer que el scroll se pase al padre
            tabla.TablaElementos.PreviewMouseWheel += scrollTablaIgnorarAccion;
            
        }
        
        private void configurarComandos() {
            CommandAgregarDeLista = new RelayCommand(AccionAgregarDeLista);
            CommandAgregarManualmente = new RelayCommand(AccionAgregarManualmente);
            CommandVerTotal = new RelayCommand(AccionVerTotal);
            CommandAtajoEditarCantidad = new RelayCommand(AtajoRapidoEditarCantidad);
            CommandAtajoFocusEscanear = new RelayCommand(AtajoRapidoFocusEscanear);
        }

        /// <summary>
        /// These wrappers let the parameterless RelayCommands reuse the click handlers, which
        /// ignore the placeholder sender and arguments.
        /// </summary>
        private void AccionAgregarDeLista()
        {
            AgregarDeLista_Click(new object(), new RoutedEventArgs());
        }

        private void AccionAgregarManualmente()
        {
            AgregarManualmente_Click(new object(), new RoutedEventArgs());
        }

        private void AccionVerTotal()
        {
            VerTotal_Click(new object(), new RoutedEventArgs());
        }


        // hacer que el scroll en la tabla se propague al padre para que baje el cuadro de carro
        private void scrollTablaIgnorarAccion(Object sender, MouseWheelEventArgs e)
        {
            // An event that is already handled is left alone, so each wheel turn is forwarded to
            // the parent no more than once.
            if (!e.Handled)
            {
                // Handling the preview keeps the grid's own scroll viewer from consuming the
                // wheel.
                e.Handled = true;
                // hacer propagar el evento al elemento padre
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };
                (((Control)sender).Parent as UIElement)?.RaiseEvent(eventArg);
            }
        }
        // termina el scroll



        private void accionEditarCantidad(int indiceBinding)
        {
            // indiceBinding is a position in visor.Elementos; an index that fails the range check
            // only shows an error dialog.
            if(Misc.ListIntContieneIndiceFueraRango(new List<int> { indiceBinding }, visor.Elementos))
            {
                
                VentanaErrorAgregando _a = new VentanaErrorAgregando("ERROR EDITANDO CANTIDAD: NO HAY ELEMENTO SELECCIONADO O INDICE FUERA DE RANGO")
                {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Window.GetWindow(this)
                };
                
                _a.ShowDialog(); 
                return;
            }
            VentanaEditarCantidad v = new (visor.Elementos[indiceBinding])
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            
            // A cancelled dialog, or one that reports no success, leaves the cart unchanged and
            // just returns focus to the search box.
            if (v.ShowDialog() != true)
            {
                TextoBuscador.Focus();
                return;
            }
            if (!v.Exito)
            {
                TextoBuscador.Focus();
                return;
            }
            // A failed edit still refreshes and reselects, but skips scrolling.
            bool error=false;
                      
            if(!accionesTabla.EditarCantidadProductoCarro(indiceBinding,v.NuevaCantidad))
            {
              
                VentanaErrorAgregando _a = new VentanaErrorAgregando("ERROR EDITANDO CANTIDAD ELEMENTOS")
                {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Window.GetWindow(this)
                };
                
                _a.ShowDialog();
                error = true;
            }
            // Refresh, narrow the selection to the edited row, then refresh again.
            visor.Refrescar(true);
            visor.DeseleccionarElementos();
            visor.SeleccionarElementoPaginaActual(indiceBinding);
            visor.Refrescar(true);
            // bringFilaIntoView indexes the current page and can throw, so a failure is reported
            // instead of escaping the command.
            try{
                if(!error){
                    
                    bringFilaIntoView(indiceBinding);
                }
            }catch (Exception e)
            {
                
                Carteles.Error("EXCEPCION: " + e.Message);
            }
            TextoBuscador.Focus();
            
        }

        private void accionEliminarProducto(int indiceBinding)
        {
            if(Misc.ListIntContieneIndiceFueraRango(new List<int> { indiceBinding }, visor.Elementos))
            {
                
                VentanaErrorAgregando _a = new VentanaErrorAgregando("ERROR ELIMINANDO DE CARRO: NO HAY ELEMENTO SELECCIONADO O INDICE FUERA DE RANGO")
                {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Window.GetWindow(this)
                };
                
                _a.ShowDialog();
                return;
            }
            // Only an explicit Yes deletes; No or closing the box keeps the row untouched.
            if(MessageBox.Show($"DESEA ELIMINAR {visor.Elementos[indiceBinding].Nombre} DEL CARRO?", "ELIMINAR PRODUCTO", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            // EliminarElemento comes from the AccionesTabla base; on failure an error is shown,
            // but the selection is still cleared and the grid refreshed.
            if(!accionesTabla.EliminarElemento(indiceBinding))
            {
                VentanaErrorAgregando va = new ("ERROR ELIMINANDO PRODUCTO DE CARRO")
                {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Window.GetWindow(this)
                };
                va.ShowDialog();   
            }
            visor.DeseleccionarElementos();
            visor.Refrescar(true);
            
            TextoBuscador.Focus();
            
        }

        private void TextoBuscador_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (sender is TextBox textBoxBuscador)
            {
                // Only Enter with non-empty text triggers a lookup, so each code followed by Enter
                // adds one product.
                if (e.Key != Key.Enter)
                {
                    return;
                }
                if (textBoxBuscador.Text == "")
                {
                    return;
                }

                // Text that is not a whole number, such as 12a, shows an error and clears the box
                // for the next code.
                if (!long.TryParse(textBoxBuscador.Text, out var codigo))
                {
                    VentanaErrorAgregando va = new ($"ERROR: TEXTO INGRESADO '{textBoxBuscador.Text}' NO ES CODIGO!")
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Window.GetWindow(this)
                    };
                    va.ShowDialog();
                    TextoBuscador.Focus();
                    TextoBuscador.Text = string.Empty;
                    return;
                }
                // Checking the database here gives a specific not-found message;
                // AgregarProductoCarro looks the code up again itself.
                if (baseDatos.GetProductoByCodigo(codigo) == null)
                {
                    
                    VentanaErrorAgregando va = new ($"ERROR: PRODUCTO '{codigo}'NO ENCONTRADO!")
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Window.GetWindow(this)
                    };
                    va.ShowDialog();
                    TextoBuscador.Focus();
                    TextoBuscador.Text = string.Empty;
                    return;
                }
                
                    
                int resultado = -1;
                // Comparing with true counts both false and the null not-found result as failure;
                // the error is shown, yet any index reported in resultado is still used below.
                if (accionesTabla.AgregarProductoCarro(codigo, ref resultado) != true)
                {
                    Carteles.Error("ERROR: NO SE PUDO AGREGAR PRODUCTO AL CARRO");
                }

                // resultado stays -1 unless the add reported a row index, either a new row or the
                // existing row whose quantity rose.
                if (resultado != -1)
                {
                    visor.Refrescar(true);
                    visor.DeseleccionarElementos();

                    visor.SeleccionarElementoPaginaActual(resultado);

                    
                }
                visor.Refrescar(false);
                
                try{
                    if (resultado != -1)
                    {
                        bringFilaIntoView(resultado);
                    }
                }catch (Exception e1)
                {
                    
                    Carteles.Error("EXCEPCION: " + e1.Message);
                }
                // The box is cleared after every Enter that gets this far, whether the add worked
                // or not.
                textBoxBuscador.Text = string.Empty;
            }
            else
            {
                // Reached only if the handler is attached to something other than a TextBox.
                Carteles.Error("ERROR EDITANDO CANTIDAD: SENDER INCORRECTO");
            }
            
        }
        
        /// <summary>
        /// Needs at least one row. The total screen replaces this control inside the host
        /// VentanaCaja; under any other window nothing happens.
        /// </summary>
        private void VerTotal_Click(object sender, RoutedEventArgs e)
        {
            // Verificar si el carrito está vacío antes de mostrar el total
            if (visor.Elementos.Count == 0)
            {
                Carteles.Error("ERROR: CARRO VACIO NO SE PUEDE VER TOTAL"); 
                return;
            }

            var parentWindow = Window.GetWindow(this);

            if (parentWindow is VentanaCaja main)
            {
                main.ContentControl.Content = new ControlTotal(visor.Elementos);
            }
        }

        private void AgregarDeLista_Click(object sender, RoutedEventArgs e)
        {
            VentanaAgregarLista v = new ()
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Window.GetWindow(this)
            };
            // Proceeds only when the dialog returns true and also reports success.
            if (v.ShowDialog() != true)
            {
                return;
            }

            if (!v.Exito)
            {
                return;
            }

            try
            {
                int resultado=-1;
                // Uses the same path as scanning, so a product already in the cart has its
                // quantity raised by one instead of gaining a second row.
                if(accionesTabla.AgregarProductoCarro(v.ProductoElegido.Codigo,ref resultado) != true)
                {
                    Carteles.Error("ERROR: NO SE PUDO AGREGAR DE LISTA"); 
                }
                if(resultado != -1)
                {
                    visor.Refrescar(true);
                    visor.DeseleccionarElementos();

                    visor.SeleccionarElementoPaginaActual(resultado);

                    
                }
                visor.Refrescar(true);
                try{
                    if (resultado != -1)
                    {
                        bringFilaIntoView(resultado);
                    }
                }catch (Exception e1)
                {
                    
                    Carteles.Error("EXCEPCION: " + e1.Message);
                }
                
                
                
            }
            catch (Exception ex)
            {
                // Any exception from the add, refresh or selection steps ends here as a message
                // instead of escaping the command.
                Carteles.Error($"EXcepcion debug {ex}");
                
            }
            
            
        }
        
        /// <summary>
        /// Adds the product built in the dialog without a database lookup or duplicate check, so
        /// each confirmation adds a new row.
        /// </summary>
        private void AgregarManualmente_Click(object sender, RoutedEventArgs e)
        {
            VentanaAgregarManualmente v = new ()
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Window.GetWindow(this)
            };
            if (v.ShowDialog() != true)
            {
                return;
            }

            if (!v.Exito)
            {
                return;
            }

            
                int resultado = -1;
                if(!accionesTabla.AgregarProductoNoListadoCarro(v.ProductoCreado,ref resultado))
                {
                    Carteles.Error("ERROR: NO SE PUDO AGREGAR DE LISTA"); 
                }
                    
                 // Same refresh, select and scroll sequence as the other adding paths, run only
                 // when a row index came back.
                 if(resultado != -1)
                {
                    visor.Refrescar(true);
                    visor.DeseleccionarElementos();

                    visor.SeleccionarElementoPaginaActual(resultado);
                    
                    
                }
                visor.Refrescar(true);
                try{
                    if (resultado != -1)
                    {
                        bringFilaIntoView(resultado);
                    }
                }catch (Exception e1)
                {
                    
                    Carteles.Error("EXCEPCION: " + e1.Message);
                }
                
            
        }
        
        
        private void TablaCarro_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a selected row that is a Producto triggers the edit; since DataContext is this
            // control, the command ends in accionEditarCantidad with the row's indiceTabla.
            Producto? productoSeleccionado = TablaCarro.SelectedItem as Producto;
            if (productoSeleccionado != null)
            {
                // Obtener el comando desde el DataContext
                ControlCarrito? vm = DataContext as ControlCarrito;
                if (vm?.ComandoEditarCantidad != null && vm.ComandoEditarCantidad.CanExecute(productoSeleccionado.indiceTabla))
                {
                    vm.ComandoEditarCantidad.Execute(productoSeleccionado.indiceTabla);
                }
            }
        }
        
        private void AtajoRapidoEditarCantidad()
        {
            // Same edit path as the double-click, run from the keyboard shortcut on whatever row
            // is selected.
            Producto? productoSeleccionado = TablaCarro.SelectedItem as Producto;
            if (productoSeleccionado != null)
            {
                // Obtener el comando desde el DataContext
                ControlCarrito? vm = DataContext as ControlCarrito;
                if (vm?.ComandoEditarCantidad != null && vm.ComandoEditarCantidad.CanExecute(productoSeleccionado.indiceTabla))
                {
                    vm.ComandoEditarCantidad.Execute(productoSeleccionado.indiceTabla);
                }
            }
            
        }
        
        private void AtajoRapidoFocusEscanear()
        {
            
            // Lets the shortcut bring focus back to the search box so the next code can be typed
            // or scanned.
            TextoBuscador.Focus();
            
        }


        /// <summary>
        /// indice is a position in visor.ElementosPaginaActual; an out-of-range value throws, which
        /// every caller catches and reports.
        /// </summary>
        private void bringFilaIntoView(int indice)
        {
            ProductoCarro elemento = visor.ElementosPaginaActual[indice];
            // With row virtualization an off-screen row has no container yet, so this lookup
            // returns null.
            var row = (DataGridRow?)TablaCarro.ItemContainerGenerator.ContainerFromItem(elemento);
            if (row != null)
            {
                row?.BringIntoView();
            }
            else
            {
                // Scrolling to the item and forcing a layout pass creates its row, so the second
                // lookup can find it.
                TablaCarro.ScrollIntoView(elemento);
                TablaCarro.UpdateLayout();

                row = (DataGridRow?)TablaCarro.ItemContainerGenerator.ContainerFromItem(elemento);
                row?.BringIntoView();
            }
        }

        
    }
}
