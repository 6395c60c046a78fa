using System;
using System.Collections.Generic;
using Gestion4.Caja;
using Gestion4.Herramientas;

namespace Gestion4.RegistrosVentas
{
    public interface IGuardarInformacionVentaSQLite
    {
        int Guardar(Carro carro);
    }

    public interface IGuardarDetalleVentaSQLite
    {
        void Guardar(Carro carro, int numeroTicket);
    }

    public interface IGuardarVentaSQLite
    {
        bool Guardar(Carro carro);
    }

    public interface IObtenerNumerosTicketRangoFechaSQLite
    {
        List<long> Obtener(DateTime fechaInicio, DateTime fechaFin);
    }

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
