/*
 * Plain data holder for one sales transaction, with every field stored as a string.
 */
namespace TORTADEX
{
    public class SalesTransaction
    {
        public string TransactionType { get; set; }
        public string Amount { get; set; }
        public string TransactionDate { get; set; }
        public string ReferenceNo { get; set; }
    }
}
