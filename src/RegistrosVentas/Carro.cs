/*
 * Models a sale cart and writes it out as records. Carro holds a copied product list, a ticket
 * number and a timestamp, and it derives the total and the monthly table names.
 * RegistroSimple.GuardarRegistro first makes a per-day folder, then creates a text file named from
 * the cart's timestamp and appends the plain-text ticket from GenerarTicket.
 * GenerarTicketImpresionHTML separately renders a narrow printable HTML ticket to a fixed file and
 * opens it through the system shell. Both outputs read the cart's Fecha, Productos and Total at
 * call time, so changes made through Productos after construction are written as they stand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Gestion4.Caja;
using Gestion4.Herramientas;

namespace Gestion4.RegistrosVentas
{
    public class Carro
    {
        private List<ProductoCarro> productos = new();
        private DateTime fecha = DateTime.Now;
        private int numeroTicket = 1;

        /// <summary>
        /// Stamps the sale with DateTime.Now at construction and copies the list. Later adds or
        /// removes on the caller's list do not reach this cart, though the ProductoCarro items
        /// themselves are shared. A null list throws ArgumentNullException from the List copy
        /// constructor.
        /// </summary>
        public Carro(List<ProductoCarro> _productos, int _numeroTicket)
        {
            fecha = DateTime.Now;
            numeroTicket = _numeroTicket;
            productos = new List<ProductoCarro>(_productos);
        }

        /// <summary>
        /// Same as the other constructor but keeps the caller's timestamp. That timestamp decides
        /// the file name, the folder and the monthly table names derived later.
        /// </summary>
        public Carro(List<ProductoCarro> _productos, int _numeroTicket, DateTime _fecha)
        {
            fecha = _fecha;
            numeroTicket = _numeroTicket;
            productos = new List<ProductoCarro>(_productos);
        }

        /// <summary>
        /// Returns the cart's own list, not a copy, so changes made through it alter Total and
        /// every ticket produced afterwards.
        /// </summary>
        public List<ProductoCarro> Productos 
        { 
            get { return productos; } 
        }

        /// <summary>
        /// Recomputed on every read by summing each product's Total, and an empty cart gives 0. For
        /// example, lines of 3 and 4.5 give 7.5.
        /// </summary>
        public double Total
        {
            get
            {
                double total = 0;

                foreach (var producto in Productos)
                {
                    total += producto.Total;
                }

                return total;
            }
        }

        public DateTime Fecha
        {
            get { return fecha; }
        }

        public int NumeroTicket 
        {
            get { return numeroTicket; }
        }

        /// <summary>
        /// Joins "Ventas", the text Misc.MesEnTexto returns for the month, and the year. All carts
        /// of one month and year therefore map to the same name, and TablaRegistrosTickets differs
        /// only in its prefix.
        /// </summary>
        public string TablaRegistrosVentas
        {
            get
            {
                string resultado = $"Ventas{Misc.MesEnTexto(fecha.Month, true)}{Fecha.Year}";
                return resultado;
            }
        }

        public string TablaRegistrosTickets
        {
            get
            {
                string resultado = $"Tickets{Misc.MesEnTexto(Fecha.Month, true)}{Fecha.Year}";
                return resultado;
            }
        }
    }

    #region RegistroDeVentasPlain

    public class RegistroSimple
    {
        public RegistroSimple()
        {
        }

        /// <summary>
        /// Steps run in order: folder, empty file, ticket text. The first failing step returns
        /// false without undoing earlier ones, so a failure can leave an empty folder or file
        /// behind. A version of 1 or less gives the plain yyyy-MM-dd_HH-mm-ss.txt name. Version 3
        /// inserts " version 3" before .txt, which keeps two saves from the same second apart.
        /// </summary>
        public bool GuardarRegistro(Carro carro, int version = 1)
        {
            if (!CrearCarpetasRegistro(carro.Fecha))
            {
                return false;
            }

            string nombreArchivo = string.Empty;
            if (version > 1)
            {
                nombreArchivo = $"{carro.Fecha.ToString("yyyy-MM-dd_HH-mm-ss")} version {version}.txt";
            }
            else
            {
                nombreArchivo = carro.Fecha.ToString("yyyy-MM-dd_HH-mm-ss") + ".txt";
            }

            string pathArchivo = pathCarpetasRegistro(carro.Fecha) + "/" + nombreArchivo;


            bool resultadoCrearArchivo = Archivos.CrearArchivo(pathArchivo);

            if (!resultadoCrearArchivo)
            {
                return false;
            }


            string textoTicket = GenerarTicket(carro);
            bool resultadoAniadirTicket = Archivos.AniadirLineaArchivo(pathArchivo, textoTicket);

            if (!resultadoAniadirTicket)
            {
                return false;
            }


            return true;
        }
       public bool CrearCarpetasRegistro(DateTime fecha)
        {
            return Archivos.CrearCarpetaSiNoExiste(pathCarpetasRegistro(fecha));
        }
        /// <summary>
        /// Yields registros/year/month text/day relative to the working directory. The day is
        /// unpadded, so day 5 gives the folder "5", not "05".
        /// </summary>
        private string pathCarpetasRegistro(DateTime fecha)
        {
            string pathRaiz = "registros";
            int anio = fecha.Year;
            string mes = Misc.MesEnTexto(fecha.Month, true);
            int dia = fecha.Day;

            return Path.Combine(pathRaiz, anio.ToString(), mes, dia.ToString());
        }

        /// <summary>
        /// Produces a header, the timestamp as dd/MM/yyyy HH:mm:ss, and one "name : price *
        /// quantity = total" line per product, followed by the grand total. F2 follows the current
        /// culture, so a price of 1.5 prints as 1.50 or 1,50.
        /// </summary>
        public static string GenerarTicket(Carro carro)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Negocio");
            sb.AppendLine();
            sb.AppendLine($"Fecha: {carro.Fecha.ToString("dd/MM/yyyy HH:mm:ss")}");
            sb.AppendLine();
            sb.AppendLine("Productos:");
            
            foreach (var producto in carro.Productos)
            {
                sb.AppendLine($"{producto.Nombre} : {producto.Precio:F2} * {producto.Cantidad:F2} = {producto.Total:F2}");
            }

            sb.AppendLine();
            sb.AppendLine($"Total Final: {carro.Total:F2}");
            return sb.ToString();

        }

        /// <summary>
        /// Returns true once the file is written and the process is started. An exception from
        /// either step propagates to the caller.
        /// </summary>
        public bool GenerarTicketImpresionHTML(Carro carro, string titulo = "", string telefono = "", string direccion = "", int? numeroTicket = null)
        {

             // CSS braces are doubled because this is an interpolated string. A lone $ before a
             // value is a literal dollar sign. Address and phone lines are dropped when they are
             // null, empty or whitespace, and the number line is dropped when numeroTicket is
             // null. The date uses the invariant culture while prices use the current one.
             var html = $@"
                <!DOCTYPE html>
                <html lang='es'>
                <head>
                    <meta charset='UTF-8'>
                    <meta name='viewport' content='width=device-width, initial-scale=1.0'>
                    <title>Ticket</title>
                    <style>
                        body {{
                            font-family: Arial, sans-serif;
                            margin: 0;
                            padding: 0;
                            width: 45mm;
                            background-color: #f4f4f4;
                        }}
                        
                        .titulo{{
                            margin-top: 0 !important;
                        }}

                        .ticket {{
                            width: 100%;
                            background: white;
                            padding: 0;
                            box-sizing: border-box;
                        }}
                        .header, .footer {{
                            text-align: center;
                            margin-bottom: 10px;
                        }}
                        .header p {{
                            margin: 2px 0;
                            text-align: left;
                        }}
                        .content {{
                            display: flex;
                            flex-direction: column;
                            flex-wrap: wrap;
                        }}
                        .item {{
                            width: 100%;
                            display: flex;
                            flex-direction: column;
                            margin-bottom: 10px;
                        }}
                        .product {{
                            font-weight: bold;
                        }}
                        .details {{
                            display: flex;
                            justify-content: space-between;
                        }}
                        .quantity, .price, .subtotal {{
                            flex: 1;
                            justify-content: center;
                            text-align: center;
                        }}                    

                        .subtotal {{
                            text-align: right;
                            font-weight: bold;
                        }}
                    </style>
                </head>
                <body>
                    <div class='ticket'>
                        <div class='header'>
                            <h2 class='titulo'>{titulo}</h2>
                            {(string.IsNullOrWhiteSpace(direccion) ? "" : $"<p>Direccion: {direccion}</p>")}
                            {(string.IsNullOrWhiteSpace(telefono) ? "" : $"<p>Telefono: {telefono}</p>")}
                            <br>
                            {(numeroTicket == null ? "" : $"<p>N: {numeroTicket}</p>")}
                            <p>Fecha: {carro.Fecha.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)}</p>
                        </div>
                        <div class='content'>";

            // Cantidad prints with its default ToString while prices use F2. A quantity of 2
            // therefore shows as 2, and a price of 2 shows as $2.00.
            foreach (var producto in carro.Productos)
            {
                html += $@"
                            <div class='item'>
                                <div class='product'>{producto.Nombre}</div>
                                <div class='details'>
                                    <span class='price'>${producto.Precio.ToString("F2")}</span>
                                    <span class='quantity'>{producto.Cantidad.ToString()}</span>
                                    <span class='subtotal'>${producto.Total.ToString("F2")}</span>
                                </div>
                            </div>";
            }

            html += $@"
                        </div>
                        <div class='footer'>
                            <h3>Total: ${carro.Total.ToString("F2")}</h3>
                            <p>Gracias por su compra</p>
                        </div>
                    </div>
                </body>
                </html>";

            // The file name is fixed and relative, so each call overwrites the previous ticket in
            // the working directory. The shell then opens the file with whatever handles .html.
            string filePath = "TicketImpresion.html";
            File.WriteAllText(filePath, html);

            // Abrir el archivo HTML en el navegador predeterminado
            Process.Start(new ProcessStartInfo
            {
                FileName = filePath,
                UseShellExecute = true
            });

            return true;        
        }
    }

    #endregion
}
