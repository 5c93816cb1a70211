/*
 * Nests the TypePurchase enum in Enumerators, with explicit values one through four.
 */
namespace Galletix.Utility
{
    public class Enumerators
    {
        public enum TypePurchase
        {
            /// <summary>
            /// Numbering starts at one, so the default value zero matches no member.
            /// </summary>
            SaldoDisponible = 1,
            CompraAdicional = 2,
            CompraEmergencia = 3,
            SaldoyAdicional = 4
        }
    }
}
