using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// Układ sprawozdania finansowego do wyboru w parametrach
    /// </summary>
    public class AccountingArrangementDTO
    {
        public string Name { get; set; }

        public AccountingArrangementType Type { get; set; }
    }
}
