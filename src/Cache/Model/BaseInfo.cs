/*
 * Plain data holder for a disk id, a company id, current and original loan amounts, and a loan
 * period.
 */
namespace Common.Cache.Model
{
    public class BaseInfo
    {
        string diskId;
        public BaseInfo()
        {
        }

        public string DiskId { get => diskId; set => diskId = value; }

        public int CompanyId { get; set; }

        public decimal CurrentLoan { get; set; }

        public decimal OriginalLoanAmount { get; set; }

        public int LoanPeriod { get; set; }
    }
}
