/*
 * Adds products to a cart table and edits their quantities, on top of the generic AccionesTabla
 * base. Codes are resolved through the ProductosDB given at construction. A product already in the
 * cart has its quantity raised by one; otherwise a new ProductoCarro row goes through the base
 * AgregarElemento. The ref overloads let the caller learn which row index was affected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Gestion4.Tablas;
using Gestion4.Productos;
using Gestion4.Herramientas;

namespace Gestion4.Caja
{
    public class AccionesTablaCarro<T> : AccionesTabla<T> where T : ProductoCarro
    {
        /// <summary>
        /// Product store used to turn a code into a listed product in AgregarProductoCarro.
        /// </summary>
        ProductosDB database;
        public AccionesTablaCarro(VisorTabla<T> _visor, ProductosDB _database) : base(_visor)
        {
            database = _database;
        }
        
        public bool AgregarProductoNoListadoCarro(ProductoCarro productoCarro)
        {
            int resultado=-1;
            return AgregarProductoNoListadoCarro(productoCarro,ref resultado);
        }
        
        /// <summary>
        /// Adds a product that is not in the database, with no duplicate check, so the same manual
        /// product added twice makes two rows; the argument must be castable to T.
        /// </summary>
        public bool AgregarProductoNoListadoCarro(ProductoCarro productoCarro,ref int resultado)
        {
            if(!AgregarElemento((T)productoCarro,ref resultado)){
                return false;
                
            }
            
            
            return true;
        }
        
        public bool? AgregarProductoCarro(long codigo){
            int resultado = -1;
            return AgregarProductoCarro(codigo,ref resultado);
            
        }
        
        
        /// <summary>
        /// Returns false for codes of zero or below, a failed add or any exception; null when no
        /// product has that code; true when a row was added or increased.
        /// </summary>
        public bool? AgregarProductoCarro(long codigo, ref int resultado){
            
            
            
            if(codigo<=0){
                
                Carteles.Error("ERROR AGREGANDO PRODUCTO AL CARRO: EL CODIGO ES NEGATIVO; USAR LA OTRA FUNCION");
                return false;
            }
            Producto? prodListado = database.GetProductoByCodigo(codigo);
            
            if(prodListado==null){
                return null;
                
            }
            
            ProductoCarro productoParaAgregar = new ();
            
            try{
                
                
                productoParaAgregar = new ProductoCarro(prodListado);
                
                // Rows are matched by Codigo: a code already present turns a row with Cantidad 2
                // into 3 and reports that row's indiceTabla instead of adding.
                foreach (T item in elementos)
                {
                    if(item.Codigo==productoParaAgregar.Codigo)
                    {
                        
                        item.Cantidad+=1;
                        resultado = item.indiceTabla;
                        return true;
                    }
                    
                }
                      
                  
                if(!AgregarElemento((T)productoParaAgregar,ref resultado)){
                    return false;
                    
                }
            }
            catch (Exception e)
            {
                
                Carteles.Excepcion("clase","prueba",e.Message);
                return false;
            }
            
            
            return true;
        }
        
        
        /// <summary>
        /// Overwrites the quantity without checking its value; indice is a position in elementos
        /// and must pass the range check, or false is returned.
        /// </summary>
        public bool EditarCantidadProductoCarro(int indice,double nuevaCantidad){
            
            if(Misc.ListIntContieneIndiceFueraRango<T>(new List<int> { indice },elementos)){
                Carteles.Error($"ERROR EDITANDO ELEMENTO EN ACCIONESTABLA: {indice} fuera de rango");
                return false;
                
            }
            elementos[indice].Cantidad = nuevaCantidad;
            return true;
        }
        
       
        
    }
}
