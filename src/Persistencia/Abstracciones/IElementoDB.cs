/*
 * Requires implementers to expose an integer Id that callers can both read and assign.
 */
namespace Gestion4.Productos
{
    public interface IElementoDB
    {
        int Id { get; set; }
    }
}
