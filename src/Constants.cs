/*
 * Compile-time string constants holding the add-in's product and manufacturer names.
 */
namespace EGISGatewayAddIn
{
    static class Constants
    {
        public const string PRODUCT_NAME = "SELLANO EGIS Gateway";
        public const string MANUFACTURER = "PRIVONOR";
    }
}
