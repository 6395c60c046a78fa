namespace Gestion4.RegistrosVentas
{
    /// <summary>
    /// Wrapper para <see cref="SQLite.VentaStore.LeerNumerosTicketRangoFecha(DateTime, DateTime)" />
    /// </summary>
    public interface IObtenerNumerosTicketRangoFechaSQLite
    {
        /// <summary>
        /// Lee las ventas dentro de un período de tiempo.
        /// </summary>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <returns>Lista de los numeros de ticket</returns>
        List<long> Obtener(DateTime fechaInicio, DateTime fechaFin);
    }
}
