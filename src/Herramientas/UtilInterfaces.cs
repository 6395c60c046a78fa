namespace Gestion4.Herramientas
{
    /// <summary>
    /// Typed clone that returns T, avoiding the object cast of System.ICloneable.
    /// </summary>
    public interface ICloneable<T>
    {
        /// <summary>
        /// Ej: 
        /// class Foo
        /// {
        /// 
        ///     public Foo Clone()
        ///     {
        ///         return new Foo()
        ///         {
        ///             
        ///         };
        ///     }
        /// }
        /// </summary>
        T Clone();
    }
}
