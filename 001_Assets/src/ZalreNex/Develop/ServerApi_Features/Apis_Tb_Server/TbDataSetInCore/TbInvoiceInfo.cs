/*
 * Value type wrapping one invoice number; a default instance leaves the number null.
 */
namespace Oblavel
{
    public struct TbInvoiceInfo
    {
        public string InvoiceNumber;

        public TbInvoiceInfo(string number)
        {
            InvoiceNumber = number;
        }
    }
}
