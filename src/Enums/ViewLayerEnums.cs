namespace Sage.PL.FK.Api.ViewLayer.Enums
{
    // Wyliczenia warstwy widoku; ekspander drzewa znaczników nie używa żadnego
    internal static class ViewLayerEnums
    {
    }
}
