/*
 * Opens a detail view for a user-operations history record, chosen by the record's category.
 * Documents and contractors open through the navigator when the record has an object id. Any other
 * category, or a record without an id, shows the same fixed message saying that preview is not
 * possible.
 */
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.UserOperationsHistory;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services;

public class UserOperationsHistoryDetailsUIService : IUserOperationsHistoryObjectDetailsUIService
{
    private readonly IFkNavigator FkNavigator;
    private readonly IShowMessage showMessage;

    public UserOperationsHistoryDetailsUIService(IFkNavigator fkNavigator, IShowMessage showMessage)
    {
        FkNavigator = fkNavigator;
        this.showMessage = showMessage;
    }

    public void ShowObjectView(UserOperationsHistoryCardIndexDTO record)
    {
        // Category matching is exact and case-sensitive, so any other spelling falls to the
        // default branch and shows the message.
        switch(record.Category)
        {
            case "Dokument":
                if (record.ObjectId.HasValue)
                {
                    // A missing RokId is passed as -1, while -1 and 0 are fixed arguments passed
                    // as they are.
                    FkNavigator.OpenDocument(record.RokId ?? -1, -1, record.ObjectId.Value, 0);
                }
                else
                {
                    showMessage.ShowMessage("Podgląd nie jest możliwy.", null);
                }
                break;
            case "Kontrahent":
                if (record.ObjectId.HasValue)
                {
                    FkNavigator.OpenContractor(record.ObjectId.Value, false);
                }
                else
                {
                    showMessage.ShowMessage("Podgląd nie jest możliwy.", null);
                }
                break;
            default:
                showMessage.ShowMessage("Podgląd nie jest możliwy.", null);
                break;
        }
    }
}
