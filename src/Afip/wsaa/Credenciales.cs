/*
 * Holds a login ticket's cuit, token and sign; FEAuth builds a new FEAuthRequest from them on each
 * read.
 */
using ServiceReference2;

namespace Gestion4.Afip.wsaa
{
    public class Credenciales
    {
        public long cuit;
        public FEAuthRequest FEAuth => new FEAuthRequest() { Cuit = cuit, Sign = sign, Token = token };
        public bool EstaVigente = true;
        public string token = "";
        public string sign = "";

    }
}
