/*
 * Declares IBorrarVentaServiceSQLite with no members and RegistroDeVentas4, a class with only an
 * empty constructor.
 */
using System;
using System.Collections.Generic;
using Gestion4.Caja;
using Gestion4.Herramientas;

namespace Gestion4.RegistrosVentas
{
    public interface IBorrarVentaServiceSQLite
    {
    }

    public class RegistroDeVentas4
    {
        public RegistroDeVentas4()
        {
        }
    }
}
