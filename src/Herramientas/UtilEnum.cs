/*
 * Chooses case-insensitive or exact-case matching.
 */
namespace Gestion4.Herramientas
{
    public enum BusquedaExacta
    {
        CualquierCase,
        CaseExacto
    }
}
